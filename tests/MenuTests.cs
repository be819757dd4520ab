using System;
using System.IO;
using Alpha;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        // A saved player whose tutorials are done (the game's own SkipTutorial), in the main menu.
        static Play TutorialsDone()
        {
            Play play = new Play();
            Hive.HiveFoundation.Instance.InternalStoragePath = play.DataDir;
            Player.RealPlayer = new Player();
            Player.RealPlayer.LoadFromFile();
            Player.RealPlayer.SkipTutorial();
            Player.RealPlayer.StarCoins = 350;
            Player.RealPlayer.SaveToFile(null, true);
            return play;
        }

        [Fact]
        public void ScratchSeed()
        {
            Play play = TutorialsDone();
            File.WriteAllText("/tmp/menu/seeddir", play.DataDir);
        }
    
        [Fact]
        public void ScratchDebug()
        {
            var host = Host.GameHost.Boot("/tmp/menu-dbg", 1, 640, 1136);
            var sb = new System.Text.StringBuilder();
            foreach (string line in File.ReadAllLines("/tmp/menu/b8.txt"))
            {
                string o = host.Execute(line);
                var s = GameSession.Current;
                sb.AppendLine(line + " => " + o.Replace("\n", " | ").Substring(0, Math.Min(o.Length, 100)) + " home=" + (s == null ? "-" : s.World.Regions[0].State + "/" + s.World.Home.Name + " turns=" + s.Turns + " state=" + s.State));
            }
            File.WriteAllText("/tmp/menu/dbg.txt", sb.ToString());
        }
    }
}
