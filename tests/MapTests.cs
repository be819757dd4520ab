using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MapTests
    {
        /// <summary>
        /// The region tint the screen dump prints for each region state.
        /// </summary>
        const string OWNED_HOME = "RegionColor1=RGBA(0.000, 0.471, 0.000, 1.000)";
        const string AVAILABLE = "RegionColor1=RGBA(0.902, 0.902, 0.902, 1.000)";
        const string UNAVAILABLE = "RegionColor1=RGBA(0.588, 0.588, 0.588, 1.000)";

        /// <summary>The number a HUD counter (Money, Coins) shows</summary>
        static int Counter(string screen, string name)
        {
            string line = Line(screen, name);
            // Skips the 6 characters of Text=", e.g. Counter{Text="654 321" gives 654321 once the
            // spaces are removed.
            int i = line.IndexOf("Text=\"") + 6;
            return int.Parse(line.Substring(i, line.IndexOf('"', i) - i).Replace(" ", ""));
        }

        // A saved player past the tutorials with a new campaign on the map (3 000 000 in the treasury), resumed at boot, and
        // the session as it was saved.
        static Play Seeded(out GameSession start, Action<GameSession> session = null)
        {
            // The caller's change runs after the money is set, so it can override it.
            Play play = Play.Saved(null, s => { s.Money = 3000000; if (session != null) session(s); });
            start = play.SavedSession();
            // Current is cleared so no session object read here stays live when the game boots.
            GameSession.Current = null;
            return play;
        }

        // The saved map shows each region's state colour, the home pin, last income; a neighbour opens the
        // invade dialog, the pin the region info, the home region the audience.
        [Fact]
        public void WorldMapShowsRegionsAndOpensTheirPanels()
        {
            // An income of 120000 shows as "+120 000".
            Play play = Seeded(out _, s => s.World.Home.LastIncome = 120000);
            play.Run("screen", "tap Saharia", "tap Tarzania", "screen", "tap tarzania/Back/CloseButton", "tap TyraniaPin", "wait 1", "screen",
                     "tap RegionInfo/Back/Close", "wait 1", "tap Tyrania", "wait 2", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            string map = play.Out(1);
            Assert.Contains(OWNED_HOME, Block(map, "Tyrania"));
            Assert.Contains(AVAILABLE, Block(map, "Tarzania"));
            Assert.Contains(UNAVAILABLE, Block(map, "Saharia"));
            Assert.Contains("Text=\"+120 000\"", Line(Block(map, "Tyrania"), "LastIncome"));
            Assert.Contains("SpriteName=\"PinInfo\"", Block(map, "TyraniaPin"));
            Assert.DoesNotContain("TarzaniaPin", map);

            // Saharia is unavailable, so tapping it opens no dialog; only Tarzania's invade dialog
            // shows.
            Assert.Contains("Yes  DialogButton{Text=\"Invade\"", Block(play.Out(4), "tarzania"));
            Assert.DoesNotContain("saharia", play.Out(4));
            Assert.Contains("Title  KText{Text=\"Tyrania\"", Block(play.Out(8), "RegionInfo"));
            Assert.Contains("FractionsPanel  AudienceFactions", play.Out(13));
        }

        // An audience with the Military: splash, a Military question of the data base with its cost, the consul's
        // hints (the gains of each answer) and the star; Yes: the star coin if it was on Yes, the report with the gains
        // (the consul leaves out the losses), the cost left for the turn's end.
        [Fact]
        public void AudienceAsksAQuestionAndReportsTheReputation()
        {
            Play play = Seeded(out GameSession before);
            play.Run("tap Tyrania", "wait 2", "screen", "tap Military", "wait 0.5", "screen", "wait 3", "screen", "tap ConsulButton",
                     "tap Consul/Back/Panel/Yes", "wait 2", "screen", "tap YesButton", "wait 3", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            string factions = Block(play.Out(3), "FractionsPanel");
            foreach (string faction in new[] { "Riches", "Police", "People", "Military", "RightDefenders", "Mafia" })
                Assert.Contains("Reputation  KText", Block(factions, faction));
            Assert.Contains("Header  KText{Text=\"military\"", Block(play.Out(6), "Splash"));

            GameSession after = play.SavedSession();
            GameSession.Current = null;
            // Index 3 of the display order is the faction asked after tapping Military.
            int military = GameConst.FACTIONS_ORDER[3];
            // The question just asked is the last one marked as removed.
            Question q = DataBase.Instance.Questions.First(x => x.Id == after.RemovedQuestions.Last());
            Assert.Equal(military, q.FactionId);
            Assert.Equal(Question.Types.Audience, q.Type);
            Assert.DoesNotContain(q.Id, before.RemovedQuestions);

            string question = Block(play.Out(8), "Question");
            Assert.Contains("Title  KText{Text=\"Military\"", question);
            Assert.Contains("Cost: " + Help.FormatMoney(q.Positive.Cost), Line(question, "YesButton"));

            string hints = Block(play.Out(12), "YesButton");
            // Only positive gains get a "+" hint; a zero or a loss shows no text.
            for (int f = 0; f < 6; f++)
                Assert.Equal(q.Positive.Reputation[f] > 0, Block(hints, f.ToString()).Contains("Text=\"+" + q.Positive.Reputation[f] + "\""));

            string report = Block(play.Out(15), "Table");
            Region home0 = before.World.Home, home1 = after.World.Home;
            for (int row = 0; row < 6; row++)
            {
                int f = GameConst.FACTIONS_ORDER[row];
                // Losses are left out of both the report and the reputation change, so each
                // faction gains max(0, gain).
                int change = Math.Max(0, q.Positive.Reputation[f]);
                Assert.Contains("Text=\"" + (change > 0 ? "+" + change : "0") + "\"", Line(Block(report, home1.Factions[f].KeyName), "Changes"));
                Assert.Equal(home0.Factions[f].Reputation + change, home1.Factions[f].Reputation);
            }
            // The cost is not taken at once; it is kept for the end of the turn.
            Assert.Equal(q.Positive.Cost, home1.AdditionalOutcome);
            Assert.Equal(GameSession.States.Report, after.State);
            bool star = Block(play.Out(12), "YesButton").Contains("Star  KSprite");
            // The star is on exactly one of the two buttons.
            Assert.NotEqual(star, Block(play.Out(12), "NoButton").Contains("Star  KSprite"));
            // One coin is added only when the star was on the chosen Yes.
            Assert.Equal(Counter(play.Out(3), "Coins") + (star ? 1 : 0), Counter(play.Out(15), "Coins"));

            // A plotter jailed by the first Yes of its plot question counts once for the "Conqueror" achievement.
            play = Seeded(out _, s => { s.World.Home.Jail.Level = 1; s.World.Home.Factions[0].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Plot); });
            // The pause saves the player, so the counter can be read from the saved file.
            play.Run("tap Tyrania", "wait 2", "tap Police", "wait 4", "screen", "tap YesButton", "wait 3", "pause");
            Assert.Contains("Question", play.Out(5));
            Assert.Equal(1, play.SavedPlayer().DataRoot.GetInt32("Achievement.Conqueror", 0));
        }

        // In the audience the four buildings are built for money, the guards bought, the oil derrick upgraded; the
        // region info on the map shows the levels and the guards.
        [Fact]
        public void BuildingsAndGuardsArePaidWithMoney()
        {
            Play play = Seeded(out _);
            play.Run("tap Tyrania", "wait 2", "screen",
                     "tap Buildings/OilDerrick", "tap \"Oil derrick/Back/Panel/Yes\"", "tap Buildings/Bank", "tap Bank/Back/Panel/Yes",
                     "tap Buildings/Jail", "tap Jail/Back/Panel/Yes", "tap Buildings/AgitpropTower", "tap \"Agitprop tower/Back/Panel/Yes\"",
                     "wait 1", "screen", "tap Security", "tap Guards/Back/Panel/Yes", "wait 1", "screen",
                     "tap Buildings/OilDerrick", "wait 1", "screen", "tap UpgradeForMoney", "wait 2", "screen",
                     "tap OilDerrick/Back/CloseButton", "tap CentralButton", "wait 2", "tap TyraniaPin", "wait 1", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            int money = Counter(play.Out(3), "Money");
            string built = play.Out(13);
            // Each of the four buildings costs 150 000 to build: 600 000 in all.
            Assert.Equal(money - 4 * 150000, Counter(built, "Money"));
            for (int i = 0; i < 4; i++)
                Assert.Contains("Text=\"1\"", Line(Block(built, "Buildings"), "Level[" + i + "]"));
            Assert.Contains("Security  KSimpleButton", built);

            // The guards cost 500 000 more, and their button goes away.
            Assert.Equal(money - 4 * 150000 - 500000, Counter(play.Out(17), "Money"));
            Assert.DoesNotContain("Security  KSimpleButton", play.Out(17));

            // From level 1 to 2 the upgrade costs the base price, since 2 to the power 0 is 1.
            int cost = GameConst.UPGRADE_BUILDING_MONEY_COST;
            string level1 = Block(play.Out(20), "OilDerrick  BuildingUpgradeDialog");
            Assert.Contains("Counter  KText{Text=\"" + Help.FormatMoney(cost) + "\"", Block(level1, "UpgradeForMoney"));
            Assert.Contains("Counter  KText{Text=\"" + GameConst.UPGRADE_BUILDING_STARS_COST + "\"", Block(level1, "UpgradeForStars"));
            Assert.Contains("Counter  KText{Text=\"2\"", Block(Block(play.Out(23), "OilDerrick  BuildingUpgradeDialog"), "Level"));
            Assert.Equal(money - 4 * 150000 - 500000 - cost, Counter(play.Out(23), "Money"));

            string info = Block(play.Out(29), "RegionInfo");
            Assert.Contains("SpriteName=\"Security\"", info);
            // Level[0] is the oil derrick, upgraded once past the build.
            string[] levels = { "2", "1", "1", "1" };
            for (int i = 0; i < 4; i++)
                Assert.Contains("Text=\"" + levels[i] + "\"", Line(Block(info, "BuildingsStatus"), "Level[" + i + "]"));
        }

        // The brokers board (consul button on the map): a tap on the broker pays the level's income, the upgrade
        // costs 2 000 000 and raises income and capacity; money accrues by the real clock while the game is closed and the
        // board is restored; Collect moves it to the treasury; back: the map.
        [Fact]
        public void BrokersBoardAccruesAndIsCollectedAndUpgraded()
        {
            Play play = Seeded(out _);
            play.Run("tap ConsulButton", "wait 2", "screen", "tap Art", "wait 2", "screen", "tap UpgradeButton", "wait 1",
                     "screen", "tap UpgradeBrokersBoard/Back/Yes", "wait 1", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            string board = Block(play.Out(3), "BrokersBoard");
            Assert.Contains("Level  KText{Text=\"1\"", board);
            Assert.Contains("Income: 25 per second\\nCapacity: 500 000", board);
            int money = Counter(play.Out(3), "Money");
            Assert.Equal(money + 25, Counter(play.Out(6), "Money"));
            Assert.Contains("Counter  KText{Text=\"2 000 000\"", Block(play.Out(9), "UpgradeBrokersBoard"));
            board = Block(play.Out(12), "BrokersBoard");
            Assert.Contains("Level  KText{Text=\"2\"", board);
            Assert.Contains("Income: 35 per second\\nCapacity: 700 000", board);
            Assert.Equal(money + 25 - 2000000, Counter(play.Out(12), "Money"));

            // The board accrues by the real clock; at level 2, 3 seconds give at least 105.
            System.Threading.Thread.Sleep(3000);
            play.Run("screen", "tap CollectButton", "wait 2", "screen", "back", "wait 2", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);
            int collected = Counter(play.Out(1), "CollectButton");
            // The upper bound leaves room for a slow boot.
            Assert.InRange(collected, 35 * 3, 35 * 60);
            Assert.Equal(Counter(play.Out(1), "Money") + collected, Counter(play.Out(4), "Money"));
            Assert.Equal(0, Counter(play.Out(4), "CollectButton"));
            Assert.Contains("TheMap  WorldMap", play.Out(7));
        }

        // The mayor: the audience of a conquered region offers a mayor for money, and its region info shows the
        // mayor's 10 turns.
        [Fact]
        public void ConqueredRegionHiresAMayor()
        {
            // The invaded region is the one tapped as Tarzania below.
            Play play = Seeded(out _, s => s.World.Regions[1].Invade());
            play.Run("tap Tarzania", "wait 2", "screen", "tap Mayor", "wait 1", "tap Mayor/Back/Panel/Yes", "wait 2", "screen",
                     "tap CentralButton", "wait 2", "tap TarzaniaPin", "wait 1", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            Assert.Contains("Mayor  KSimpleButton", Block(play.Out(3), "FractionsPanel"));
            // A conquered region offers a mayor but no guards.
            Assert.DoesNotContain("Security  KSimpleButton", play.Out(3));
            Assert.Equal(Counter(play.Out(3), "Money") - GameConst.MAYOR_MONEY_COST, Counter(play.Out(8), "Money"));
            Assert.DoesNotContain("Mayor  KSimpleButton", play.Out(8));
            string info = Block(play.Out(13), "RegionInfo");
            Assert.Contains("Title  KText{Text=\"Tarzania\"", info);
            Assert.Contains("SpriteName=\"Mayor\"", info);
            Assert.Contains("ConsulCount  KText{Text=\"" + GameConst.MAYOR_LENGTH + "\"", info);
        }

        // A region's look on the map follows its state and events: the strongest pin (alert over war over warning), the
        // icon of its trouble and of a war; a foreign region has no pin and no icon.
        [Fact]
        public void MapRegionShowsTheStrongestPinAndItsTroubles()
        {
            // The map is built directly from a new session, without booting the game.
            GameSession.Current = new GameSession();
            Region home = GameSession.Current.World.Home;
            Region foreign = GameSession.Current.World.Regions.First(r => r.State == Region.States.Available);
            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Plague);
            home.AddEvent(RegionEvent.Types.PlotWarning, 0);
            home.AddEvent(RegionEvent.Types.War, 2);
            MapController map = Host.MapPrefabs.BuildMap().GetComponent<MapController>();
            MapRegion view = map.Regions[home.ViewId];
            map.PrepareRegion(view, home);
            map.PrepareRegion(map.Regions[foreign.ViewId], foreign);

            // War outranks the plot warning.
            Assert.Equal(MapRegionPins.War, view.PinObject.Pin);
            // A plague shows as the epidemic icon; the war adds its own icon to it.
            Assert.Equal(RegionIcons.Epidemic | RegionIcons.War, view.IconsObject.Icons);
            Assert.Equal(MapRegionPins.None, map.Regions[foreign.ViewId].PinObject.Pin);
            Assert.Equal(RegionIcons.None, map.Regions[foreign.ViewId].IconsObject.Icons);

            // An assassination raises the pin to alert, above war; a cataclysm replaces the
            // epidemic icon with the disaster one.
            home.AddEvent(RegionEvent.Types.Assassination, 1);
            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Cataclysm);
            // Reads the changed region state again without calling PrepareRegion.
            map.UpdateGameplayData();
            Assert.Equal(MapRegionPins.Alert, view.PinObject.Pin);
            Assert.Equal(RegionIcons.Disaster | RegionIcons.War, view.IconsObject.Icons);
            // Destroyed at once so the map object does not stay around for later tests.
            UnityEngine.Object.DestroyImmediate(map.gameObject);
            GameSession.Current = null;
        }

        // The audience pool gives each question of a faction once before any repeats; used up, it starts over and only the
        // new pull stays marked as asked; plot questions come from their own pool.
        [Fact]
        public void QuestionsPoolRepeatsNothingUntilUsedUp()
        {
            GameSession.Current = new GameSession();
            // The pools are static and may be filled by an earlier test; clearing them makes this
            // pool start full.
            foreach (string pool in new[] { "_questions", "_plotQuestions" })
                typeof(QuestionsPool).GetField(pool, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            int faction = GameConst.FACTIONS_ORDER[3];
            int[] all = DataBase.Instance.Questions.Where(q => q.FactionId == faction && q.Type == Question.Types.Audience).Select(q => q.Id).ToArray();
            // At least two questions are needed for "no repeats" to mean anything.
            Assert.True(all.Length >= 2);

            List<int> pulled = new List<int>();
            for (int i = 0; i < all.Length; i++)
                pulled.Add(QuestionsPool.PullNewQuestion(faction).Id);
            // Each question comes exactly once before any repeat.
            Assert.Equal(all.OrderBy(id => id), pulled.OrderBy(id => id));
            Assert.Equal(all.OrderBy(id => id), GameSession.Current.RemovedQuestions.OrderBy(id => id));

            Question again = QuestionsPool.PullNewQuestion(faction);
            Assert.Contains(again.Id, all);
            // A pool that ran out starts over, and only the new pull stays marked as asked.
            Assert.Equal(new[] { again.Id }, GameSession.Current.RemovedQuestions.ToArray());

            Question plot = QuestionsPool.PullNewQuestion(faction, Question.Types.Plot);
            Assert.Equal(Question.Types.Plot, plot.Type);
            Assert.Equal(faction, plot.FactionId);
            // The lookup returns the same instance the pool handed out.
            Assert.Same(plot, QuestionsPool.GetQuestionById(plot.Id));
            GameSession.Current = null;
        }

        // Upgrades cost the base price times 2 per level above the first; levels stop at 10. A jail holds one faction per
        // level (up to 4) for JAIL_BY turns, and a jail that lost levels lets the extra prisoners out at reputation 7.
        [Fact]
        public void BuildingsCostMoreEachLevelAndJailsHoldOnePerLevel()
        {
            GameSession.Current = new GameSession();
            Region region = GameSession.Current.World.Home;
            Building bank = region.Bank;
            bank.Level = 1;
            Assert.Equal(GameConst.UPGRADE_BUILDING_MONEY_COST, bank.UpgradeMoneyCost);
            bank.Level = 3;
            // Level 3 is two levels above the first: base × 2 × 2 = base × 4, for money and stars
            // alike.
            Assert.Equal(GameConst.UPGRADE_BUILDING_MONEY_COST * 4, bank.UpgradeMoneyCost);
            Assert.Equal(GameConst.UPGRADE_BUILDING_STARS_COST * 4, bank.UpgradeStarsCost);
            bank.Level = 12;
            // Setting 12 is capped at the highest level.
            Assert.Equal(Building.MAX_LEVEL, bank.Level);

            Jail jail = region.Jail;
            // A level 0 jail holds nobody.
            Assert.False(jail.JailFaction(region.Factions[0]));
            jail.Level = 1;
            Assert.True(jail.JailFaction(region.Factions[0]));
            // Level 1 holds a single faction.
            Assert.False(jail.JailFaction(region.Factions[1]));
            for (int turn = 0; turn < GameConst.JAIL_BY; turn++)
                jail.Update(region);
            Assert.Equal(0, region.Factions[0].Jailed);
            Assert.True(jail.JailFaction(region.Factions[1]));

            jail.Level = 0;
            // With the level at 0 the extra prisoner is released with its reputation set to
            // JAIL_DESTROYED_REPUTATION, and nobody new can be jailed.
            jail.CheckJailedFactions(region);
            Assert.Equal(0, region.Factions[1].Jailed);
            Assert.Equal(GameConst.JAIL_DESTROYED_REPUTATION, region.Factions[1].Reputation);
            Assert.False(jail.JailFaction(region.Factions[2]));
            GameSession.Current = null;
        }

        // Brokers board levels past the table keep growing: +50 income, +200 000 capacity, +5 000 000 upgrade a level.
        [Fact]
        public void BrokersBoardLevelsGrowPastTheTable()
        {
            BrokersBoard.Level last = BrokersBoard.GetLevel(9);
            BrokersBoard.Level next = BrokersBoard.GetLevel(12);
            // Index 12 is three steps above 9: +150 income, +600 000 capacity, +15 000 000
            // upgrade.
            Assert.Equal(last.Income + 3 * 50, next.Income);
            Assert.Equal(last.Capacity + 3 * 200000, next.Capacity);
            Assert.Equal(last.Upgrade + 3 * 5000000, next.Upgrade);
            // Index 0 matches the 25 per second the board shows at level 1.
            Assert.Equal(25, BrokersBoard.GetLevel(0).Income);
        }
    }
}
