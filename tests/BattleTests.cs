using System;
using System.IO;
using Alpha;
using Xunit;

namespace Tests
{
    public class BattleTests
    {
        static Play Seeded(Action<Player> player = null, Action<GameSession> session = null, string dir = null)
        {
            Play play = new Play(dir);
            Hive.HiveFoundation.Instance.InternalStoragePath = play.DataDir;
            Player.RealPlayer = new Player();
            Player.RealPlayer.LoadFromFile();
            Player.RealPlayer.SkipTutorial();
            if (player != null)
            {
                player(Player.RealPlayer);
            }
            if (session != null)
            {
                GameSession.Current = new GameSession();
                session(GameSession.Current);
                GameSession.Current.Save();
                GameSession.Current = null;
                Player.RealPlayer.CurrentState = Player.SessionState.Campaign;
            }
            Player.RealPlayer.SaveToFile(null, true);
            return play;
        }

        [Fact]
        public void ScratchSeed()
        {
            string dir = Environment.GetEnvironmentVariable("BT_SEED");
            if (dir == null) return;
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Seeded(p => { p.StarCoins = 1000; if (Environment.GetEnvironmentVariable("BT_WEAK") != null) foreach (CardData c in CardsLibrary.Cards) if (c.Level > 0) { CardData d = c; d.Level = 5; } }, s => { }, dir);
        }
    }
}
