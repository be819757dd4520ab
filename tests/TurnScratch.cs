using System;
using System.IO;
using System.Linq;
using Alpha;
using Xunit;

namespace Tests
{
    public class TurnScratch
    {
        [Fact]
        public void ScratchMapTutorials()
        {
            Play play = new Play();
            Hive.HiveFoundation.Instance.InternalStoragePath = play.DataDir;
            Player.RealPlayer = new Player();
            Player.RealPlayer.LoadFromFile();
            Player.RealPlayer.SkipTutorial();
            Player.RealPlayer.RegionWarningTutorialEnabled = true;
            Player.RealPlayer.EpidemicTutorialEnabled = true;
            Player.RealPlayer.CataclysmTutorialEnabled = true;
            Player.RealPlayer.RebellionTutorialEnabled = true;
            GameSession.Current = new GameSession();
            GameSession.Current.Turns = 20;
            Region home = GameSession.Current.World.Home;
            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Plague);
            home.AddEvent(RegionEvent.Types.Plague, -1);
            home.Factions[1].StartWar();
            home.AddEvent(RegionEvent.Types.War, 1);
            home.Factions[0].Reputation = 2;
            home.Factions[0].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Plot);
            home.AddEvent(RegionEvent.Types.PlotWarning, 0);
            GameSession.Current.Save();
            GameSession.Current = null;
            Player.RealPlayer.CurrentState = Player.SessionState.Campaign;
            Player.RealPlayer.SaveToFile(null, true);
            File.WriteAllText("/tmp/turnseed/dir", play.DataDir);
        }
    }
}
