using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Alpha;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the game as a player does: the host program, started fresh, fed typed commands; what it printed
    /// comes back a command at a time. The data folder keeps the saves between runs.</summary>
    public class Play
    {
        public readonly string DataDir;
        public readonly List<string> Outputs = new List<string>();
        public string Log { get; private set; }

        public Play(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "dictator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
        }

        /// <summary>Starts the host on this data folder, runs the commands, quits; returns the whole output.</summary>
        public string Run(params string[] commands)
        {
            string script = Path.Combine(DataDir, "..", Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(script, commands);
            string dir = AppContext.BaseDirectory;
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = dir
            };
            foreach (string a in new[] { Path.Combine(dir, "Host.dll"), "--data", DataDir, "--seed", "1", "--script", script })
                psi.ArgumentList.Add(a);
            using (Process p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the host did not end");
                Log = err.Result;
                Outputs.Clear();
                foreach (string part in ("\n" + output).Split("\n> "))
                    Outputs.Add(part);
                return output;
            }
        }

        /// <summary>What the i-th command printed (0 = what the start printed).</summary>
        public string Out(int i) { return Outputs[i]; }

        public string FilePath(string name) { return Path.Combine(DataDir, name); }

        /// <summary>The player file in this folder, read the way the game reads it; it becomes Player.RealPlayer.</summary>
        public Player SavedPlayer()
        {
            Hive.HiveFoundation.Instance.InternalStoragePath = DataDir;
            Player.RealPlayer = new Player();
            Player.RealPlayer.LoadFromFile();
            return Player.RealPlayer;
        }

        /// <summary>The campaign saved in this folder, read the way the game reads it; it becomes GameSession.Current.</summary>
        public GameSession SavedSession()
        {
            Hive.HiveFoundation.Instance.InternalStoragePath = DataDir;
            GameSession session = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(session, GameSession.CAMPAIGN_FILE_NAME));
            return session;
        }
    }
}
