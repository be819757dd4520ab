using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            // Each Play gets its own folder, so saves never leak between tests unless a folder is
            // passed in.
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "dictator-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
        }

        /// <summary>Starts the host on this data folder, runs the commands, quits; returns the whole output.</summary>
        public string Run(params string[] commands)
        {
            // The script is written beside the data folder, not inside it, so the folder holds
            // only what the game writes.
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
            // A fixed seed keeps runs repeatable, so the screens can be matched exactly.
            foreach (string a in new[] { Path.Combine(dir, "Host.dll"), "--data", DataDir, "--seed", "1", "--script", script })
                psi.ArgumentList.Add(a);
            using (Process p = Process.Start(psi))
            {
                // Stderr is drained asynchronously while stdout is read. Reading both
                // synchronously can block once one pipe's buffer fills.
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                // Two minutes.
                Assert.True(p.WaitForExit(120000), "the host did not end");
                Log = err.Result;
                Outputs.Clear();
                // The leading "\n" lets a prompt at the very start split too. Part 0 is the start
                // output, and every later part begins with a command line, which is what Screens
                // relies on.
                foreach (string part in ("\n" + output).Split("\n> "))
                    Outputs.Add(part);
                return output;
            }
        }

        /// <summary>A new data folder with a saved player past the tutorials (the game's own SkipTutorial) as the change
        /// leaves it; with a session change or a scenario, a saved campaign or scenario that the boot resumes.</summary>
        public static Play Saved(Action<Player> player = null, Action<GameSession> session = null, Scenario scenario = null)
        {
            // Resets the engine in this process before the files are built.
            UnityEngine.Engine.Reset();
            Play play = new Play();
            // The folder is new, so this loads a fresh player and then marks the tutorials as
            // done.
            play.SavedPlayer().SkipTutorial();
            if (player != null) player(Player.RealPlayer);
            if (session != null || scenario != null)
            {
                // OnStart runs before the session edit, so the edit has the last word.
                GameSession.Current = scenario != null ? new GameSession(scenario) : new GameSession();
                if (scenario != null && scenario.OnStart != null) scenario.OnStart();
                if (session != null) session(GameSession.Current);
                GameSession.Current.Save();
                // The campaign lives only in the file. Clearing it keeps later in-process code
                // from seeing this session.
                GameSession.Current = null;
                // The boot resumes the save matching this state.
                Player.RealPlayer.CurrentState = scenario != null ? Player.SessionState.Scenario : Player.SessionState.Campaign;
            }
            Player.RealPlayer.SaveToFile(null, true);
            return play;
        }

        /// <summary>What the i-th command printed (0 = what the start printed).</summary>
        public string Out(int i) { return Outputs[i]; }

        /// <summary>What each "screen" command printed, in order.</summary>
        public List<string> Screens()
        {
            return Outputs.Where(o => o.StartsWith("screen\n", StringComparison.Ordinal)).ToList();
        }

        /// <summary>The line of a screen that starts (after the indent) with the name and the lines of its subtree; "" if none.</summary>
        public static string Block(string screen, string name)
        {
            string[] lines = screen.Split('\n');
            int i = Array.FindIndex(lines, l => Named(l, name));
            if (i < 0)
                return "";
            int indent = lines[i].Length - lines[i].TrimStart().Length;
            int j = i + 1;
            // The subtree is every following line indented deeper. It stops at the first sibling
            // or shallower line.
            while (j < lines.Length && lines[j].Length - lines[j].TrimStart().Length > indent)
                j++;
            return string.Join("\n", lines, i, j - i);
        }

        /// <summary>The first line of a screen that starts (after the indent) with the name; "" if none.</summary>
        public static string Line(string screen, string name)
        {
            return screen.Split('\n').FirstOrDefault(l => Named(l, name)) ?? "";
        }

        static bool Named(string line, string name)
        {
            string t = line.TrimStart();
            // The name must end at a space, a brace or the line's end, so "Coins" does not match
            // "CoinsBundle…".
            return t.StartsWith(name, StringComparison.Ordinal) && (t.Length == name.Length || t[name.Length] == ' ' || t[name.Length] == '{');
        }

        /// <summary>The dialogs of a screen: what is printed under the modal camera.</summary>
        public static string Modal(string screen)
        {
            // The two trailing spaces require an indented child, so an empty modal camera yields
            // "". Everything from there to the end of the screen counts as dialog.
            int i = screen.IndexOf("modalCamera(Clone)\n  ", StringComparison.Ordinal);
            return i < 0 ? "" : screen.Substring(i);
        }

        public string FilePath(string name) { return Path.Combine(DataDir, name); }

        /// <summary>The player file in this folder, read the way the game reads it; it becomes Player.RealPlayer.</summary>
        public Player SavedPlayer()
        {
            // The storage path is process-wide, so this points the in-process game at this folder.
            // That shared state is why test parallelization is disabled.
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
