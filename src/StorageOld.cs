/*
 * Persists ISerializable objects as .dat files under the internal storage path and keeps one
 * backup. Save writes into a _tmp file first and only then rotates the current file to _old and
 * moves the temp file into place, so an error while writing leaves the earlier files untouched.
 * Load prefers the current file and falls back to _old. It treats a missing file as success and a
 * deserialization exception as failure, and its second overload retries from _old when the first
 * attempt fails. FixLoadingIssues migrates the player, session and scenario files from Unity's
 * persistent data path to the internal path when the two differ.
 */
using System;
using System.IO;
using UnityEngine;
using Hive;

/// <summary>
/// The file operations StorageOld goes through; UStorage maps each call onto System.IO.File.
/// </summary>
public interface IStorage
{
    Stream CreateFile(string name);

    Stream OpenFile(string name, FileMode mode);

    void DeleteFile(string name);

    void MoveFile(string source, string destination);

    bool FileExist(string name);
}

public class UStorage: IStorage
{
    public UStorage()
    {
    }

    public Stream CreateFile(string name)
    {
        return System.IO.File.Create(name);
    }

    public Stream OpenFile(string name, FileMode mode)
    {
        return System.IO.File.Open(name, mode);
    }

    public void DeleteFile(string name)
    {
        System.IO.File.Delete(name);
    }

    public void MoveFile(string source, string destination)
    {
        System.IO.File.Move(source, destination);
    }

    public bool FileExist(string name)
    {
        return System.IO.File.Exists(name);
    }
}

public static class StorageOld
{
    private enum Postfix
    {
        None,
        Old,
        Temp
    }

    /// <summary>
    /// StorageOld's save, load and delete paths go through this instance, while the migration
    /// methods call File directly.
    /// </summary>
    private static IStorage _storage = new UStorage();

    public static void Save(ISerializable instance, string name)
    {
        string tempFile = GetFileName(name, Postfix.Temp);
        Stream stream = _storage.CreateFile(tempFile);
        // A null stream ends the save with nothing written or moved.
        if (stream == null)
        {
            return;
        }

        string file = GetFileName(name, Postfix.None);
        string oldFile = GetFileName(name, Postfix.Old);

        // Disposing the writer also closes the stream, so the temp file is complete before it is
        // moved.
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            instance.Serialize(writer);
        }

        // Rotation: the previous current file becomes the backup, and any older backup is deleted
        // first because File.Move does not overwrite.
        if (_storage.FileExist(file))
        {
            if (_storage.FileExist(oldFile))
            {
                _storage.DeleteFile(oldFile);
            }

            _storage.MoveFile(file, oldFile);
        }

        _storage.MoveFile(tempFile, file);
    }

    /// <summary>
    /// forceOld skips the current file and goes straight to the backup.
    /// </summary>
    public static bool Load(ISerializable instance, string name, bool forceOld, System.Action<System.Exception> onError = null)
    {
        Stream stream = null;
        string fileName = null;
        if (!forceOld)
        {
            fileName = GetFileName(name, Postfix.None);
            if (_storage.FileExist(fileName))
            {
                stream = _storage.OpenFile(fileName, FileMode.Open);
            }
        }

        // Reached when the current file is absent or was skipped.
        if (stream == null)
        {
            fileName = GetFileName(name, Postfix.Old);
            if (_storage.FileExist(fileName))
            {
                stream = _storage.OpenFile(fileName, FileMode.Open);
            }
        }

        if (stream == null)
        {
            // No file in either place counts as success, with the instance left unchanged.
            return true;
        }

        try
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                instance.Deserialize(reader);
            }
            Debug.LogFormat("File '{0}' is loaded", fileName);
            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogErrorFormat("File '{0}' is corrupted. Take a look to the next message for more information", fileName);
            Debug.LogException(e);
            if (onError != null)
            {
                onError(e);
            }
            return false;
        }
    }

    public static bool Load(ISerializable instance, string name, System.Action<System.Exception> 
        onFirstAttemptFailed = null, System.Action<System.Exception> onSecondAttemptFailed = null)
    {
        // The retry from the backup runs only if a backup file exists, and its result becomes the
        // return value.
        if (!Load(instance, name, false, onFirstAttemptFailed))
        {
            return _storage.FileExist(GetFileName(name, Postfix.Old)) && Load(instance, name, true, onSecondAttemptFailed);
        }

        return true;
    }

    public static void Delete(string name)
    {
        string file = GetFileName(name, Postfix.None);
        string oldFile = GetFileName(name, Postfix.Old);

        if (_storage.FileExist(file))
        {
            _storage.DeleteFile(file);
        }

        if (_storage.FileExist(oldFile))
        {
            _storage.DeleteFile(oldFile);
        }
    }

    public static bool FileExists(string name)
    {
        string file = GetFileName(name, Postfix.None);
        string oldFile = GetFileName(name, Postfix.Old);

        return _storage.FileExist(file) || _storage.FileExist(oldFile);
    }

    private static string GetFileName(string name, Postfix postfix)
    {
        return System.IO.Path.Combine(HiveFoundation.Instance.InternalStoragePath, GetShortFileName(name, postfix));
    }

    /// <summary>
    /// Example: ("session", Old) gives "session_old.dat", and ("player", None) gives "player.dat".
    /// </summary>
    private static string GetShortFileName(string name, Postfix postfix)
    {
        string postfixStr = string.Empty;
        if (postfix == Postfix.Old)
        {
            postfixStr = "_old";
        }
        else if (postfix == Postfix.Temp)
        {
            postfixStr = "_tmp";
        }

        return string.Format("{0}{1}.dat", name, postfixStr);
    }

    /// <summary>
    /// Nothing happens when both paths are the same directory. Only main files are migrated; _old
    /// and _tmp files stay where they are.
    /// </summary>
    public static void FixLoadingIssues()
    {
        string persistentDataPath = Application.persistentDataPath;
        string newStoragePath = HiveFoundation.Instance.InternalStoragePath;
        if (persistentDataPath == newStoragePath)
        {
            return;
        }
        FixLoadingIssue(persistentDataPath, newStoragePath, "player", Postfix.None);
        FixLoadingIssue(persistentDataPath, newStoragePath, "session", Postfix.None);
        FixLoadingIssue(persistentDataPath, newStoragePath, "scenario", Postfix.None);
    }

    private static void FixLoadingIssue(string oldPath, string newPath, string name, Postfix postfix)
    {
        name = GetShortFileName(name, postfix);

        string nowFilePath = Path.Combine(newPath, name);
        string prevFilePath = Path.Combine(oldPath, name);

        // Nothing to migrate when there is no file at the old location.
        if (!File.Exists(prevFilePath))
        {
            return;
        }

        bool nowFileExists = File.Exists(nowFilePath);
        // The old-location file wins when no file exists at the new location, or when the new one
        // was created earlier.
        if (!nowFileExists || (nowFileExists &&
            DateTime.Compare(File.GetCreationTimeUtc(nowFilePath), File.GetCreationTimeUtc(prevFilePath)) < 0))
        {
            // An existing file at the new location is kept as name_tmp.dat, replacing any earlier
            // temp, because File.Move fails when the destination exists.
            if (nowFileExists)
            {
                string tempFilePath = Path.Combine(newPath, GetShortFileName(Path.GetFileNameWithoutExtension(name), Postfix.Temp));
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }

                File.Move(nowFilePath, tempFilePath);
            }

            Debug.LogFormat("Moving file '{0}' from '{1}' to '{2}'", name, oldPath, newPath);

			File.Move(prevFilePath, nowFilePath);
		}
	}
}
