using System;
using System.Linq;
using Alpha;
using Xunit;

namespace Tests
{
    // End turn, turn conditions, missile strike, result screen, tutorials, quests.
    public class TurnTests : IDisposable
    {
        // The session these tests seeded, read or ran in this process is not left to the next test.
        public void Dispose()
        {
            GameSession.Current = null;
        }

        // An audience in Tyrania (the police question, answered No: +50 000 profit), then End turn on the report.
        const string Cycle = "tap Tyrania|wait 3|tap Police|wait 4|tap NoButton|wait 4|tap CentralButton|wait 4";

        // Commands written "a|b|c", one or more groups.
        static string[] Commands(params string[] parts)
        {
            // Joining and then splitting lets Cycle, itself a "|"-separated list, mix with single
            // commands; no command can contain a "|".
            return string.Join("|", parts).Split('|');
        }

        // A saved player past the tutorials with a saved campaign at turn 20 that the given change prepares, resumed at boot.
        static Play SeededCampaign(Action<GameSession> prepare, Action<Player> player = null)
        {
            // prepare runs after Turns is set to 20, so it can still move the turn, as BootOnMap
            // does.
            return Play.Saved(player, s => { s.Turns = 20; prepare(s); });
        }

        // The report's central button ends the turn: income and costs, the turn counter, the saved session, and the
        // outcomes of the turn (a faction over the top starts a war, whose popup shows on the region).
        [Fact]
        public void EndTurnFromTheReportPaysAndCountsTheTurn()
        {
            Play play = SeededCampaign(s =>
            {
                s.World.Home.Factions[0].Reputation = 0;   // the police answer (-1) finds no cross to take
                s.World.Home.Factions[1].Reputation = 20;  // the military rise
            });
            play.Run(Commands(Cycle, "screen", "tap Tyrania", "wait 2", "screen"));
            // Out(n) reads the screen dumped by the nth command, counted from 1, so a command
            // added before a "screen" shifts every number after it.
            string map = play.Out(9);
            Assert.Contains("Turns  TurnsCounter{Text=\"21\"", map);
            // 1 500 000 + 50 000 profit - 100 000 upkeep - 100 000 for the war
            Assert.Contains("Money  Counter{Text=\"1 350 000\"", map);
            Assert.Contains("LastIncome  KText{Text=\"-150 000\"", map);
            Assert.Contains("SpriteName=\"IconWar\"", map);
            Assert.Contains("Military have taken up arms against you!", play.Out(12));
            Assert.DoesNotContain("[Exception]", play.Log);
            GameSession saved = play.SavedSession();
            Assert.Equal(21, saved.Turns);
            Assert.Equal(1350000, saved.Money);
        }

        // The whole world owned shows the domination dialog, then its reward pays 350 stars.
        [Fact]
        public void WorldDominationIsPaid()
        {
            // 50 stars held plus the 350 reward gives the 400 shown below.
            Play play = Play.Saved(p => p.StarCoins = 50, s => { foreach (Region r in s.World.Regions) r.Invade(); });
            play.Run("wait 3", "screen", "tap ShareWorldDomination/Back/CloseButton", "wait 3", "screen", "tap RewardDialog/button",
                "wait 5", "screen");
            Assert.Contains("WORLD DOMINATION", play.Out(2));
            Assert.Contains("WORLD CONQUERED", play.Out(5));
            Assert.Contains("Coins  Counter{Text=\"400\"", play.Out(8));
            Assert.DoesNotContain("RewardDialog", play.Out(8));
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.True(play.SavedSession().WorldInvaded);
        }

        // A missile that reaches its turn snaps the map to its target and opens the forced defence battle; its region
        // becomes a safe zone.
        [Fact]
        public void MissileHitStartsTheDefenceBattle()
        {
            Play play = SeededCampaign(s =>
            {
                // Missiles come from a region still available to conquer.
                Region from = s.World.Regions.First(r => r.State == Region.States.Available);
                from.Missile = new Missile(from.Id, s.World.Home.Id);
                // Turn 21 is the turn Cycle ends on, from the seeded 20, so the missile lands
                // right after the audience.
                from.Missile.HitTurn = 21;
            });
            play.Run(Commands("screen", Cycle, "screen"));
            Assert.Contains("Missile  MapMissile", play.Out(1));
            string after = play.Out(10);
            Assert.Contains("Army  ArmyHall", after);
            Assert.DoesNotContain("TheMap", after);
            Assert.DoesNotContain("[Exception]", play.Log);
            GameSession saved = play.SavedSession();
            Assert.Equal(GameSession.States.Army, saved.State);
            // After the strike no missile is pending or left on the map.
            Assert.Empty(saved.HitMissiles);
            Assert.True(saved.World.Regions.All(r => r.Missile == null));
            Assert.Contains(saved.World.Regions, r => r.WarSafeZone > 0);
        }

        // A saved scenario one turn before its end, resumed at boot.
        static Play SeededScenario(int id)
        {
            // One turn before the end, a single audience cycle reaches the scenario's trigger.
            return Play.Saved(null, s => s.Turns = s.Scenario.Turns - 1, Scenarios.FindScenario(id));
        }

        // A scenario ends on its own triggers: Siberia's 21 turns held win it (the reward card pack opens, then the
        // result); Amerigo's 25 turns without Great Asia lose it.
        [Fact]
        public void ScenariosEndOnTheirTriggers()
        {
            Play win = SeededScenario(0);
            win.Run("tap Siberia", "wait 3", "tap Police", "wait 4", "tap YesButton", "wait 4", "tap CentralButton", "wait 4", "screen",
                "tap RewardDialog/button", "wait 4", "screen", "tap Background/Button", "wait 6", "tap Background/Button", "wait 5", "screen");
            Assert.Contains("You have fulfilled the scenario task.", win.Out(9));
            Assert.Contains("CardsSplashController", win.Out(12));
            Assert.Contains("Result  ResultControl", win.Out(17));
            Assert.DoesNotContain("CardsSplashController", win.Out(17));
            Assert.DoesNotContain("[Exception]", win.Log);
            Assert.True(win.SavedPlayer().IsScenarioCompleted(Scenarios.FindScenario(0)));

            Play lose = SeededScenario(1);
            lose.Run("tap Amerigo", "wait 3", "tap Police", "wait 4", "tap YesButton", "wait 4", "tap CentralButton", "wait 4", "screen",
                "tap RewardDialog/button", "wait 4", "screen");
            Assert.Contains("You have failed the scenario task.", lose.Out(9));
            Assert.Contains("Result  ResultControl", lose.Out(12));
            Assert.DoesNotContain("[Exception]", lose.Log);
        }

        // A fatal assassination ends the game on the result screen (statistics, share); the saved result
        // comes back at the next start and "Play again" opens a new campaign.
        [Fact]
        public void GameOverShowsTheResultScreen()
        {
            Play play = SeededCampaign(s =>
            {
                s.World.Home.Factions[3].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
                s.World.Home.Factions[3].Reputation = 0;   // +2 from the answer: still 3 or less
            });
            play.Run(Commands(Cycle, "screen", "tap Panel/No", "wait 2", "screen", "tap Panel/Yes", "wait 4", "screen",
                "tap Share", "wait 2"));
            Assert.Contains("The oligarchs are planning to kill you!", play.Out(9));
            Assert.Contains("The assassins have succeeded. Your reign is over!", play.Out(12));
            string result = play.Out(15);
            Assert.Contains("Result  ResultControl", result);
            Assert.Contains("Text=\"Game over\"", result);
            Assert.Contains("Label  KText{Text=\"21\"", result);
            Assert.Contains("Label  KText{Text=\"1 / 13\"", result);
            Assert.Contains("Share asked: I ruled Tyrania for 21 turns", play.Log);
            Assert.Equal(GameSession.States.Result, play.SavedSession().State);

            // A second Run starts again from the saved files, so the saved result shows at boot.
            play.Run("wait 1", "screen", "tap AgainButton", "wait 2", "tap RemoveAdsDialog/CloseButton", "wait 5", "screen");
            Assert.Contains("Result  ResultControl", play.Out(2));
            Assert.Contains("TheMap  WorldMap", play.Out(7));
            Assert.Contains("Turns  TurnsCounter{Text=\"1\"", play.Out(7));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // A bankrupt dictator who refuses the offer loses the game: the result screen with the turns ruled.
        [Fact]
        public void BankruptcyRefusedEndsTheGame()
        {
            // Turns 9 is the count the result screen shows.
            Play play = Play.Saved(null, s => { s.Money = 0; s.Turns = 9; });
            play.Run("wait 2", "screen", "back", "wait 2", "tap Yes", "wait 4", "screen");
            Assert.Contains("No money!  PopupDialog", play.Out(2));
            Assert.Contains("Result  ResultControl", play.Out(7));
            Assert.Contains("Label  KText{Text=\"9\"", play.Out(7));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // A new campaign runs the home-invasion battle, the map tour and the audience tutorial's two audiences (the
        // second with the consul) once; the player file keeps them done and the scenarios, locked till then, open.
        [Fact]
        public void TutorialsRunOnceFromANewCampaign()
        {
            Play play = new Play();
            // Scenarios are tapped before the tutorial to get the locked message at Out(3).
            play.Run(Commands("tap Scenarios|wait 1|screen|tap Yes|wait 1|tap Campaign|wait 2|tap Tutorial|tap Tutorial|tap Tutorial",
                "tap Tutorial|drag PlayerHand/Dog PlayerParty/Slot1|wait 1|tap TurnButton|wait 5|tap Tutorial",
                "drag PlayerParty/Dog EnemyParty/Fox|wait 2|tap TurnButton|wait 6|drag PlayerHand/Airplane PlayerParty/Slot0|wait 2",
                "tap Tutorial|drag PlayerParty/Dog EnemyParty/Nurse|wait 3|drag PlayerHand/Machinegunman PlayerParty/Slot2|wait 2",
                "drag PlayerParty/Airplane EnemyParty/Fox|wait 10|screen|tap Tutorial|tap YesButton|wait 4|tap Tutorial|wait 3|screen",
                "tap Tutorial|tap Tutorial|tap Tutorial|tap Tutorial|tap Tutorial|wait 1|tap Tyrania|wait 3|tap People|wait 4",
                "tap Tutorial|tap Tutorial|tap YesButton|wait 4|tap Tutorial|wait 1|tap CentralButton|wait 5|tap Tyrania|wait 3",
                "tap People|wait 4|tap Tutorial|tap ConsulButton|wait 2|tap Consul/Back/Panel/Yes|wait 2|screen|tap Tutorial",
                "tap YesButton|wait 4|tap Tutorial|tap MenuButton|wait 1|tap Yes|wait 2|tap Scenarios|wait 1|screen"));
            Assert.Contains("Finish the audience tutorial of the campaign to unlock scenarios.", play.Out(3));
            string all = string.Join("\n", play.Outputs);
            Assert.Contains("Your first audience. The people are waiting for your word.", all);
            Assert.Contains("This is the world map. Tyrania, in the middle, is your country.", all);
            Assert.Contains("The consul shows who will like you more after each answer.", all);
            Assert.Contains("MMScenariosPage", play.Outputs.Last());
            Assert.DoesNotContain("[Exception]", play.Log);
            Player player = play.SavedPlayer();
            Assert.False(player.HomeInvasionTutorialEnabled);
            Assert.False(player.MapTutorialEnabled);
            // Step 2 means both audiences of the tutorial were played.
            Assert.Equal(2, player.AudienceTutorialStep);
        }

        // The later tutorials (a region warning, an epidemic, the quests, the buildings, the guards, an attempt) each
        // show once and the player file keeps them done.
        [Fact]
        public void LaterTutorialsShowOnce()
        {
            Play play = SeededCampaign(s =>
            {
                Region home = s.World.Home;
                home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Plague);
                home.Factions[3].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
                home.AddEvent(RegionEvent.Types.AssassinationWarning, 3);
            }, p =>
            {
                p.RegionWarningTutorialEnabled = true;
                p.EpidemicTutorialEnabled = true;
                p.QuestsTutorialEnabled = true;
                p.ConstructionTutorialEnabled = true;
                p.SecurityTutorialEnabled = true;
                p.AttemptTutorialEnabled = true;
            });
            string[] commands = Commands("wait 2|screen|tap Tutorial|wait 1|screen|tap Tutorial|wait 1",
                "tap QuestControlButton|wait 1|screen|tap Tutorial|wait 1|tap Panel/Yes|wait 1",
                "tap Tyrania|wait 3|screen|tap Tutorial|wait 1|screen|tap Tutorial|wait 1|screen|tap Tutorial|wait 1|screen");
            play.Run(commands);
            Assert.Contains("A region is in trouble! Watch its warning icons.", play.Out(2));
            Assert.Contains("An epidemic in the region!", play.Out(5));
            Assert.Contains("Every day brings a new quest.", play.Out(10));
            Assert.Contains("Build here: oil derricks bring money", play.Out(17));
            Assert.Contains("Hire guards: they stop the next attempt on your life.", play.Out(20));
            Assert.Contains("A faction plans to kill!", play.Out(23));
            Assert.DoesNotContain("Tutorial  KGUI", play.Out(26));
            Assert.DoesNotContain("[Exception]", play.Log);
            Player player = play.SavedPlayer();
            Assert.False(player.RegionWarningTutorialEnabled || player.EpidemicTutorialEnabled || player.QuestsTutorialEnabled
                || player.ConstructionTutorialEnabled || player.SecurityTutorialEnabled || player.AttemptTutorialEnabled);
        }

        // The quest button shows today's quest and its progress; the last turn it needs pays the stars, and the
        // progress is kept in the player file.
        [Fact]
        public void DailyQuestProgressesAndPays()
        {
            Play play = SeededCampaign(s => { }, p =>
            {
                // The quest is dated today, so it is not replaced at boot.
                p.DataRoot.SetInt64("Quests.Day", DateTime.UtcNow.Date.Ticks, true);
                p.DataRoot.SetInt32("Quests.Kind", 1, true);
                // Started four turns back, the quest shows 4 / 5, and one more turn completes it.
                p.DataRoot.SetInt32("Quests.Start", p.TotalTurns - 4, true);
                p.DataRoot.SetBoolean("Quests.Done", false, true);
            });
            play.Run(Commands("tap QuestControlButton", "wait 1", "screen", "tap Panel/Yes", "wait 1", Cycle, "screen",
                "tap QuestControlButton", "wait 1", "screen"));
            // The dumped text keeps the newline as a literal backslash and n.
            Assert.Contains("Rule for 5 turns.\\n4 / 5", play.Out(3));
            Assert.Contains("Coins  Counter{Text=\"55\"", play.Out(14));
            Assert.Contains("Done! The stars are yours.", play.Out(17));
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.True(play.SavedPlayer().DataRoot.GetBoolean("Quests.Done", false));
        }

        // ---------------------------------------------------------------- rules (the game booted in this process)

        // Boots the game here on a seeded campaign at turn 5 (no trouble nor missile starts before turn 15), on the map.
        static Host.GameHost BootOnMap(Action<GameSession> prepare, Action<Player> player = null)
        {
            // Turns is set to 5 before prepare, so a test can move it again; the chance test sets
            // 15.
            Play play = SeededCampaign(s => { s.Turns = 5; prepare(s); }, player);
            Host.GameHost host = Host.GameHost.Boot(play.DataDir, 1, 640, 1136);
            // Two seconds bring up Gameplay.Instance, which the rules tests call directly.
            host.RunSeconds(2f);
            Assert.NotNull(Gameplay.Instance);
            return host;
        }

        static bool HasEvent(Region region, RegionEvent.Types type, int faction)
        {
            return region.Events.Any(e => e.Type == type && e.Faction == faction);
        }

        // Income of the owned regions: gold crosses, oil, the answer's profit, raised by the bank; costs: upkeep, wars, jails.
        [Fact]
        public void EndTurnIncomeAndCosts()
        {
            BootOnMap(s =>
            {
                Region home = s.World.Home;
                // Reputations 12 and 11 are the three gold crosses counted in the income below.
                home.Factions[0].Reputation = 12;
                home.Factions[1].Reputation = 11;
                home.Factions[2].StartWar();
                home.Factions[3].SetJailed(GameConst.JAIL_BY);
                home.OilDerrick.Level = 1;
                home.Bank.Level = 2;
                // A negative outcome adds to the turn's income; it is the answer's 50 000 profit.
                home.AdditionalOutcome = -50000;
            });
            GameSession session = GameSession.Current;
            int money = session.Money, spent = session.MoneySpend, oil = Player.RealPlayer.MoneyFromOil;
            Gameplay.Instance.EndTurn(session.World.Home.Id);
            // (3 gold crosses * 20 000 + 50 000 oil + 50 000 profit) * 110% - (100 000 + 100 000 war + 20 000 jail)
            Assert.Equal(-44000, session.World.Home.LastIncome);
            Assert.Equal(money - 44000, session.Money);
            // MoneySpend grows by the costs only: 100 000 + 100 000 + 20 000 = 220 000.
            Assert.Equal(spent + 220000, session.MoneySpend);
            Assert.Equal(oil + 50000, Player.RealPlayer.MoneyFromOil);
            // The outcome is consumed by the turn and does not repeat.
            Assert.Equal(0, session.World.Home.AdditionalOutcome);
            Assert.Equal(6, session.Turns);
        }

        // Each turn a region without a mayor loses one cross of a faction; a mayor spends a turn instead; the region of the
        // last audience is spared.
        [Fact]
        public void ReputationDecaysUnlessAMayorOrTheAudienceKeepsIt()
        {
            BootOnMap(s =>
            {
                foreach (Faction f in s.World.Home.Factions) f.Reputation = 0;
                s.World.Home.Factions[0].Reputation = 8;
            });
            Region home = GameSession.Current.World.Home;
            // -1 names no audience region, so every region decays.
            Gameplay.Instance.EndTurn(-1);
            Assert.Equal(7, home.Factions[0].Reputation);
            // With a mayor the turn costs one mayor turn, 2 to 1, instead of a cross.
            home.MayorLeft = 2;
            Gameplay.Instance.EndTurn(-1);
            Assert.Equal(7, home.Factions[0].Reputation);
            Assert.Equal(1, home.MayorLeft);
            home.MayorLeft = 0;
            Gameplay.Instance.EndTurn(home.Id);
            Assert.Equal(7, home.Factions[0].Reputation);
        }

        // Plots start at 3 crosses, end above them or turn into a war after 3 turns; 20 crosses start a war too; a war ends
        // in victory at 10 crosses (everyone +1) or, at 0, loses an owned region or, at home, the game.
        [Fact]
        public void PlotsAndWarsFollowTheReputation()
        {
            Host.GameHost host = BootOnMap(s => { });
            GameSession session = GameSession.Current;
            Region home = session.World.Home;
            Faction police = home.Factions[0], army = home.Factions[1], people = home.Factions[2];

            police.Reputation = 3;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Equal(FactionTrouble.Types.Plot, police.ActiveTrouble.Type);
            Assert.True(HasEvent(home, RegionEvent.Types.PlotWarning, 0));
            police.Reputation = 4;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Null(police.ActiveTrouble);
            Assert.False(HasEvent(home, RegionEvent.Types.PlotWarning, 0));
            // Back under the threshold, a new plot starts for this turn.
            police.Reputation = 2;
            Gameplay.Instance.UpdateFactionsEvents(home);
            // Three turns later the plot turns into a war, and the reputation is set to the war
            // value.
            session.Turns += 3;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Equal(FactionTrouble.Types.War, police.ActiveTrouble.Type);
            Assert.True(HasEvent(home, RegionEvent.Types.War, 0));
            Assert.Equal(GameConst.WAR_REPUTATION, police.Reputation);

            // The top reputation starts a war as well.
            army.Reputation = GameConst.REPUTATION_MAX_TWICE;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Equal(FactionTrouble.Types.War, army.ActiveTrouble.Type);
            army.Reputation = 10;
            int peopleBefore = people.Reputation;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Null(army.ActiveTrouble);
            Assert.True(HasEvent(home, RegionEvent.Types.WarVictory, 1));
            // A victory gives the other factions one cross each.
            Assert.Equal(peopleBefore + 1, people.Reputation);

            Region conquered = session.World.Regions[1];
            conquered.State = Region.States.Owned;
            conquered.Factions[2].StartWar();
            conquered.Factions[2].Reputation = 0;
            Gameplay.Instance.UpdateFactionsEvents(conquered);
            // A war lost at 0 in an owned region takes the region.
            Assert.NotEqual(Region.States.Owned, conquered.State);
            // The popup only shows after the host has run.
            host.RunSeconds(1f);
            Assert.Contains("have won the war", host.ScreenText());

            police.Reputation = 0;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.True(HasEvent(home, RegionEvent.Types.WarDefeat, 0));
        }

        // A faction jailed twice plots an assassination: at home the guards stop it or it succeeds; elsewhere it kills the
        // mayor or wrecks a building; after 5 turns it is over. Popular passion at 20 asks for a feast, at 21 costs a cross.
        [Fact]
        public void AttemptsAndPopularPassion()
        {
            BootOnMap(s => { });
            GameSession session = GameSession.Current;
            Region home = session.World.Home, other = session.World.Regions[1];
            other.State = Region.States.Owned;
            Faction riches = home.Factions[3];

            // Jailed twice, the faction starts an attempt.
            riches.JailedCounter = 2;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Equal(FactionTrouble.Types.Attempt, riches.ActiveTrouble.Type);
            Assert.True(HasEvent(home, RegionEvent.Types.AssassinationWarning, 3));
            riches.Reputation = 2;
            // Guards stop the attempt and are used up by it.
            session.SecurityBought = true;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.False(session.SecurityBought);
            Assert.Null(riches.ActiveTrouble);
            Assert.False(HasEvent(home, RegionEvent.Types.AssassinationWarning, 3));
            // Without guards the attempt at home succeeds.
            riches.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.True(HasEvent(home, RegionEvent.Types.Assassination, 3));

            other.MayorLeft = 3;
            other.Factions[0].Reputation = 1;
            other.Factions[0].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
            Gameplay.Instance.UpdateFactionsEvents(other);
            Assert.Equal(0, other.MayorLeft);
            Assert.True(HasEvent(other, RegionEvent.Types.Assassination, 0));
            // With no mayor left the next attempt wrecks a building: the derrick goes from 2 to 0.
            other.OilDerrick.Level = 2;
            other.Factions[0].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
            Gameplay.Instance.UpdateFactionsEvents(other);
            Assert.Equal(0, other.OilDerrick.Level);
            Assert.True(HasEvent(other, RegionEvent.Types.Sabotage, 0));
            other.Factions[5].ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
            // Five turns on, the attempt is over with nothing done.
            session.Turns += 5;
            Gameplay.Instance.UpdateFactionsEvents(other);
            Assert.Null(other.Factions[5].ActiveTrouble);

            Faction people = home.Factions[2];
            people.PopularPassion = 20;
            int policePassion = home.Factions[0].PopularPassion, policeRep = home.Factions[0].Reputation;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.True(HasEvent(home, RegionEvent.Types.PopularPassion, 2));
            // Passion at 20 asks for a feast and lowers the police's passion by 5.
            Assert.Equal(policePassion - 5, home.Factions[0].PopularPassion);
            people.PopularPassion = 21;
            Gameplay.Instance.UpdateFactionsEvents(home);
            Assert.Equal(0, people.PopularPassion);
            Assert.False(HasEvent(home, RegionEvent.Types.PopularPassion, 2));
            // Passion at 21 resets to 0 and costs the police a cross.
            Assert.Equal(policeRep - 1, home.Factions[0].Reputation);
        }

        // A plague takes a cross from three different factions each turn for 5 turns; a cataclysm ends after 5 turns.
        [Fact]
        public void PlagueAndCataclysmRunTheirCourse()
        {
            BootOnMap(s => s.World.Home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Plague));
            GameSession session = GameSession.Current;
            Region home = session.World.Home;
            for (int turn = 1; turn <= 4; turn++)
            {
                int[] before = home.Factions.Select(f => f.Reputation).ToArray();
                // Passing home.Id spares home the turn's decay, so only the plague changes the
                // reputations.
                Gameplay.Instance.EndTurn(home.Id);
                // before[f.Id] relies on each faction's Id being its index in Factions; with six
                // factions, three lose one cross and three keep theirs.
                Assert.Equal(3, home.Factions.Count(f => f.Reputation == before[f.Id] - 1));
                Assert.Equal(3, home.Factions.Count(f => f.Reputation == before[f.Id]));
            }
            Gameplay.Instance.EndTurn(home.Id);
            Assert.Null(home.ActiveTrouble);

            home.ActiveTrouble = new RegionTrouble(RegionTrouble.Types.Cataclysm);
            // Started four turns back, the cataclysm reaches its fifth turn at this EndTurn.
            home.ActiveTrouble.StartedTurn = session.Turns - 4;
            Gameplay.Instance.EndTurn(home.Id);
            Assert.Null(home.ActiveTrouble);
        }

        // The luckiest dice: every chance happens, every pick is the first.
        class FirstPick : System.Random
        {
            /// <summary>
            /// Returning the lowest value passes every chance and makes every pick the first.
            /// </summary>
            public override int Next(int maxValue) { return 0; }
            public override int Next(int minValue, int maxValue) { return minValue; }
            public override double NextDouble() { return 0.0; }
        }

        // From turn 15 chance starts troubles and missiles: a cataclysm caps the reputations at 10 and damages the
        // buildings; the neighbours out of their safe zone launch missiles at the owned regions.
        [Fact]
        public void ChanceStartsCataclysmsAndMissilesFromTurn15()
        {
            BootOnMap(s =>
            {
                s.Turns = 15;
                s.World.Home.Factions[0].Reputation = 15;
                s.World.Home.OilDerrick.Level = 2;
                s.World.Home.Bank.Level = 1;
            });
            GameSession session = GameSession.Current;
            Region home = session.World.Home;
            Region[] neighbours = session.World.Regions.Where(r => r.State == Region.States.Available).ToArray();
            // A neighbour in its safe zone launches nothing this turn, and its zone drops from 2
            // to 1.
            neighbours[0].WarSafeZone = 2;
            Help.Random = new FirstPick();
            try
            {
                Gameplay.Instance.EndTurn(home.Id);
            }
            finally
            {
                // Reset even when EndTurn throws, so the fixed dice do not reach other tests in
                // this process.
                Help.Random = null;
            }
            Assert.Equal(RegionTrouble.Types.Cataclysm, home.ActiveTrouble.Type);
            Assert.True(HasEvent(home, RegionEvent.Types.Cataclysm, -1));
            // 15 crosses are capped at 10.
            Assert.Equal(10, home.Factions[0].Reputation);
            // Each building loses one level: the derrick 2 to 1, the bank 1 to 0.
            Assert.Equal(1, home.OilDerrick.Level);
            Assert.Equal(0, home.Bank.Level);
            Assert.Null(neighbours[0].Missile);
            Assert.Equal(1, neighbours[0].WarSafeZone);
            foreach (Region r in neighbours.Skip(1))
            {
                Assert.Equal(home.Id, r.Missile.Target);
                // The strike lands three turns per step of distance after turn 16; a neighbour 2
                // steps away hits on turn 22.
                Assert.Equal(16 + session.World.GetDistanceBetween(r.Id, home.Id) * 3, r.Missile.HitTurn);
            }
        }

        // Bankrupt after a turn: the no-money popup asks a million (and 100 stars) per started million of debt; paying the
        // stars brings the money and the game goes on.
        [Fact]
        public void BankruptcyAsksForAMillionPerMillionOfDebt()
        {
            Host.GameHost host = BootOnMap(s =>
            {
                s.Money = 100000;
                // 100 000 held minus the 1 200 000 outcome and the upkeep leaves -1 200 000.
                s.World.Home.AdditionalOutcome = 1200000;
            }, p => p.StarCoins = 500);
            Gameplay.Instance.EndTurn(GameSession.Current.World.Home.Id);
            host.RunSeconds(1f);
            Assert.Equal(-1200000, GameSession.Current.Money);
            string screen = host.ScreenText();
            // 1 200 000 of debt starts two millions: +2 000 000 for 200 stars.
            Assert.Contains("+2 000 000", screen);
            Assert.Contains("Counter  KText{Text=\"200\"", screen);
            host.Execute("tap Panel/Yes");
            host.RunSeconds(1f);
            // -1 200 000 + 2 000 000 = 800 000, and 500 - 200 = 300 stars.
            Assert.Equal(800000, GameSession.Current.Money);
            Assert.Equal(300, Player.RealPlayer.StarCoins);
            Assert.DoesNotContain("No money!", host.ScreenText());
        }
    }
}
