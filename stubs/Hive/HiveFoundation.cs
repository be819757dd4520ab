// Stand-in for Hive's core (HiveFoundation: storage path set by the host; LocalNotifications: recorded, nothing shown).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Hive
{
    public class HiveFoundation
    {
        private static HiveFoundation _instance;
        private string _internalStoragePath;

        public static HiveFoundation Instance
        {
            get { return _instance ?? (_instance = new HiveFoundation()); }
        }

        // Folder of the save files; the host sets it, otherwise Application.persistentDataPath.
        public string InternalStoragePath
        {
            get { return _internalStoragePath ?? UnityEngine.Application.persistentDataPath; }
            set { _internalStoragePath = value; }
        }

        public void Start()
        {
            Directory.CreateDirectory(InternalStoragePath);
        }
    }

    public class LocalNotification
    {
        public string Id { get; private set; }
        public DateTime Date { get; private set; }

        public LocalNotification(string id, string text, DateTime date)
        {
            Id = id;
            Date = date;
        }
    }

    public static class LocalNotifications
    {
        private static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

        public static IList<LocalNotification> Scheduled
        {
            get { return _scheduled.AsReadOnly(); }
        }

        /// <summary>
        /// Only keeps the entry and logs it, and the stored record drops the text; a real local
        /// notification service hands it to the OS to show at that date.
        /// </summary>
        public static void Schedule(string id, string text, DateTime date)
        {
            _scheduled.RemoveAll(n => n.Id == id);
            _scheduled.Add(new LocalNotification(id, text, date));
            Debug.Log("Local notification scheduled: " + id + " at " + date.ToString("u") + ": " + text);
        }

        public static void CancelAll()
        {
            _scheduled.Clear();
        }
    }

    // Answers SDK callbacks on a later frame, as the native side does.
    internal class HiveDispatcher : MonoBehaviour
    {
        private static HiveDispatcher _instance;
        private readonly Queue<Action> _queue = new Queue<Action>();

        internal static void Post(Action action)
        {
            if (_instance == null)
            {
                var go = new GameObject("HiveDispatcher");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<HiveDispatcher>();
            }
            _instance._queue.Enqueue(action);
        }

        private void Update()
        {
            for (int count = _queue.Count; count > 0; count--)
                _queue.Dequeue()();
        }
    }
}
