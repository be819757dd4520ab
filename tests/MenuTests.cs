using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alpha;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        // What the n-th "screen" of the commands printed.
        static string Screen(Play play, string[] commands, int n)
        {
            // Out(0) is what the host printed at start, so the output of command i is Out(i + 1).
            // ElementAt throws if there are fewer than n + 1 "screen" commands.
            int i = Enumerable.Range(0, commands.Length).Where(k => commands[k] == "screen").ElementAt(n);
            return play.Out(i + 1);
        }

        // Campaign opens scene "Gameplay" with the home-invasion tutorial battle over the 13-region map; with a save,
        // Campaign asks new/continue and "New game" starts over.
        [Fact]
        public void NewCampaignOpensTheTutorialBattleAndAsksWhenASaveExists()
        {
            Play play = new Play();
            string[] cmds =
            {
                "tap Campaign", "wait 3", "screen",
                "tap MenuButton", "wait 1", "tap Yes", "wait 2", "tap Campaign", "wait 1", "screen",
                "tap No", "wait 3", "screen"
            };
            play.Run(cmds);
            string first = Screen(play, cmds, 0);
            Assert.Contains("Army  ArmyHall", first);
            Assert.Contains("Tyrania is under attack! Defend your country.", first);
            // The two spaces and the brace count only the map's region nodes, one per region: 13
            // in all.
            Assert.Equal(13, Regex.Matches(first, @"  MapRegion\{").Count);
            Assert.Contains("You have a saved game. Continue it or start a new one?", Screen(play, cmds, 1));
            string again = Screen(play, cmds, 2);
            Assert.Contains("Tyrania is under attack! Defend your country.", again);
            Assert.Contains("Turns  TurnsCounter{Text=\"1\"", again);
            // The campaign has been written to the data folder, so starting over leaves a save
            // behind.
            Assert.True(File.Exists(play.FilePath("session.dat")));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // The arrows browse the scenarios round; scenario 1 is bought with 300 star coins or a purchase: the purchase
        // is refused, the coins pay; Start → comic → the scenario's world, its task shown by the scenario button, no quest button.
        [Fact]
        public void ScenarioIsBoughtAndStartsItsWorld()
        {
            // 350 stars pays the 300-star price and leaves the 50 checked on the world's HUD.
            Play play = Play.Saved(p => p.StarCoins = 350);
            string[] cmds =
            {
                "tap Scenarios", "wait 1", "tap RightArrow[1]", "wait 1", "screen", "tap RightArrow[0]", "wait 1",
                "tap RightArrow[0]", "wait 1", "screen", "tap Buy", "wait 1", "screen",
                "wait 3", "tap Play", "wait 1", "tap ComixPage1", "wait 1", "tap ComixPage2", "wait 1", "tap ComixPage3",
                "wait 1", "tap ComixPage4", "wait 3", "screen", "tap ScenarioButton", "wait 1", "screen"
            };
            play.Run(cmds);
            Assert.Contains("Title  KText{Text=\"coming soon\"", Screen(play, cmds, 0));
            string page = Screen(play, cmds, 1);
            Assert.Contains("Title  KText{Text=\"amerigo first\"", page);
            Assert.Contains("Counter  KText{Text=\"300\"", page);
            Assert.Contains("The purchase was cancelled.", Screen(play, cmds, 2));
            string world = Screen(play, cmds, 3);
            Assert.Contains("Coins  Counter{Text=\"50\"", world);
            Assert.Contains("ScenarioButton", world);
            Assert.DoesNotContain("QuestControlButton", world);
            Assert.Contains("Conquer Great Asia within 25 turns.", Screen(play, cmds, 4));
            Assert.True(File.Exists(play.FilePath("scenario.dat")));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // Restore purchases is cancelled; language, music, sound and graphics choices are kept in the player file;
        // reset hints starts a campaign with the tutorial on again.
        [Fact]
        public void OptionsAreKeptAndResetHintsRestartsTheTutorial()
        {
            Play play = new Play();
            // Each toggle is tapped once from the defaults, so music and sound end up off and
            // graphics end up simple.
            string[] cmds = { "tap OptionsButton", "wait 1", "tap RestoreButton", "wait 1", "screen", "back", "wait 1", "tap de",
                "tap Music", "tap Sound", "tap QualityButton", "wait 1", "screen", "tap ResetHintsButton", "wait 3", "screen" };
            play.Run(cmds);
            Assert.Contains("The purchase was cancelled.", Screen(play, cmds, 0));
            string options = Screen(play, cmds, 1);
            // Back closed the cancelled-purchase page, so the options screen no longer shows it.
            Assert.DoesNotContain("The purchase was cancelled.", options);
            Assert.Contains("QualityButton  KSlicedButton{Text=\"Simple graphics\"", options);
            // The selected language button has a CurrentLocale child on the next line.
            Assert.Matches(@"de  KSpriteButton.*\n\s+CurrentLocale", options);
            Assert.Contains("Tyrania is under attack! Defend your country.", Screen(play, cmds, 2));
            Assert.DoesNotContain("[Exception]", play.Log);
            Player saved = play.SavedPlayer();
            Assert.Equal("de", saved.Language);
            Assert.False(saved.MusicEnabled || saved.SfxEnabled);
            Assert.True(saved.SimpleGraphic);
        }

        // The statistics rows come from the player file (lost battles = battles - won), play time runs as H:MM:SS.
        [Fact]
        public void StatisticsShowThePlayerCountersAndPlayTime()
        {
            Play play = Play.Saved(p =>
            {
                // 1 h 2 min 3 s. Play time keeps running while the host runs, so the check takes
                // any second from 1:02:00 to 1:02:09.
                p.InGameTicks = new TimeSpan(1, 2, 3).Ticks;
                p.TotalTurns = 12;
                p.CardBattles = 5;
                p.CardBattlesWon = 3;
            });
            string[] tops = { "Time", "MoneyIncome", "Achievements", "Bribes", "Agitprops", "PassionsAccepted", "RegionsInvaded", "SecurityKilled" };
            List<string> cmds = new List<string> { "tap StatisticButton", "wait 1", "screen" };
            // Dragging each row onto the one above it scrolls by one row set. That gives 1 + 7 = 8
            // screens, the first being the unscrolled page.
            for (int i = 1; i < tops.Length; i++)
                cmds.AddRange(new[] { "drag Scroll/" + tops[i] + " Scroll/" + tops[i - 1], "wait 2", "screen" });
            play.Run(cmds.ToArray());
            string top = Screen(play, cmds.ToArray(), 0);
            Assert.Matches("Time  TitledCounter\\{Text=\"1:02:0\\d\"", top);
            Assert.Contains("Turns  TitledCounter{Text=\"12\"", top);
            var rows = new Dictionary<string, string>();
            // Rows visible on several screens are keyed by title, so each is counted once.
            for (int i = 0; i < tops.Length; i++)
                foreach (Match m in Regex.Matches(Screen(play, cmds.ToArray(), i), "TitledCounter\\{Text=\"([^\"]*)\".*\\n\\s+Title  KText\\{Text=\"(.*?)\", Visible"))
                    rows[m.Groups[2].Value] = m.Groups[1].Value;
            // The 33 rows include "Battles lost" (5 battles − 3 won = 2) and "Achievements gained"
            // (0 of 42).
            Assert.Equal(33, rows.Count);
            Assert.Equal("2", rows["Battles lost"]);
            Assert.Equal("0 / 42", rows["Achievements gained"]);
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // Every registered achievement is listed, a gained one with its own icon, the others locked; the native
        // screens answer nothing and back returns to the general page.
        [Fact]
        public void AchievementsPageShowsGainedAndLockedOnes()
        {
            // The lambda ignores p. It runs while Player.RealPlayer is this folder's player,
            // before Saved writes the file.
            Play play = Play.Saved(p => new Achievement("Favorite", 1).Value = 1);
            // achv and lb open nothing, so the second screen still shows the achievements page.
            string[] cmds = { "tap AchievementsButton", "wait 1", "screen", "tap achv", "tap lb", "wait 1", "screen", "back", "wait 1", "screen" };
            play.Run(cmds);
            string page = Screen(play, cmds, 0);
            Assert.Matches("Favorite  AchievementView.*\\n\\s+Icon  KSprite\\{SpriteName=\"Favorite\"", page);
            Assert.Matches("Mediator  AchievementView.*\\n\\s+Icon  KSprite\\{SpriteName=\"locked\"", page);
            Assert.Contains("Description  KText{Text=\"Settle 500 disputes.\"", page);
            Assert.Contains("MMAchievementsPage", Screen(play, cmds, 1));
            Assert.Contains("MMGeneralPage", Screen(play, cmds, 2));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // Rating opens the review address and hides the rate button for good; Facebook login stays logged out;
        // the cross-promo button opens its store page once; back on the general page quits.
        [Fact]
        public void RateFacebookCrossPromoAndQuit()
        {
            Play play = new Play();
            string[] cmds = { "tap RateButton", "wait 1", "tap Yes", "wait 1", "tap Fb", "wait 2", "tap CrossyMaze", "wait 2", "screen", "back" };
            play.Run(cmds);
            string general = Screen(play, cmds, 0);
            Assert.Contains("Fb  KSpriteButton", general);
            Assert.DoesNotContain("Connected", general);
            Assert.DoesNotContain("CrossyMaze", general);
            Assert.Contains("OpenURL https://apps.apple.com/app/com.example.dictator2?action=write-review", play.Log);
            Assert.Contains("OpenURL https://apps.apple.com/app/com.example.fiftycolors", play.Log);
            Assert.Contains("[Application] Quit", play.Log);
            Assert.DoesNotContain("[Exception]", play.Log);
            // This second run on the same folder shows that the hidden rate and cross-promo
            // buttons stay hidden after a restart. Out(2) is the screen, after the start output
            // and the wait.
            play.Run("wait 3", "screen");
            Assert.Contains("MMGeneralPage", play.Out(2));
            Assert.DoesNotContain("RateButton", play.Out(2));
            Assert.DoesNotContain("CrossyMaze", play.Out(2));
        }
    }
}
