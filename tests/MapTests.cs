using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alpha;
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
            File.WriteAllText("/tmp/mapfix.out", string.Join("\n> ", Base.Outputs) + "\n-----\n" + Base.Log);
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
            play.Run("screen", "tap Tarzania", "screen", "tap tarzania/Back/CloseButton", "tap TyraniaPin", "wait 1", "screen",
                     "tap RegionInfo/Back/Close", "wait 1", "drag Tyrania OldUnion", "pause", "resume", "tap Tyrania", "wait 2", "screen");

            string map = play.Out(1);
            Assert.Contains(OWNED_HOME, Block(map, "Tyrania"));
            Assert.Contains(AVAILABLE, Block(map, "Tarzania"));
            Assert.Contains(AVAILABLE, Block(map, "Oceania"));
            Assert.Contains(UNAVAILABLE, Block(map, "Saharia"));
            Assert.Contains("Text=\"-100 000\"", Line(Block(map, "Tyrania"), "LastIncome"));
            Assert.Contains("SpriteName=\"PinInfo\"", Block(map, "TyraniaPin"));
            Assert.DoesNotContain("TarzaniaPin", map);

            Assert.Contains("Yes  DialogButton{Text=\"Invade\"", Block(play.Out(3), "tarzania"));
            Assert.Contains("Title  KText{Text=\"Tyrania\"", Block(play.Out(7), "RegionInfo"));
            Assert.Contains("FractionsPanel  AudienceFactions", play.Out(15));
            Assert.DoesNotContain("[Exception]", play.Log);

            GameSession start = SavedSession(_campaign.Base.DataDir);
            GameSession moved = SavedSession(play.DataDir);
            Assert.NotEqual(start.MapPosition, moved.MapPosition);
            Assert.Equal(start.MapScale, moved.MapScale);
        }
        // Job 12: an audience with the Military: splash, a Military question of the data base with its cost, the consul's
        // hints (the gains of each answer) and the star, Yes: the star coin if it was on Yes, the report with the gains, the cost left for the turn's end.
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
                Assert.Equal(q.Positive.Reputation[f] > 0, hints.Contains("Text=\"+" + q.Positive.Reputation[f] + "\"") && Block(hints, f.ToString()) != "");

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
    }
}
