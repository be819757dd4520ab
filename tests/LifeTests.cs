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
    // Start and life cycle, saving and loading.
    public class LifeTests
    {
        /// <summary>
        /// Player and session are static, so a fresh player and no current session keep state from
        /// an earlier test out of this boot.
        /// </summary>
        static GameHost BootInProcess(Play play)
        {
            Player.RealPlayer = new Player();
            GameSession.Current = null;
            return GameHost.Boot(play.DataDir, 1, 1280, 720);
        }

        // Boot loads the player's settings, registers the achievements, the leaderboard and the products, opens the menu.
        [Fact]
        public void BootRegistersTheServicesAndOpensTheMenu()
        {
            // Turning music off in the saved settings shows that boot read them: it comes back as
            // the muted flag.
            GameHost host = BootInProcess(Play.Saved(p => p.MusicEnabled = false));
            Assert.Equal(42, GameCenter.Achievements.Count);
            Assert.NotNull(GameCenter.Leaderboards.Find(Leaderboards.Turns));
            Assert.Equal(10, InAppPurchases.Products.Count);
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.Contains("Text=\"Campaign\"", host.ScreenText());
            host.Execute("quit");
        }

        // Going to the background saves the map position, the play time (each span once, also after a save at the end
        // of a turn), the player and the session and schedules the two notifications; coming back cancels them. The next start shows the map where it was left.
        [Fact]
        public void PauseSavesTheGameAndSchedulesNotificationsResumeCancelsThem()
        {
            Play play = Play.Saved(null, s => { });
            // Taken before boot, so the play time saved later can be at most the wall time since
            // this point.
            long booted = DateTime.UtcNow.Ticks;
            GameHost host = BootInProcess(play);
            Assert.Contains("TheMap  WorldMap", host.ScreenText());
            // The seeded session has no map scale yet; a positive scale after the pause shows the
            // pause wrote the map state.
            Assert.Equal(0f, LoadSession(play).MapScale.x);
            DateTime sessionWritten = File.GetLastWriteTimeUtc(play.FilePath("session.dat"));

            UnityEngine.Vector2 snapped = UnityEngine.Object.FindObjectOfType<MapContent>().Position;
            host.Execute("drag Tyrania Whaleland");
            // A save right before the pause checks that a span already saved is not counted again
            // by the pause.
            AppDelegate.SaveStates();
            host.Execute("pause");
            Assert.True(File.GetLastWriteTimeUtc(play.FilePath("session.dat")) > sessionWritten);
            // Each save keeps the previous file as the _old backup.
            Assert.True(File.Exists(play.FilePath("session_old.dat")));
            GameSession saved = LoadSession(play);
            Assert.True(saved.MapScale.x > 0f);
            // The live session is compared here, which is why LoadSession puts Current back after
            // reading.
            Assert.Equal(GameSession.Current.MapPosition, saved.MapPosition);
            Player live = Player.RealPlayer;
            // A span counted twice would exceed the wall time since boot.
            Assert.InRange(live.InGameTicks, 1, DateTime.UtcNow.Ticks - booted);
            // A new instance read from disk shows the ticks reached the file, not only memory.
            Player reloaded = new Player();
            Player.RealPlayer = reloaded;
            reloaded.LoadFromFile();
            Assert.True(reloaded.InGameTicks > 0);

            LocalNotification quest = LocalNotifications.Scheduled.Single(n => n.Id == "quest");
            // Noon today if paused before 4 a.m., otherwise noon tomorrow.
            Assert.Equal(DateTime.Today.AddHours(12).AddDays(DateTime.Now.Hour < 4 ? 0 : 1), quest.Date);
            LocalNotification brokers = LocalNotifications.Scheduled.Single(n => n.Id == "brokersboard");
            // Fires when the board is full: 500 000 capacity at 25 per second is 20 000 seconds
            // after the last use.
            Assert.Equal(live.BrokerLastUse.AddSeconds(500000 / 25), brokers.Date);

            host.Execute("resume");
            Assert.Empty(LocalNotifications.Scheduled);

            UnityEngine.Vector2 dragged = UnityEngine.Object.FindObjectOfType<MapContent>().Position;
            Assert.NotEqual(snapped, dragged);
            // Same data directory, so this boot reads what the pause saved.
            host = BootInProcess(play);
            Assert.Equal(dragged, UnityEngine.Object.FindObjectOfType<MapContent>().Position);
            host.Execute("quit");
        }

        // A saved campaign left for the menu in the middle of a tutorial step continues where it was, with the tutorial
        // shown again.
        [Fact]
        public void ContinueTheSavedCampaign()
        {
            Play play = Play.Saved(p => p.MapTutorialEnabled = true, s => { s.Turns = 7; s.Money = 654321; });
            // Out(n) is read at the position of a "screen" command in the list, counted from 1:
            // here the 6th and the 9th.
            play.Run("tap MenuButton", "tap Yes", "wait 3", "tap Campaign", "wait 1", "screen", "tap Yes", "wait 4", "screen");
            Assert.Contains("You have a saved game.", play.Out(6));
            Assert.Contains("Turns  TurnsCounter{Text=\"7\"", play.Out(9));
            // Money is shown with a space between thousands.
            Assert.Contains("Money  Counter{Text=\"654 321\"", play.Out(9));
            Assert.Contains("This is the world map.", play.Out(9));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // The back key on the map asks to leave, on a dialog cancels it, on a menu sub-page goes to the general page,
        // and there quits.
        [Fact]
        public void BackKeyAnswersOnEveryScreen()
        {
            Play play = Play.Saved(null, s => { });
            play.Run("back", "wait 1", "screen", "back", "wait 1", "screen", "tap MenuButton", "wait 1", "tap Yes", "wait 3",
                "tap OptionsButton", "wait 1", "back", "wait 1", "screen", "back");
            Assert.Contains("Leave Tyrania?  PopupDialog", play.Out(3));
            Assert.DoesNotContain("Leave Tyrania?", play.Out(6));
            Assert.Contains("MMGeneralPage", play.Out(15));
            Assert.DoesNotContain("MMOptionsPage", play.Out(15));
            Assert.Contains("[Application] Quit", play.Log);
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // The game is saved when it ends and each kind of screen comes back as it was at the next start: a question
        // with the consul's hints, an open card pack with its turned card, the army hall with its hand.
        [Fact]
        public void EveryScreenIsRestoredWhenTheSavedGameIsLoaded()
        {
            Play play = Play.Saved(p => p.CardPacks = 1, s => { });
            play.Run("tap Tyrania", "wait 2", "tap Police", "wait 3", "tap ConsulButton", "wait 1", "tap Yes", "wait 2", "screen");
            string question = Lines(play.Out(9), "Question  QuestionControl") + Lines(play.Out(9), "ReputationIcon");
            Assert.Contains("ConsulHint", play.Out(9));
            string log = play.Log;

            // The first "screen" of each later run shows what the previous run saved and this boot
            // restored.
            play.Run("screen", "tap YesButton", "wait 3", "back", "wait 4", "tap card[0]", "wait 1", "back", "wait 1", "screen");
            Assert.Equal(question, Lines(play.Out(1), "Question  QuestionControl") + Lines(play.Out(1), "ReputationIcon"));
            string opened = Lines(play.Out(10), "Status  KText");
            Assert.NotEmpty(opened);
            log += play.Log;

            play.Run("screen", "tap Button", "wait 4", "tap Button", "wait 3", "tap Tarzania", "wait 1", "tap Yes", "wait 3",
                "tap AutoBuild", "wait 2", "screen");
            Assert.Equal(opened, Lines(play.Out(1), "Status  KText"));
            Assert.Equal(9, play.Out(1).Split("CardBack").Length - 1);
            string hand = Lines(play.Out(12), "      ", "CardView");
            Assert.Contains("Army  ArmyHall", play.Out(12));
            log += play.Log;

            play.Run("screen");
            Assert.Equal(hand, Lines(play.Out(1), "      ", "CardView"));
            Assert.DoesNotContain("[Exception]", log + play.Log);
        }

        // A scenario won while the game is saved with the win dialog still open gives its reward pack after the load.
        [Fact]
        public void AScenarioWonBeforeTheSaveStillGivesItsReward()
        {
            // With 21 turns the scenario task is already met, so the win dialog is open when the
            // game starts.
            Play play = Play.Saved(null, s => s.Turns = 21, Scenarios.FindScenario(0));
            play.Run("wait 2", "screen");
            Assert.Contains("You have fulfilled the scenario task.", play.Out(2));
            string log = play.Log;

            play.Run("wait 2", "screen", "tap RewardDialog/button", "wait 3", "screen");
            Assert.Contains("You have fulfilled the scenario task.", play.Out(2));
            Assert.Contains("CardsSplashController", play.Out(5));
            // After the load the reward pack opens instead of the result screen.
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
            // With no file, Load succeeds and leaves the tree as it is.
            Assert.True(StorageOld.Load(tree, "life"));
            Assert.False(StorageOld.FileExists("life"));

            tree.SetInt32("Value", 1, true);
            StorageOld.Save(tree, "life");
            tree.SetInt32("Value", 2, true);
            StorageOld.Save(tree, "life");
            // The temporary file is removed after the save.
            Assert.False(File.Exists(play.FilePath("life_tmp.dat")));
            DataTree loaded = new DataTree();
            Assert.True(StorageOld.Load(loaded, "life"));
            Assert.Equal(2, loaded.GetInt32("Value", 0));

            // One byte is enough to damage the file; the backup still holds the first save, Value
            // 1.
            File.WriteAllBytes(play.FilePath("life.dat"), new byte[] { 7 });
            loaded = new DataTree();
            int failures = 0;
            Assert.True(StorageOld.Load(loaded, "life", e => failures++, e => failures += 10));
            // Only the first handler runs, once; a call to the second would add 10.
            Assert.Equal(1, failures);
            Assert.Equal(1, loaded.GetInt32("Value", 0));

            File.WriteAllBytes(play.FilePath("life_old.dat"), new byte[] { 7 });
            Assert.False(StorageOld.Load(new DataTree(), "life"));
            File.Delete(play.FilePath("life_old.dat"));
            // A damaged file with no backup cannot be loaded.
            Assert.False(StorageOld.Load(new DataTree(), "life"));
            File.Delete(play.FilePath("life.dat"));
            File.WriteAllBytes(play.FilePath("life_old.dat"), new byte[] { 7 });
            // A backup alone counts as an existing file, and Delete removes it too.
            Assert.True(StorageOld.FileExists("life"));
            StorageOld.Delete("life");
            Assert.False(StorageOld.FileExists("life"));
        }

        // The lines of a screen that contain all the given parts, trimmed and sorted (restored objects may come in another order).
        static string Lines(string screen, params string[] parts)
        {
            // Ordinal order gives the same string on any culture, so screens from two boots
            // compare equal.
            return string.Join("\n", screen.Split('\n').Where(l => parts.All(p => l.Contains(p))).Select(l => l.Trim()).OrderBy(l => l, StringComparer.Ordinal));
        }

        static GameSession LoadSession(Play play)
        {
            GameSession current = GameSession.Current;
            // Current points at the new instance while loading and is put back after.
            GameSession session = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(session, GameSession.CAMPAIGN_FILE_NAME));
            GameSession.Current = current;
            return session;
        }
    }
}
