using System;
using System.IO;
using System.Linq;
using Alpha;
using Hive;
using Hive.GameCenter;
using Hive.InAppPurchases;
using Host;
using Xunit;

namespace Tests
{
    // Start and life cycle (jobs 1, 2, 3, 5) and saving and loading (job 32).
    public class LifeTests
    {
        // A player past the tutorials (the change may turn some back on) with a saved game, resumed at boot as the state says.
        static Play Seed(Player.SessionState state, Action<Player> change = null, Scenario scenario = null, Action<GameSession> prepare = null)
        {
            UnityEngine.Engine.Reset();
            Play play = new Play();
            play.SavedPlayer();
            Player.RealPlayer.SkipTutorial();
            if (change != null) change(Player.RealPlayer);
            GameSession.Current = scenario != null ? new GameSession(scenario) : new GameSession();
            if (scenario != null && scenario.OnStart != null) scenario.OnStart();
            if (prepare != null) prepare(GameSession.Current);
            GameSession.Current.Save();
            GameSession.Current = null;
            Player.RealPlayer.CurrentState = state;
            Player.RealPlayer.SaveToFile(null, true);
            return play;
        }

        static GameHost BootInProcess(Play play)
        {
            Player.RealPlayer = new Player();
            GameSession.Current = null;
            return GameHost.Boot(play.DataDir, 1, 1280, 720);
        }

        // Job 1: boot loads the player's settings, registers the achievements, the leaderboard and the products, opens the menu.
        [Fact]
        public void BootRegistersTheServicesAndAppliesThePlayerSettings()
        {
            Play play = Seed(Player.SessionState.MainMenu, p => p.MusicEnabled = false);
            GameHost host = BootInProcess(play);
            Assert.Equal(42, GameCenter.Achievements.Count);
            Assert.NotNull(GameCenter.Achievements.Find(Achievements.GetAchievementId("Commander")));
            Assert.NotNull(GameCenter.Leaderboards.Find(Leaderboards.Turns));
            Assert.Equal(10, InAppPurchases.Products.Count);
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.False(SoundManager.Instance.MuteSfx);
            Assert.Contains("MMGeneralPage", host.ScreenText());
            Assert.Contains("Text=\"Campaign\"", host.ScreenText());
            host.Execute("quit");
        }

        // Job 2: going to the background saves the map position, the play time, the player and the session and schedules the
        // two notifications; coming back cancels them. The next start shows the map where it was left.
        [Fact]
        public void PauseSavesTheGameAndSchedulesNotificationsResumeCancelsThem()
        {
            Play play = Seed(Player.SessionState.Campaign);
            GameHost host = BootInProcess(play);
            Assert.Contains("TheMap  WorldMap", host.ScreenText());
            Assert.Equal(0f, LoadSession(play).MapScale.x);
            DateTime sessionWritten = File.GetLastWriteTimeUtc(play.FilePath("session.dat"));

            UnityEngine.Vector2 snapped = UnityEngine.Object.FindObjectOfType<MapContent>().Position;
            host.Execute("drag Tyrania Whaleland");
            host.Execute("pause");
            Assert.True(File.GetLastWriteTimeUtc(play.FilePath("session.dat")) > sessionWritten);
            Assert.True(File.Exists(play.FilePath("session_old.dat")));
            GameSession saved = LoadSession(play);
            Assert.True(saved.MapScale.x > 0f);
            Assert.Equal(GameSession.Current.MapPosition, saved.MapPosition);
            Player live = Player.RealPlayer;
            Assert.True(live.InGameTicks > 0);
            Player reloaded = new Player();
            Player.RealPlayer = reloaded;
            reloaded.LoadFromFile();
            Assert.True(reloaded.InGameTicks > 0);

            LocalNotification quest = LocalNotifications.Scheduled.Single(n => n.Id == "quest");
            Assert.Equal(DateTime.Today.AddHours(12).AddDays(DateTime.Now.Hour < 4 ? 0 : 1), quest.Date);
            LocalNotification brokers = LocalNotifications.Scheduled.Single(n => n.Id == "brokersboard");
            Assert.Equal(live.BrokerLastUse.AddSeconds(500000 / 25), brokers.Date);

            host.Execute("resume");
            Assert.Empty(LocalNotifications.Scheduled);

            UnityEngine.Vector2 dragged = UnityEngine.Object.FindObjectOfType<MapContent>().Position;
            Assert.NotEqual(snapped, dragged);
            host = BootInProcess(play);
            Assert.Equal(dragged, UnityEngine.Object.FindObjectOfType<MapContent>().Position);
            host.Execute("quit");
        }

        // Job 5: a saved campaign left for the menu in the middle of a tutorial step continues where it was, with the tutorial
        // shown again; a saved scenario is resumed at boot in its own world.
        [Fact]
        public void ContinueTheSavedCampaignAndResumeTheSavedScenario()
        {
            Play play = Seed(Player.SessionState.Campaign, p => p.MapTutorialEnabled = true, null, s => { s.Turns = 7; s.Money = 654321; });
            play.Run("screen", "tap MenuButton", "tap Yes", "wait 3", "screen", "tap Campaign", "wait 1", "screen", "tap Yes", "wait 4", "screen");
            Assert.Contains("This is the world map.", play.Out(1));
            Assert.Contains("MMGeneralPage", play.Out(5));
            Assert.Contains("You have a saved game.", play.Out(8));
            Assert.Contains("TheMap  WorldMap", play.Out(11));
            Assert.Contains("Turns  TurnsCounter{Text=\"7\"", play.Out(11));
            Assert.Contains("Money  Counter{Text=\"654 321\"", play.Out(11));
            Assert.Contains("This is the world map.", play.Out(11));
            Assert.DoesNotContain("[Exception]", play.Log);

            play = Seed(Player.SessionState.Scenario, null, Scenarios.FindScenario(0), s => s.Turns = 3);
            play.Run("wait 2", "screen");
            Assert.Contains("ScenarioButton", play.Out(2));
            Assert.Contains("Turns  TurnsCounter{Text=\"3\"", play.Out(2));
            Assert.Contains("File '" + play.FilePath("scenario.dat") + "' is loaded", play.Log);
            Assert.False(File.Exists(play.FilePath("session.dat")));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // Job 3: the back key closes dialogs, takes the report, brokers board and army hall back to the map, asks to leave on
        // the map and the audience, takes the menu's sub-pages to the general page and quits from there.
        [Fact]
        public void BackKeyAnswersOnEveryScreen()
        {
            Play play = Seed(Player.SessionState.Campaign);
            play.Run(
                "back", "wait 1", "screen", "back", "wait 1", "screen",                     // 1-6 map: leave dialog, closed
                "tap Tyrania", "wait 2", "back", "wait 1", "screen", "back", "wait 1",      // 7-13 audience: leave dialog
                "tap Police", "wait 3", "tap YesButton", "wait 3", "screen",                // 14-18 report
                "back", "wait 4", "screen",                                                 // 19-21 report: map, next turn
                "tap ConsulButton", "wait 3", "screen", "back", "wait 3", "screen",         // 22-27 brokers board: map
                "tap Tarzania", "wait 1", "screen", "back", "wait 1", "screen",             // 28-33 invade dialog: closed
                "tap Tarzania", "wait 1", "tap Yes", "wait 3", "screen", "back", "wait 3", "screen", // 34-41 army hall: map
                "tap MenuButton", "wait 1", "tap Yes", "wait 3", "tap OptionsButton", "wait 1", "screen", // 42-48 options
                "back", "wait 1", "screen", "back", "screen");                              // 49-53 general page, quit
            Assert.Contains("Leave Tyrania?  PopupDialog", play.Out(3));
            Assert.DoesNotContain("Leave Tyrania?", play.Out(6));
            Assert.Contains("FractionsPanel", play.Out(11));
            Assert.Contains("Leave Tyrania?  PopupDialog", play.Out(11));
            Assert.Contains("Report  ReportControl", play.Out(18));
            Assert.DoesNotContain("Report  ReportControl", play.Out(21));
            Assert.Contains("TheMap  WorldMap", play.Out(21));
            Assert.Contains("Turns  TurnsCounter{Text=\"2\"", play.Out(21));
            Assert.Contains("BrokersBoard  BrokersBoard", play.Out(24));
            Assert.DoesNotContain("BrokersBoard  BrokersBoard", play.Out(27));
            Assert.Contains("TheMap  WorldMap", play.Out(27));
            Assert.Contains("Send your army to conquer this country?", play.Out(30));
            Assert.DoesNotContain("Send your army", play.Out(33));
            Assert.Contains("Army  ArmyHall", play.Out(38));
            Assert.DoesNotContain("Army  ArmyHall", play.Out(41));
            Assert.Contains("TheMap  WorldMap", play.Out(41));
            Assert.Contains("MMOptionsPage", play.Out(48));
            Assert.Contains("MMGeneralPage", play.Out(51));
            Assert.Contains("[Application] Quit", play.Log);
            Assert.Equal(53, play.Outputs.Count);
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // Job 32: the game is saved when it ends and each screen comes back as it was at the next start: map, audience,
        // question (with the consul's hints), report, open card pack, brokers board, army hall and battle.
        [Fact]
        public void EveryScreenIsRestoredWhenTheSavedGameIsLoaded()
        {
            Play play = Seed(Player.SessionState.Campaign, p => p.CardPacks = 1);
            play.Run("screen", "tap Tyrania", "wait 2");
            Assert.Contains("TheMap  WorldMap", play.Out(1));
            string log = play.Log;

            play.Run("screen", "tap Police", "wait 3", "screen");
            Assert.Contains("FractionsPanel  AudienceFactions", play.Out(1));
            string question = Line(play.Out(4), "Question  QuestionControl");
            log += play.Log;

            play.Run("screen", "tap ConsulButton", "wait 1", "tap Yes", "wait 2", "screen");
            Assert.Contains(question, play.Out(1));
            Assert.Contains("ConsulHint", play.Out(6));
            string hints = Lines(play.Out(6), "ReputationIcon");
            log += play.Log;

            play.Run("screen", "tap YesButton", "wait 3", "screen");
            Assert.Contains(question, play.Out(1));
            Assert.Equal(hints, Lines(play.Out(1), "ReputationIcon"));
            string changes = Lines(play.Out(4), "Changes  KCounterText");
            Assert.Contains("Report  ReportControl", play.Out(4));
            log += play.Log;

            play.Run("screen", "back", "wait 4", "screen", "tap card[0]", "wait 1", "back", "wait 1", "screen");
            Assert.Contains("Report  ReportControl", play.Out(1));
            Assert.Equal(changes, Lines(play.Out(1), "Changes  KCounterText"));
            Assert.Contains("CardsSplashController", play.Out(4));
            string opened = Lines(play.Out(9), "Status  KText");
            Assert.NotEmpty(opened);
            log += play.Log;

            play.Run("screen", "tap Button", "wait 4", "tap Button", "wait 3", "tap ConsulButton", "wait 3", "screen");
            Assert.Equal(opened, Lines(play.Out(1), "Status  KText"));
            Assert.Equal(9, play.Out(1).Split("CardBack").Length - 1);
            Assert.Contains("BrokersBoard  BrokersBoard", play.Out(8));
            log += play.Log;

            play.Run("screen", "back", "wait 3", "tap Tarzania", "wait 1", "tap Yes", "wait 3", "tap AutoBuild", "wait 2", "screen");
            Assert.Contains("BrokersBoard  BrokersBoard", play.Out(1));
            string hand = Lines(play.Out(10), "      ", "CardView");
            Assert.Contains("Army  ArmyHall", play.Out(10));
            log += play.Log;

            play.Run("screen", "tap Attack", "wait 8", "screen");
            Assert.Contains("Army  ArmyHall", play.Out(1));
            Assert.Equal(hand, Lines(play.Out(1), "      ", "CardView"));
            string battle = Lines(play.Out(4), "HP  KText");
            Assert.Contains("TurnButton", play.Out(4));
            log += play.Log;

            play.Run("wait 1", "screen");
            Assert.Contains("TurnButton", play.Out(2));
            Assert.Equal(battle, Lines(play.Out(2), "HP  KText"));
            Assert.DoesNotContain("[Exception]", log + play.Log);
        }

        // Job 32: a bankrupt dictator who refuses the offer loses the game; the result screen is saved and comes back at the
        // next start with the same statistics; the back key there plays again.
        [Fact]
        public void TheResultScreenIsRestoredAndBackPlaysAgain()
        {
            Play play = Seed(Player.SessionState.Campaign, null, null, s => { s.Money = 0; s.Turns = 9; });
            play.Run("wait 2", "screen", "back", "wait 2", "screen", "tap Yes", "wait 4", "screen");
            Assert.Contains("No money!  PopupDialog", play.Out(2));
            Assert.Contains("Result  ResultControl", play.Out(8));
            string result = Lines(play.Out(8), "      Label  KText");
            Assert.Contains("Text=\"9\"", result);
            string log = play.Log;

            play.Run("wait 2", "screen", "back", "wait 4", "screen");
            Assert.Contains("Result  ResultControl", play.Out(2));
            Assert.Equal(result, Lines(play.Out(2), "      Label  KText"));
            Assert.DoesNotContain("Result  ResultControl", play.Out(5));
            Assert.Contains("TheMap  WorldMap", play.Out(5));
            Assert.Contains("Turns  TurnsCounter{Text=\"1\"", play.Out(5));
            Assert.DoesNotContain("[Exception]", log + play.Log);
        }

        // Job 32: a scenario won while the game is saved with the win dialog still open gives its reward pack after the load.
        [Fact]
        public void AScenarioWonBeforeTheSaveStillGivesItsReward()
        {
            Play play = Seed(Player.SessionState.Scenario, null, Scenarios.FindScenario(0), s => s.Turns = 21);
            play.Run("wait 2", "screen");
            Assert.Contains("You have fulfilled the scenario task.", play.Out(2));
            string log = play.Log;

            play.Run("wait 2", "screen", "tap RewardDialog/button", "wait 3", "screen");
            Assert.Contains("You have fulfilled the scenario task.", play.Out(2));
            Assert.Contains("CardsSplashController", play.Out(5));
            Assert.DoesNotContain("Result  ResultControl", play.Out(5));
            Assert.DoesNotContain("[Exception]", log + play.Log);
        }

        // Saving keeps the previous file as the _old backup; loading falls back to it when the file is damaged, fails when
        // both are or when there is no backup, and leaves the instance alone when there is no file at all.
        [Fact]
        public void StorageKeepsABackupAndFallsBackToIt()
        {
            Play play = new Play();
            HiveFoundation.Instance.InternalStoragePath = play.DataDir;
            DataTree tree = new DataTree();
            Assert.True(StorageOld.Load(tree, "life"));
            Assert.False(StorageOld.FileExists("life"));

            tree.SetInt32("Value", 1, true);
            StorageOld.Save(tree, "life");
            tree.SetInt32("Value", 2, true);
            StorageOld.Save(tree, "life");
            Assert.False(File.Exists(play.FilePath("life_tmp.dat")));
            DataTree loaded = new DataTree();
            Assert.True(StorageOld.Load(loaded, "life"));
            Assert.Equal(2, loaded.GetInt32("Value", 0));

            File.WriteAllBytes(play.FilePath("life.dat"), new byte[] { 7 });
            loaded = new DataTree();
            int failures = 0;
            Assert.True(StorageOld.Load(loaded, "life", e => failures++, e => failures += 10));
            Assert.Equal(1, failures);
            Assert.Equal(1, loaded.GetInt32("Value", 0));

            File.WriteAllBytes(play.FilePath("life_old.dat"), new byte[] { 7 });
            Assert.False(StorageOld.Load(new DataTree(), "life"));
            File.Delete(play.FilePath("life_old.dat"));
            Assert.False(StorageOld.Load(new DataTree(), "life"));
            File.Delete(play.FilePath("life.dat"));
            File.WriteAllBytes(play.FilePath("life_old.dat"), new byte[] { 7 });
            Assert.True(StorageOld.FileExists("life"));
            StorageOld.Delete("life");
            Assert.False(StorageOld.FileExists("life"));
        }

        // A saved session comes back with its numbers, world, active region, map position, missiles and the screens' values;
        // a scenario session comes back with its scenario and that scenario's world.
        [Fact]
        public void SessionSavesAndLoadsItsStateAndScenario()
        {
            UnityEngine.Engine.Reset();
            Play play = new Play();
            HiveFoundation.Instance.InternalStoragePath = play.DataDir;
            GameSession session = GameSession.Current = new GameSession();
            session.Money = 1234567;
            session.Turns = 12;
            session.State = GameSession.States.Report;
            session.RemovedQuestions.AddRange(new[] { 3, 14 });
            session.World.Regions[1].State = Region.States.Owned;
            session.ActiveRegion = session.World.Regions[1];
            session.MapPosition = new UnityEngine.Vector2(10f, -20f);
            session.MapScale = new UnityEngine.Vector2(1.5f, 1.5f);
            session.HitMissiles.Add(new Missile(2, 0));
            session.AddValue("Int", 5);
            session.AddValue("Text", "five");
            session.AddValue("Flag", true);
            session.AddValue("Byte", (byte)5);
            session.AddValue("Float", 0.5f);
            session.AddValue("Flag", false);
            session.Save();
            GameSession.Current = null;

            GameSession loaded = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(loaded, GameSession.CAMPAIGN_FILE_NAME));
            Assert.Null(loaded.Scenario);
            Assert.Equal(1234567, loaded.Money);
            Assert.Equal(12, loaded.Turns);
            Assert.Equal(GameSession.States.Report, loaded.State);
            Assert.Equal(new[] { 3, 14 }, loaded.RemovedQuestions);
            Assert.Equal(Region.States.Owned, loaded.World.Regions[1].State);
            Assert.Same(loaded.World.Regions[1], loaded.ActiveRegion);
            Assert.Equal(session.MapPosition, loaded.MapPosition);
            Assert.Equal(1.5f, loaded.MapScale.y);
            Assert.Equal(2, loaded.HitMissiles.Single().Origin);
            Assert.Equal(5, loaded.StateValues.Count);
            Assert.Equal(5, loaded.StateValues["Int"].Value);
            Assert.Equal("five", loaded.StateValues["Text"].Value);
            Assert.Equal(false, loaded.StateValues["Flag"].Value);
            Assert.Equal((byte)5, loaded.StateValues["Byte"].Value);
            Assert.Equal(0.5f, loaded.StateValues["Float"].Value);

            Scenario scenario = Scenarios.FindScenario(0);
            GameSession.Current = new GameSession(scenario);
            GameSession.Current.Turns = 4;
            GameSession.Current.Save();
            Assert.True(File.Exists(play.FilePath("scenario.dat")));
            loaded = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(loaded, GameSession.SCENARIO_FILE_NAME));
            GameSession.Current = null;
            Assert.Same(scenario, loaded.Scenario);
            Assert.Equal(4, loaded.Turns);
            Assert.Equal(loaded.World.Regions.Length, loaded.World.GetOwnedRegionsCount());
        }

        // The lines of a screen that contain all the given parts, trimmed and sorted (restored objects may come in another order).
        static string Lines(string screen, params string[] parts)
        {
            return string.Join("\n", screen.Split('\n').Where(l => parts.All(p => l.Contains(p))).Select(l => l.Trim()).OrderBy(l => l, StringComparer.Ordinal));
        }

        static string Line(string screen, string part)
        {
            string line = Lines(screen, part);
            Assert.NotEmpty(line);
            return line;
        }

        static GameSession LoadSession(Play play)
        {
            GameSession current = GameSession.Current;
            GameSession session = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(session, GameSession.CAMPAIGN_FILE_NAME));
            GameSession.Current = current;
            return session;
        }
    }
}
