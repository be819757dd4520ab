using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alpha;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A campaign played from the start through the home-invasion battle, the map tutorial and the two audience
    /// tutorials (the second with the consul), saved by the game on the map of turn 3.</summary>
    public class MapCampaign
    {
        public readonly Play Base = new Play();

        public MapCampaign()
        {
            List<string> c = new List<string> { "tap Campaign", "wait 3" };
            c.AddRange(Taps(4));
            c.AddRange(new[] { "drag PlayerHand/Dog PlayerParty/Slot0", "wait 1", "tap TurnButton", "wait 5", "tap Tutorial" });
            string[] cards = { "Airplane", "Machinegunman", "Dog" };
            for (int turn = 0; turn < 3; turn++)
            {
                foreach (string card in cards)
                    c.AddRange(new[] { "drag PlayerHand/" + card + " PlayerParty/Slot1", "drag PlayerHand/" + card + " PlayerParty/Slot2" });
                foreach (string card in cards)
                    foreach (string enemy in new[] { "EnemyParty/Fox", "EnemyParty/Nurse", "EnemyParty/Hater", "EnemyHero" })
                        c.Add("drag PlayerParty/" + card + " " + enemy);
                c.AddRange(new[] { "tap Tutorial", "tap TurnButton", "wait 5", "tap Tutorial" });
            }
            c.AddRange(new[] { "tap YesButton", "wait 3", "tap Tutorial", "wait 3", "tap Tutorial", "wait 2" });
            c.AddRange(Taps(5));
            c.AddRange(new[] { "wait 1", "tap TyraniaPin", "wait 1", "tap Visit", "wait 2", "tap People", "wait 3" });
            c.AddRange(Taps(3));
            c.AddRange(new[] { "tap YesButton", "wait 3" });
            c.AddRange(Taps(4));
            c.AddRange(new[] { "wait 2", "tap CentralButton", "wait 3", "tap TyraniaPin", "wait 1", "tap Visit", "wait 2", "tap Police", "wait 3" });
            c.AddRange(Taps(2));
            c.AddRange(new[] { "tap ConsulButton", "wait 2", "tap Consul/Back/Panel/Yes", "wait 2", "tap Tutorial", "tap YesButton", "wait 3" });
            c.AddRange(Taps(2));
            c.AddRange(new[] { "wait 1", "tap CentralButton", "wait 3" });
            c.AddRange(Taps(2));
            c.AddRange(new[] { "wait 3", "screen" });
            Base.Run(c.ToArray());
            Assert.Contains("TheMap  WorldMap", Base.Out(c.Count));
            Assert.DoesNotContain("[Exception]", Base.Log);
        }

        static IEnumerable<string> Taps(int n)
        {
            return Enumerable.Repeat("tap Tutorial", n);
        }

        /// <summary>A new data folder holding the saved campaign</summary>
        public Play Copy()
        {
            Play play = new Play();
            foreach (string file in Directory.GetFiles(Base.DataDir))
                File.Copy(file, Path.Combine(play.DataDir, Path.GetFileName(file)));
            return play;
        }
    }

    public class MapTests : IClassFixture<MapCampaign>
    {
        const string OWNED_HOME = "RegionColor1=RGBA(0.000, 0.471, 0.000, 1.000)";
        const string AVAILABLE = "RegionColor1=RGBA(0.902, 0.902, 0.902, 1.000)";
        const string UNAVAILABLE = "RegionColor1=RGBA(0.588, 0.588, 0.588, 1.000)";

        readonly MapCampaign _campaign;

        public MapTests(MapCampaign campaign)
        {
            _campaign = campaign;
        }

        /// <summary>The line of the screen that starts (after the indent) with the given name</summary>
        static string Line(string screen, string name)
        {
            return screen.Split('\n').FirstOrDefault(l => Named(l, name)) ?? "";
        }

        static bool Named(string line, string name)
        {
            string t = line.TrimStart();
            return t.StartsWith(name) && (t.Length == name.Length || t[name.Length] == ' ' || t[name.Length] == '{');
        }

        /// <summary>The number a HUD counter (Money, Coins) shows</summary>
        static int Counter(string screen, string name)
        {
            string line = Line(screen, name);
            int i = line.IndexOf("Text=\"") + 6;
            return int.Parse(line.Substring(i, line.IndexOf('"', i) - i).Replace(" ", ""));
        }

        static string Block(string screen, string name)
        {
            string[] lines = screen.Split('\n');
            int i = Array.FindIndex(lines, l => Named(l, name));
            if (i < 0)
                return "";
            int indent = lines[i].Length - lines[i].TrimStart().Length;
            int j = i + 1;
            while (j < lines.Length && lines[j].Length - lines[j].TrimStart().Length > indent)
                j++;
            return string.Join("\n", lines, i, j - i);
        }

        /// <summary>The campaign saved in a data folder, read the way the game reads it</summary>
        static GameSession SavedSession(string dataDir)
        {
            Hive.HiveFoundation.Instance.InternalStoragePath = dataDir;
            GameSession session = GameSession.Current = new GameSession();
            Assert.True(StorageOld.Load(session, GameSession.CAMPAIGN_FILE_NAME, false));
            GameSession.Current = null;
            return session;
        }

        // Job 11: the saved map shows each region's state colour, the home pin, last income; a neighbour opens the
        // invade dialog, the pin the region info, the home region the audience; a pan is saved with the session.
        [Fact]
        public void WorldMapShowsRegionsAndOpensTheirPanels()
        {
            Play play = _campaign.Copy();
            play.Run("screen", "tap Saharia", "tap Tarzania", "screen", "tap tarzania/Back/CloseButton", "tap TyraniaPin", "wait 1", "screen",
                     "tap RegionInfo/Back/Close", "wait 1", "drag Tyrania OldUnion", "pause", "resume", "tap Tyrania", "wait 2", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);
            GameSession start = SavedSession(_campaign.Base.DataDir);
            GameSession moved = SavedSession(play.DataDir);

            string map = play.Out(1);
            Assert.Contains(OWNED_HOME, Block(map, "Tyrania"));
            Assert.Contains(AVAILABLE, Block(map, "Tarzania"));
            Assert.Contains(AVAILABLE, Block(map, "Oceania"));
            Assert.Contains(UNAVAILABLE, Block(map, "Saharia"));
            Assert.Contains("Text=\"" + Help.FormatMoney(start.World.Home.LastIncome) + "\"", Line(Block(map, "Tyrania"), "LastIncome"));
            Assert.Contains("SpriteName=\"PinInfo\"", Block(map, "TyraniaPin"));
            Assert.DoesNotContain("TarzaniaPin", map);

            Assert.Contains("Yes  DialogButton{Text=\"Invade\"", Block(play.Out(4), "tarzania"));
            Assert.DoesNotContain("saharia", play.Out(4));
            Assert.Contains("Title  KText{Text=\"Tyrania\"", Block(play.Out(8), "RegionInfo"));
            Assert.Contains("FractionsPanel  AudienceFactions", play.Out(16));

            Assert.NotEqual(start.MapPosition, moved.MapPosition);
            Assert.Equal(start.MapScale, moved.MapScale);
        }

        // Job 12: an audience with the Military: splash, a Military question of the data base with its cost, the consul's
        // hints (the gains of each answer) and the star; Yes: the star coin if it was on Yes, the report with the gains
        // (the consul leaves out the losses), the cost left for the turn's end.
        [Fact]
        public void AudienceAsksAQuestionAndReportsTheReputation()
        {
            Play play = _campaign.Copy();
            play.Run("tap Tyrania", "wait 2", "screen", "tap Military", "wait 0.5", "screen", "wait 3", "screen", "tap ConsulButton",
                     "tap Consul/Back/Panel/Yes", "wait 2", "screen", "tap YesButton", "wait 3", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            string factions = Block(play.Out(3), "FractionsPanel");
            foreach (string faction in new[] { "Riches", "Police", "People", "Military", "RightDefenders", "Mafia" })
                Assert.Contains("Reputation  KText", Block(factions, faction));
            Assert.Contains("Header  KText{Text=\"military\"", Block(play.Out(6), "Splash"));

            GameSession before = SavedSession(_campaign.Base.DataDir);
            GameSession after = SavedSession(play.DataDir);
            int military = GameConst.FACTIONS_ORDER[3];
            Question q = DataBase.Instance.Questions.First(x => x.Id == after.RemovedQuestions.Last());
            Assert.Equal(military, q.FactionId);
            Assert.Equal(Question.Types.Audience, q.Type);
            Assert.DoesNotContain(q.Id, before.RemovedQuestions);

            string question = Block(play.Out(8), "Question");
            Assert.Contains("Title  KText{Text=\"Military\"", question);
            Assert.Contains("Cost: " + Help.FormatMoney(q.Positive.Cost), Line(question, "YesButton"));

            string hints = Block(play.Out(12), "YesButton");
            for (int f = 0; f < 6; f++)
                Assert.Equal(q.Positive.Reputation[f] > 0, Block(hints, f.ToString()).Contains("Text=\"+" + q.Positive.Reputation[f] + "\""));

            string report = Block(play.Out(15), "Table");
            Region home0 = before.World.Home, home1 = after.World.Home;
            for (int row = 0; row < 6; row++)
            {
                int f = GameConst.FACTIONS_ORDER[row];
                int change = Math.Max(0, q.Positive.Reputation[f]);
                Assert.Contains("Text=\"" + (change > 0 ? "+" + change : "0") + "\"", Line(Block(report, home1.Factions[f].KeyName), "Changes"));
                Assert.Equal(home0.Factions[f].Reputation + change, home1.Factions[f].Reputation);
            }
            Assert.Equal(q.Positive.Cost, home1.AdditionalOutcome);
            Assert.Equal(GameSession.States.Report, after.State);
            bool star = Block(play.Out(12), "YesButton").Contains("Star  KSprite");
            Assert.NotEqual(star, Block(play.Out(12), "NoButton").Contains("Star  KSprite"));
            Assert.Equal(Counter(play.Out(3), "Coins") + (star ? 1 : 0), Counter(play.Out(15), "Coins"));
        }

        // Job 15: in the audience the four buildings are built for money, the guards bought, the oil derrick upgraded (the
        // missing money comes from the rich uncle once); the region info on the map shows the levels and the guards.
        [Fact]
        public void BuildingsAndGuardsArePaidWithMoney()
        {
            Play play = _campaign.Copy();
            play.Run("tap Tyrania", "wait 2", "screen",
                     "tap Buildings/OilDerrick", "tap \"Oil derrick/Back/Panel/Yes\"", "tap Buildings/Bank", "tap Bank/Back/Panel/Yes",
                     "tap Buildings/Jail", "tap Jail/Back/Panel/Yes", "tap Buildings/AgitpropTower", "tap \"Agitprop tower/Back/Panel/Yes\"",
                     "wait 1", "screen", "tap Security", "tap Guards/Back/Panel/Yes", "wait 1", "screen",
                     "tap Buildings/OilDerrick", "wait 1", "screen", "tap UpgradeForMoney", "wait 1", "screen", "tap Tutorial",
                     "tap \"No money!/Back/Panel/Yes\"", "wait 1", "tap UpgradeForMoney", "wait 2", "screen",
                     "tap OilDerrick/Back/CloseButton", "tap CentralButton", "wait 2", "tap TyraniaPin", "wait 1", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            int money = Counter(play.Out(3), "Money");
            string built = play.Out(13);
            Assert.Equal(money - 4 * 150000, Counter(built, "Money"));
            for (int i = 0; i < 4; i++)
                Assert.Contains("Text=\"1\"", Line(Block(built, "Buildings"), "Level[" + i + "]"));
            Assert.Contains("Security  KSimpleButton", built);

            Assert.Equal(money - 4 * 150000 - 500000, Counter(play.Out(17), "Money"));
            Assert.DoesNotContain("Security  KSimpleButton", play.Out(17));

            int cost = GameConst.UPGRADE_BUILDING_MONEY_COST, stars = GameConst.UPGRADE_BUILDING_STARS_COST, x = GameConst.UPGRADE_MULTIPLIER;
            string level1 = Block(play.Out(20), "OilDerrick  BuildingUpgradeDialog");
            Assert.Contains("Counter  KText{Text=\"" + Help.FormatMoney(cost) + "\"", Block(level1, "UpgradeForMoney"));
            Assert.Contains("Counter  KText{Text=\"" + stars + "\"", Block(level1, "UpgradeForStars"));
            Assert.Contains("No money!  PopupDialog", play.Out(23));
            string level2 = Block(play.Out(29), "OilDerrick  BuildingUpgradeDialog");
            Assert.Contains("Counter  KText{Text=\"" + Help.FormatMoney(cost * x) + "\"", Block(level2, "UpgradeForMoney"));
            Assert.Contains("Counter  KText{Text=\"" + stars * x + "\"", Block(level2, "UpgradeForStars"));
            Assert.Contains("Counter  KText{Text=\"2\"", Block(level2, "Level"));
            Assert.Equal(money - 4 * 150000 - 500000 + 1000000 - cost, Counter(play.Out(29), "Money"));

            string info = Block(play.Out(35), "RegionInfo");
            Assert.Contains("SpriteName=\"Security\"", info);
            string[] levels = { "2", "1", "1", "1" };
            for (int i = 0; i < 4; i++)
                Assert.Contains("Text=\"" + levels[i] + "\"", Line(Block(info, "BuildingsStatus"), "Level[" + i + "]"));
        }

        // Job 17: the brokers board (consul button on the map): a tap on the broker pays the level's income, the upgrade
        // costs 2 000 000 (the rich uncle pays the missing money once) and raises income and capacity; money accrues by the
        // real clock while the game is closed and the board is restored; Collect moves it to the treasury; back: the map.
        [Fact]
        public void BrokersBoardAccruesAndIsCollectedAndUpgraded()
        {
            Play play = _campaign.Copy();
            play.Run("tap ConsulButton", "wait 2", "screen", "tap Tutorial", "tap Art", "wait 2", "screen", "tap UpgradeButton", "wait 1",
                     "screen", "tap UpgradeBrokersBoard/Back/Yes", "wait 1", "tap Tutorial", "tap \"No money!/Back/Panel/Yes\"", "wait 1",
                     "tap UpgradeBrokersBoard/Back/Yes", "wait 1", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);

            string board = Block(play.Out(3), "BrokersBoard");
            Assert.Contains("Level  KText{Text=\"1\"", board);
            Assert.Contains("Income: 25 per second\\nCapacity: 500 000", board);
            int money = Counter(play.Out(3), "Money");
            Assert.Equal(money + 25, Counter(play.Out(7), "Money"));
            Assert.Contains("Counter  KText{Text=\"2 000 000\"", Block(play.Out(10), "UpgradeBrokersBoard"));
            board = Block(play.Out(18), "BrokersBoard");
            Assert.Contains("Level  KText{Text=\"2\"", board);
            Assert.Contains("Income: 35 per second\\nCapacity: 700 000", board);
            Assert.Equal(money + 25 + 1000000 - 2000000, Counter(play.Out(18), "Money"));

            System.Threading.Thread.Sleep(3000);
            play.Run("screen", "tap CollectButton", "wait 2", "screen", "back", "wait 2", "screen");
            Assert.DoesNotContain("[Exception]", play.Log);
            int collected = Counter(play.Out(1), "CollectButton");
            Assert.InRange(collected, 35 * 3, 35 * 60);
            Assert.Equal(Counter(play.Out(1), "Money") + collected, Counter(play.Out(4), "Money"));
            Assert.Equal(0, Counter(play.Out(4), "CollectButton"));
            Assert.Contains("TheMap  WorldMap", play.Out(7));
        }

        // Job 15 (mayor): at turn 4 the war tutorial sends the army into Tarzania (auto battle); the conquered region turns
        // owned with its own pin, its audience offers a mayor for money, and its region info shows the mayor's 10 turns.
        [Fact]
        public void ConqueredRegionHiresAMayor()
        {
            Play play = _campaign.Copy();
            List<string> c = new List<string> { "tap Tyrania", "wait 2", "tap Mafia", "wait 3.5", "tap NoButton", "wait 3", "tap Tutorial",
                "tap Tutorial", "tap CentralButton", "wait 4", "tap Tutorial", "wait 1", "tap Tutorial", "wait 1", "tap Tarzania", "wait 1",
                "tap tarzania/Back/Panel/Yes", "wait 3" };
            c.AddRange(Enumerable.Repeat("tap Tutorial", 5));
            c.AddRange(new[] { "tap Cards/Patrol", "wait 2", "back", "wait 2", "tap Tutorial", "drag Cards/Patrol PlayerHand", "wait 2",
                "tap Factions/1", "wait 2", "tap Tutorial", "drag Cards/Miner PlayerHand", "wait 2", "tap Tutorial", "tap Attack", "wait 2",
                "tap Tutorial", "tap Tutorial", "wait 8", "tap OpenButton", "tap AutoBattleButton", "wait 60", "screen" });
            int reward = c.Count;
            c.AddRange(new[] { "tap RewardDialog/button", "wait 2", "screen" });
            int map = c.Count;
            c.AddRange(new[] { "tap Tarzania", "wait 2", "screen" });
            int audience = c.Count;
            c.AddRange(new[] { "tap Mayor", "wait 1", "tap Mayor/Back/Panel/Yes", "wait 2", "screen" });
            int hired = c.Count;
            c.AddRange(new[] { "tap CentralButton", "wait 2", "tap TarzaniaPin", "wait 1", "screen" });
            play.Run(c.ToArray());
            Assert.DoesNotContain("[Exception]", play.Log);

            Assert.Contains("caption  KText{Text=\"REGION CONQUERED\"", play.Out(reward));
            Assert.Contains("RegionColor1=RGBA(0.000, 0.627, 0.000, 1.000)", Block(play.Out(map), "Tarzania"));
            Assert.Contains("SpriteName=\"PinInfo\"", Block(play.Out(map), "TarzaniaPin"));
            Assert.Contains("Mayor  KSimpleButton", Block(play.Out(audience), "FractionsPanel"));
            Assert.Contains("Leave  KSimpleButton", Block(play.Out(audience), "FractionsPanel"));
            Assert.DoesNotContain("Security  KSimpleButton", play.Out(audience));
            Assert.Equal(Counter(play.Out(audience), "Money") - GameConst.MAYOR_MONEY_COST, Counter(play.Out(hired), "Money"));
            Assert.DoesNotContain("Mayor  KSimpleButton", play.Out(hired));
            string info = Block(play.Out(c.Count), "RegionInfo");
            Assert.Contains("Title  KText{Text=\"Tarzania\"", info);
            Assert.Contains("SpriteName=\"Mayor\"", info);
            Assert.Contains("ConsulCount  KText{Text=\"" + GameConst.MAYOR_LENGTH + "\"", info);
        }

        // A region's look on the map follows its state and events: the strongest pin (alert over war over warning), the
        // icon of its trouble and of a war, the war colour as its second colour; a foreign region has no pin and no icon.
        [Fact]
        public void MapRegionShowsTheStrongestPinAndItsTroubles()
        {
            GameSession.Current = new GameSession();
            Region home = GameSession.Current.World.Home;
            Region foreign = GameSession.Current.World.Regions.First(r => r.State == Region.States.Available);
            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Plague);
            home.AddEvent(RegionEvent.Types.PlotWarning, 0);
            home.AddEvent(RegionEvent.Types.War, 2);
            MapController map = Host.PrefabsC2.BuildMap().GetComponent<MapController>();
            MapRegion view = map.Regions[home.ViewId];
            map.PrepareRegion(view, home);
            map.PrepareRegion(map.Regions[foreign.ViewId], foreign);

            Assert.Equal(MapRegionPins.War, view.PinObject.Pin);
            Assert.Equal(RegionIcons.Epidemic | RegionIcons.War, view.IconsObject.Icons);
            Assert.Equal((Color)new Color32(0, 120, 0, 255), view.RegionView.RegionColor1);
            Assert.Equal((Color)new Color32(181, 0, 33, 255), view.RegionView.RegionColor2);
            Assert.Equal(MapRegionPins.None, map.Regions[foreign.ViewId].PinObject.Pin);
            Assert.Equal(RegionIcons.None, map.Regions[foreign.ViewId].IconsObject.Icons);

            home.AddEvent(RegionEvent.Types.Assassination, 1);
            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Cataclysm);
            map.UpdateGameplayData();
            Assert.Equal(MapRegionPins.Alert, view.PinObject.Pin);
            Assert.Equal(RegionIcons.Disaster | RegionIcons.War, view.IconsObject.Icons);
            UnityEngine.Object.DestroyImmediate(map.gameObject);
            GameSession.Current = null;
        }

        // The audience pool gives each question of a faction once before any repeats; used up, it starts over and only the
        // new pull stays marked as asked; plot questions come from their own pool.
        [Fact]
        public void QuestionsPoolRepeatsNothingUntilUsedUp()
        {
            GameSession.Current = new GameSession();
            foreach (string pool in new[] { "_questions", "_plotQuestions" })
                typeof(QuestionsPool).GetField(pool, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            int faction = GameConst.FACTIONS_ORDER[3];
            int[] all = DataBase.Instance.Questions.Where(q => q.FactionId == faction && q.Type == Question.Types.Audience).Select(q => q.Id).ToArray();
            Assert.True(all.Length >= 2);

            List<int> pulled = new List<int>();
            for (int i = 0; i < all.Length; i++)
                pulled.Add(QuestionsPool.PullNewQuestion(faction).Id);
            Assert.Equal(all.OrderBy(id => id), pulled.OrderBy(id => id));
            Assert.Equal(all.OrderBy(id => id), GameSession.Current.RemovedQuestions.OrderBy(id => id));

            Question again = QuestionsPool.PullNewQuestion(faction);
            Assert.Contains(again.Id, all);
            Assert.Equal(new[] { again.Id }, GameSession.Current.RemovedQuestions.ToArray());

            Question plot = QuestionsPool.PullNewQuestion(faction, Question.Types.Plot);
            Assert.Equal(Question.Types.Plot, plot.Type);
            Assert.Equal(faction, plot.FactionId);
            Assert.Same(plot, QuestionsPool.GetQuestionById(plot.Id));
            GameSession.Current = null;
        }

        // A faction's reputation stays within 0..REPUTATION_MAX_TWICE (10 while at war) and doesn't move while jailed.
        [Fact]
        public void FactionReputationKeepsItsBounds()
        {
            GameSession.Current = new GameSession();
            Faction faction = new Faction(0, "Riches");
            faction.Reputation = -3;
            Assert.Equal(0, faction.Reputation);
            faction.Reputation = 100;
            Assert.Equal(GameConst.REPUTATION_MAX_TWICE, faction.Reputation);
            faction.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.War);
            faction.Reputation = 15;
            Assert.Equal(10, faction.Reputation);
            faction.ActiveTrouble = null;
            faction.SetJailed(GameConst.JAIL_BY);
            Assert.Equal(GameConst.JAILED_REPUTATION, faction.Reputation);
            faction.Reputation = 1;
            Assert.Equal(GameConst.JAILED_REPUTATION, faction.Reputation);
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
            Assert.Equal(GameConst.UPGRADE_BUILDING_MONEY_COST * 4, bank.UpgradeMoneyCost);
            Assert.Equal(GameConst.UPGRADE_BUILDING_STARS_COST * 4, bank.UpgradeStarsCost);
            bank.Level = 12;
            Assert.Equal(Building.MAX_LEVEL, bank.Level);

            Jail jail = region.Jail;
            Assert.False(jail.JailFaction(region.Factions[0]));
            jail.Level = 1;
            Assert.True(jail.JailFaction(region.Factions[0]));
            Assert.False(jail.JailFaction(region.Factions[1]));
            for (int turn = 0; turn < GameConst.JAIL_BY; turn++)
                jail.Update(region);
            Assert.Equal(0, region.Factions[0].Jailed);
            Assert.True(jail.JailFaction(region.Factions[1]));

            jail.Level = 0;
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
            Assert.Equal(last.Income + 3 * 50, next.Income);
            Assert.Equal(last.Capacity + 3 * 200000, next.Capacity);
            Assert.Equal(last.Upgrade + 3 * 5000000, next.Upgrade);
            Assert.Equal(25, BrokersBoard.GetLevel(0).Income);
        }
    }
}
