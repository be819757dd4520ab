using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alpha;
using Xunit;
using static Tests.Play;

namespace Tests
{
    // Army hall, invasion, card battle, battle end, card packs.
    public class BattleTests
    {
        // A saved player past the tutorials with 1000 star coins and a new campaign on the map of turn 1.
        static Play Seeded(Action<Player> player = null, Action<GameSession> session = null)
        {
            // The coins are set before the caller's action runs, so a test can still override
            // them.
            return Play.Saved(p => { p.StarCoins = 1000; if (player != null) player(p); }, s => { if (session != null) session(s); });
        }

        // The player file and the campaign the host left in the play's folder.
        static GameSession SavedSession(Play play)
        {
            // Loaded first because callers check Player.RealPlayer after this, as well as the
            // session.
            play.SavedPlayer();
            return play.SavedSession();
        }

        static string HeroHP(string screen, string hero)
        {
            // Gives an empty string when the hero's block has no HP text, because a failed group's
            // Value is empty.
            return Regex.Match(Block(screen, hero), "HP  KText\\{Text=\"(-?\\d+)\"").Groups[1].Value;
        }

        static CardData Library(Card.Type type)
        {
            // Indexes by the enum's number, so the library array must keep Card.Type order.
            return CardsLibrary.Cards[(int)type];
        }

        // The army hall from the map; a card unlocked for stars joins the collection, a card upgraded for
        // stars gains a level, an upgrade for money the treasury can't pay opens the no-money popup.
        [Fact]
        public void ArmyHallUnlocksAndUpgradesCards()
        {
            Play play = Seeded();
            // Played twice: before the unlock, and again after the dialog closes, ahead of tapping
            // Judge.
            string[] scroll = { "drag Cards Cards/Dog", "wait 1", "drag Cards Cards/Patrol", "wait 1" };
            List<string> c = new List<string> { "wait 3", "tap CentralButton", "wait 3", "screen" };
            c.AddRange(scroll);
            c.AddRange(new[] { "drag Cards Cards/Armoured", "wait 1", "tap Cards/BuyCard", "wait 2", "screen", "tap UnlockForStars", "wait 4",
                "screen", "tap Judge/Back/CloseButton", "wait 3" });
            c.AddRange(scroll);
            c.AddRange(new[] { "screen", "tap Cards/Judge", "wait 2", "tap UpgradeForStars", "wait 4", "screen", "tap UpgradeForMoney",
                "wait 2", "screen", "pause" });
            play.Run(c.ToArray());
            // One entry per "screen" command, in order: the hall, the unlock dialog, after the
            // unlock, the list again, after the star upgrade, the money popup.
            List<string> s = play.Screens();
            Assert.Contains("Rest  ArmyRest", s[0]);
            Assert.Contains("Dog  CardView", Block(s[0], "Cards"));
            Assert.Contains("UnlockForStars  DialogButton{Text=\"Unlock\"", Modal(s[1]));
            Assert.Contains("Judge  UnitUpgradeDialog", Modal(s[2]));
            Assert.Contains("New card!", Modal(s[2]));
            // 1000 seeded stars minus 100 for the unlock.
            Assert.Contains("Coins  Counter{Text=\"900\"", s[2]);
            Assert.Contains("Judge  CardView", Block(s[3], "Cards"));
            Assert.DoesNotContain("CardsSplashController", s[3]);
            string upgraded = Modal(s[4]);
            // Another 100 for the upgrade: 1000 - 100 - 100 = 800.
            Assert.Contains("Coins  Counter{Text=\"800\"", s[4]);
            Assert.Contains("Counter  KText{Text=\"200\"", upgraded);
            Assert.Contains("Text  KText{Text=\"4\"", Block(upgraded, "HP"));
            Assert.Contains("Rank  KSprite{SpriteName=\"BigLevel2\"", upgraded);
            Assert.Contains("No money!", Modal(s[5]));
            Assert.DoesNotContain("[Exception]", play.Log);
            play.SavedPlayer();
            Assert.Equal(800, Player.RealPlayer.StarCoins);
            Assert.Equal(2, Library(Card.Type.Judge).Level);
            Assert.Equal(1, Library(Card.Type.Dog).Level);
        }

        // Invade a neighbour: the dialog shows its power; a card dragged from the picker into the hand
        // spends its faction's reputation (one it can't pay stays out), auto-build spends the rest; Attack opens the
        // battle (heroes with the home reputation and the region's power); an auto battle won with strong cards
        // invades the region: reward dialog, +300,000 money, the turn ended, the army resting.
        [Fact]
        public void InvasionWonWithAutoBattleConquersTheRegion()
        {
            Play play = Seeded(p =>
            {
                foreach (CardData card in CardsLibrary.Cards.Where(d => !d.Locked))
                {
                    CardData data = card;
                    data.Level = 5;
                }
            });
            // The long wait lets the auto battle run to its end before the reward screen.
            play.Run("wait 3", "tap Content/Tarzania", "wait 2", "screen", "tap tarzania/Back/Panel/Yes", "wait 4", "screen",
                "drag Cards/Dog PlayerHand", "wait 2", "screen", "drag Cards/Armoured PlayerHand", "wait 2", "drag Cards/Patrol PlayerHand",
                "wait 2", "screen", "tap AutoBuild", "wait 5", "screen", "tap Attack", "wait 8", "screen",
                "tap OpenButton", "wait 1", "tap AutoBattleButton", "wait 60", "screen", "tap RewardDialog/button", "wait 2", "screen", "pause");
            List<string> s = play.Screens();
            Assert.Contains("Send your army to conquer this country?", Modal(s[0]));
            Assert.Equal("40", HeroHP(Modal(s[0]), "Rival"));
            Assert.Contains("Attack  KSpriteButton{State=Disabled", s[1]);
            // One X per reputation point: 7 at the start, Dog spends 2 and leaves 5, Armoured
            // leaves 1, too few for Patrol.
            Assert.Contains("RepLeft  KText{Text=\"XXXXXXX\"", s[1]);
            Assert.Contains("Dog  CardView", Block(s[2], "PlayerHand"));
            Assert.Contains("RepLeft  KText{Text=\"XXXXX\"", s[2]);
            Assert.Contains("RepSpent  KText{Text=\"XX\"", s[2]);
            Assert.Contains("Armoured  CardView", Block(s[3], "PlayerHand"));
            Assert.DoesNotContain("Patrol", Block(s[3], "PlayerHand"));
            Assert.Contains("RepLeft  KText{Text=\"X\"", s[3]);
            Assert.Contains("Attack  KSpriteButton{State=Normal", s[4]);
            Assert.True(Regex.Matches(Block(s[4], "PlayerHand"), "  CardView").Count > 2);
            Assert.Equal("42", HeroHP(s[5], "PlayerHero"));
            Assert.Equal("40", HeroHP(s[5], "EnemyHero"));
            Assert.Contains("CardView", Block(s[5], "EnemyHand"));
            Assert.Contains("Text  KText{Text=\"Surrender and lose the battle?\"", s[5]);
            Assert.Contains("REGION CONQUERED", Modal(s[6]));
            Assert.Contains("Turns  TurnsCounter{Text=\"2\"", s[6]);
            // Includes the 300,000 invasion reward.
            Assert.Contains("Money  Counter{Text=\"1 600 000\"", s[7]);
            Assert.DoesNotContain("[Exception]", play.Log);
            GameSession session = SavedSession(play);
            Assert.Equal(Region.States.Owned, session.World.Regions[1].State);
            Assert.Equal(5, session.ArmyRest);
            Assert.Equal(1, Player.RealPlayer.CardBattlesWon);
        }

        // An army that fought lately rests: the hall shows the turns left; paying stars readies it for the
        // hand building.
        [Fact]
        public void TiredArmyRestsOrIsReadiedForStars()
        {
            Play play = Seeded(null, s => s.ArmyRest = 3);
            play.Run("wait 3", "tap Content/Tarzania", "wait 2", "tap tarzania/Back/Panel/Yes", "wait 4", "screen", "tap Restore",
                "wait 3", "screen", "pause");
            List<string> s = play.Screens();
            Assert.Contains("Turns  KText{Text=\"3\"", Block(s[0], "Rest"));
            Assert.Contains("Restore  DialogButton", s[0]);
            // Restore costs 3 stars here, so 1000 - 3 = 997 afterwards.
            Assert.Contains("Counter  KText{Text=\"3\"", Block(s[0], "Restore"));
            Assert.DoesNotContain("AutoBuild", s[0]);
            Assert.DoesNotContain("Rest  ArmyRest", s[1]);
            Assert.Contains("AutoBuild  KSpriteButton", s[1]);
            Assert.Contains("Coins  Counter{Text=\"997\"", s[1]);
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.Equal(0, SavedSession(play).ArmyRest);
        }

        // From a saved battle (player's turn): a hidden unit can't be attacked, nor the hero past a taunter
        // (hints); a Shot unit hitting the taunter breaks its shield and takes no strike back; the turn button hands
        // the turn to the enemy, which answers.
        [Fact]
        public void SavedBattleAttacksRespectStealthAndTaunt()
        {
            Play play = Seeded(null, s =>
            {
                // Dog (stealth) at slot 0 and Rapper (taunt) at slot 2 set up the two refused
                // attacks. The Fox in the foe's hand is what the enemy plays on its turn.
                Army me = NewArmy(true, 3), foe = NewArmy(false, 3);
                me.Hero.HP = 20;
                foe.Hero.HP = 25;
                Card airplane = Enter(me, foe, Card.Type.Airplane, 1);
                // Lets the Airplane, entered this turn, attack at once, so the drags are refused
                // only for stealth and taunt.
                me.Party.Untap();
                me.Hand.Add(new Card(Library(Card.Type.Dog)));
                Enter(foe, me, Card.Type.Dog, 0);
                Enter(foe, me, Card.Type.Rapper, 2);
                foe.Hand.Add(new Card(Library(Card.Type.Fox)));
                s.State = GameSession.States.Army;
                s.AddValue("BattleEnded", false);
                s.AddValue("IsManage", false);
                s.AddValue("Region", 1);
                s.AddValue("EnemyRegion", 1);
                s.AddValue("IsBattle", true);
                s.AddValue("ForcedInvasion", false);
                me.SaveState(s);
                foe.SaveState(s);
                s.AddValue("BattleState", 0);
                s.AddValue("IsRaining", false);
            });
            play.Run("wait 3", "screen", "drag PlayerParty/Airplane EnemyParty/Dog", "wait 1", "screen", "drag PlayerParty/Airplane EnemyHero",
                "wait 1", "screen", "drag PlayerParty/Airplane EnemyParty/Rapper", "wait 2", "screen", "tap TurnButton", "wait 8", "screen");
            List<string> s = play.Screens();
            Assert.Equal("20", HeroHP(s[0], "PlayerHero"));
            Assert.Equal("25", HeroHP(s[0], "EnemyHero"));
            Assert.Contains("Counter  KText{Text=\"3 / 9\"", s[0]);
            Assert.Contains("This unit is hidden and cannot be attacked.", s[1]);
            Assert.Contains("Attack the units with taunt first.", s[2]);
            Assert.Equal("25", HeroHP(s[2], "EnemyHero"));
            // The Shot Airplane's blow took Rapper's shield, and no strike back came, so the
            // Airplane keeps 3 HP.
            string rapper = Block(Block(s[3], "EnemyParty"), "Rapper");
            Assert.Contains("HP  KText{Text=\"2\"", rapper);
            Assert.DoesNotContain("Shield", rapper);
            Assert.Contains("HP  KText{Text=\"3\"", Block(Block(s[3], "PlayerParty"), "Airplane"));
            Assert.Contains("Fox  CardView", Block(s[4], "EnemyParty"));
            Assert.DoesNotContain("CardView", Block(s[4], "EnemyHand"));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // In battle a card's info opens in view mode (OK only); the back key opens the exit panel,
        // Surrender loses the battle: "Defeat", then the map with the turn ended; the region stays foreign.
        [Fact]
        public void SurrenderLosesTheBattleAndEndsTheTurn()
        {
            Play play = Seeded();
            // The first "back" closes the card info and the second opens the exit panel.
            play.Run("wait 3", "tap Content/Tarzania", "wait 2", "tap tarzania/Back/Panel/Yes", "wait 4", "tap AutoBuild", "wait 5",
                "tap Attack", "wait 8", "tap PlayerHand/Sniper", "wait 2", "screen", "back", "wait 2", "back", "wait 1", "tap ExitButton",
                "wait 6", "screen", "wait 5", "screen", "pause");
            List<string> s = play.Screens();
            string info = Modal(s[0]);
            Assert.Contains("Sniper  UnitUpgradeDialog", info);
            Assert.Contains("Ok  DialogButton{Text=\"OK\"", info);
            Assert.DoesNotContain("UpgradeForStars", info);
            Assert.Contains("ResultTitle  KText{Text=\"Defeat\"", s[1]);
            Assert.Contains("TheMap  WorldMap", s[2]);
            Assert.DoesNotContain("Army  ArmyHall", s[2]);
            Assert.Contains("Turns  TurnsCounter{Text=\"2\"", s[2]);
            Assert.DoesNotContain("[Exception]", play.Log);
            GameSession session = SavedSession(play);
            Assert.NotEqual(Region.States.Owned, session.World.Regions[1].State);
            Assert.Equal(2, session.Turns);
            Assert.Equal(1, Player.RealPlayer.CardBattles);
            Assert.Equal(0, Player.RealPlayer.CardBattlesWon);
        }

        // A pack bought on the black market opens as 10 different face-down cards; a tapped card opens in the
        // upgrade dialog (a new card already unlocked, offered its next level); "Open all" turns the rest: new cards
        // are unlocked, copies of known ones level them up.
        [Fact]
        public void CardPackOpensTenCards()
        {
            Play play = Seeded();
            play.Run("wait 3", "tap Coins", "wait 2", "tap CardsTab", "wait 2", "tap \"Cards Bundle[0]/Back/Button\"", "wait 3", "screen",
                "tap card[0]", "wait 4", "screen", "back", "wait 3", "tap Background/Button", "wait 10", "screen", "tap Background/Button", "wait 4", "screen",
                "pause");
            List<string> s = play.Screens();
            // Face-down cards are named card[0] to card[9]. \d matches one digit, so an eleventh
            // card would not be counted.
            Assert.Equal(10, Regex.Matches(Block(s[0], "CardsSplashController"), "  card\\[\\d\\]  CardView").Count);
            Assert.Contains("Button  KSlicedButton{Text=\"Open all\"", s[0]);
            // The pack cost 200: 1000 - 200 = 800.
            Assert.Contains("Coins  Counter{Text=\"800\"", s[0]);
            Assert.Contains("UnitUpgradeDialog", Modal(s[1]));
            Assert.Contains("New card!", Modal(s[1]));
            Assert.Contains("UpgradeForStars  DialogButton{Text=\"Upgrade\"", Modal(s[1]));
            Assert.Contains("Counter  KText{Text=\"100\"", Block(Modal(s[1]), "UpgradeForStars"));
            // Opened cards are renamed to their card type. Only those match \w+ followed by two
            // spaces, since a name like card[0] breaks at the bracket. Group 1 is the type and
            // group 2 the Status text of that card's block.
            MatchCollection opened = Regex.Matches(Block(s[2], "CardsSplashController"),
                "\n    (\\w+)  CardView[^\n]*(?:\n      [^\n]*)*?\n      Status  KText\\{Text=\"([^\"]+)\"");
            Assert.Equal(10, opened.Count);
            Assert.Equal(10, opened.Select(m => m.Groups[1].Value).Distinct().Count());
            Assert.Contains("Button  KSlicedButton{Text=\"OK\"", s[2]);
            Assert.DoesNotContain("CardsSplashController", s[3]);
            Assert.DoesNotContain("[Exception]", play.Log);
            play.SavedPlayer();
            // The bought pack was used up by opening it.
            Assert.Equal(0, Player.RealPlayer.CardPacks);
            foreach (Match m in opened)
            {
                CardData card = Library((Card.Type)Enum.Parse(typeof(Card.Type), m.Groups[1].Value));
                Assert.False(card.IsToken || card.IsPromo);
                if (m.Groups[2].Value == "New card!")
                    Assert.True(card.Level == 1 || card.Level == 2 && card.Collected == 0, m.Value);
                else
                    Assert.True(card.Level >= 2, m.Value);
            }
        }

        // The first invasion: the war tutorial leads the hand building (look at a card, drag one, change
        // faction, drag another; no auto-build to skip it), Attack is offered once two factions gave cards, and the battle starts.
        [Fact]
        public void FirstInvasionIsLedByTheWarTutorial()
        {
            Play play = Seeded(p => p.WarTutorialEnabled = true);
            List<string> c = new List<string> { "wait 3", "tap Content/Tarzania", "wait 2", "tap tarzania/Back/Panel/Yes", "wait 4", "screen" };
            // Five taps step through the tutorial's opening text before the hand building begins.
            c.AddRange(Enumerable.Repeat("tap Tutorial", 5));
            c.AddRange(new[] { "tap Cards/Patrol", "wait 2", "back", "wait 2", "screen", "tap Tutorial", "drag Cards/Patrol PlayerHand", "wait 2",
                "screen", "tap Factions/1", "wait 2", "tap Tutorial", "drag Cards/Airplane PlayerHand", "wait 2", "screen", "tap Tutorial",
                "tap Attack", "wait 2", "tap Tutorial", "tap Tutorial", "wait 8", "screen", "pause" });
            play.Run(c.ToArray());
            List<string> s = play.Screens();
            Assert.Contains("Build your hand from the cards of each faction.", s[0]);
            Assert.Contains("Attack  KSpriteButton{State=Disabled", s[0]);
            Assert.DoesNotContain("AutoBuild", s[0]);
            Assert.Contains("Drag another card into your hand.", s[1]);
            Assert.Contains("Patrol  CardView", Block(s[2], "PlayerHand"));
            Assert.Contains("RepSpent  KText{Text=\"XXX\"", s[2]);
            Assert.Contains("Now choose another faction.", s[2]);
            Assert.Contains("Airplane  CardView", Block(s[3], "PlayerHand"));
            Assert.Contains("Attack  KSpriteButton{State=Normal", s[3]);
            Assert.Equal("40", HeroHP(s[4], "EnemyHero"));
            Assert.Contains("ExitControl  ExitBattleControl", s[4]);
            Assert.DoesNotContain("CardsPicker", s[4]);
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.Equal(5, play.SavedPlayer().WarTutorialStep);
        }

        // ---- Rules of the card battle, in-process on the game's model (no views: everything runs at once) ----

        // A new player (cards at their start levels) and repeatable random numbers.
        static void NewPlayer()
        {
            // The storage path must be set before the Player is created and loaded, so
            // LoadFromFile reads this play's folder.
            Hive.HiveFoundation.Instance.InternalStoragePath = new Play().DataDir;
            Player.RealPlayer = new Player();
            Player.RealPlayer.LoadFromFile();
            // A fixed seed makes random choices, such as GetRandomTarget, repeat between runs.
            Help.Random = new System.Random(1);
        }

        static Army NewArmy(bool isPlayer, int power = 3)
        {
            Army army = new Army { IsPlayer = isPlayer, Power = power, MaxPower = power };
            // Heroes start with 30 HP: 25 after one Airplane hit, 24 after two Miner hits.
            army.Hero = new ArmyHero(isPlayer, 30) { Army = army };
            army.Hand = new CardsCollection(army, CardsCollection.Type.Hand);
            army.Party = new CardsCollection(army, CardsCollection.Type.Party);
            return army;
        }

        // The card enters the slot and is played as ArmyHall plays it.
        static Card Enter(Army army, Army enemy, Card.Type type, int slot)
        {
            Card card = new Card(Library(type)) { OnPlay = Card.OnCardPlay };
            army.Party.Insert(slot, card);
            // Plays the card with no data, so its on-play abilities and auras take effect as when
            // it enters the battle.
            card.OnPlay(card, enemy, null, null);
            return card;
        }

        // Attack: the target takes the attacker's ATK and a unit strikes back, except at a Shot unit; a shield takes
        // one blow; stealth is lost by attacking; the dead leave their slot; the hero never strikes back.
        [Fact]
        public void AttackStrikeBackShieldAndDeath()
        {
            NewPlayer();
            Army me = NewArmy(true), foe = NewArmy(false);
            Card dog = Enter(me, foe, Card.Type.Dog, 0);
            Card airplane = Enter(me, foe, Card.Type.Airplane, 1);
            Card armoured = Enter(foe, me, Card.Type.Armoured, 0);
            Card fox = Enter(foe, me, Card.Type.Fox, 1);
            me.Party.Untap();
            bool? killed = null;
            // Dog loses its stealth by attacking, and Armoured's strike back leaves Dog with 1 HP.
            dog.Hit(armoured, k => killed = k);
            Assert.False(killed);
            Assert.Equal(7, armoured.HP);
            Assert.Equal(1, dog.HP);
            Assert.False(dog.Have(Ability.Stealth));
            Assert.False(dog.AbleToAttack);
            // Airplane is a Shot unit: Armoured drops from 7 to 2 and does not strike back.
            airplane.Hit(armoured, null);
            Assert.Equal(2, armoured.HP);
            Assert.Equal(3, airplane.HP);

            Card patrol = Enter(me, foe, Card.Type.Patrol, 2);
            Assert.True(patrol.AbleToAttack);
            patrol.Hit(fox, null);
            Assert.Equal(2, fox.HP);
            Assert.False(fox.Have(Ability.Shield));
            Assert.Equal(1, patrol.HP);
            Assert.False(patrol.Have(Ability.Shield));
            me.Party.Untap();
            // The second blow kills both units, and each slot becomes null.
            patrol.Hit(fox, k => killed = k);
            Assert.True(killed);
            Assert.Null(foe.Party[1]);
            Assert.Null(me.Party[2]);

            me.Party.Untap();
            // The hero never strikes back: 30 - 5 = 25, and the Airplane keeps 3 HP.
            airplane.Hit(foe.Hero, null);
            Assert.Equal(25, foe.Hero.HP);
            Assert.Equal(3, airplane.HP);
        }

        // Targets: a stealth unit can't be attacked; while a taunter stands only taunters can, not the hero.
        [Fact]
        public void TauntAndStealthChooseTheTargets()
        {
            NewPlayer();
            Army me = NewArmy(true), foe = NewArmy(false);
            Enter(foe, me, Card.Type.Dog, 0);
            Enter(foe, me, Card.Type.Armoured, 1);
            // Five entries, party slots 0 to 3 and then the hero. Dog is hidden, Armoured and the
            // hero can be targeted.
            Assert.Equal(new[] { false, true, false, false, true }, foe.GetTargetsMask());
            // With no taunter this gives null, not an empty list.
            Assert.Null(foe.Party.GetTaunters());
            Card rapper = Enter(foe, me, Card.Type.Rapper, 3);
            // With the taunter Rapper at slot 3, only it can be targeted, and the hero is excluded
            // too.
            Assert.Equal(new[] { false, false, false, true, false }, foe.GetTargetsMask());
            // With a single possible target, every random pick must return it.
            for (int i = 0; i < 10; i++)
                Assert.Same(rapper, foe.GetRandomTarget());
            rapper.Destroy(me);
            Assert.Equal(new[] { false, true, false, false, true }, foe.GetTargetsMask());
        }

        // Who may attack: not on the turn a unit is played (unless Haste), once a turn (twice with DoubleTurn),
        // never while frozen; a hand card is playable with enough power.
        [Fact]
        public void AttackAvailabilityFollowsTheTurn()
        {
            NewPlayer();
            Army me = NewArmy(true, 3), foe = NewArmy(false);
            Card miner = Enter(me, foe, Card.Type.Miner, 0);
            Assert.False(miner.AbleToAttack);
            Assert.False(me.Party.AbleToAttack);
            me.Party.Untap();
            Assert.True(miner.AbleToAttack);
            // Miner may attack twice a turn: 30 - 3 - 3 = 24.
            miner.Hit(foe.Hero, null);
            Assert.True(miner.AbleToAttack);
            miner.Hit(foe.Hero, null);
            Assert.False(miner.AbleToAttack);
            Assert.Equal(24, foe.Hero.HP);

            // BinWagon freezes the enemy units when played, so Miner stays unable even after
            // Untap.
            Enter(foe, me, Card.Type.BinWagon, 0);
            me.Party.Untap();
            Assert.True(miner.Freezed);
            Assert.False(miner.AbleToAttack);
            // Unfreeze alone doesn't recompute AbleToAttack, so the update must follow it.
            me.Party.Unfreeze();
            me.Party.UpdateAttackAvailability();
            Assert.True(miner.AbleToAttack);

            me.Hand.Add(new Card(Library(Card.Type.Airplane)));
            // Airplane costs more than 3 power and at most 5.
            Assert.False(me.Hand.CanPlayCard());
            me.Power = 5;
            Assert.True(me.Hand.CanPlayCard());
        }

        // Auras: a played aura lifts the units already there and those played later, and is withdrawn when its
        // card dies; an enemy debuff aura lowers attack (never below zero) until it dies; a haste aura lets new
        // units attack at once.
        [Fact]
        public void AurasComeAndGoWithTheirCard()
        {
            NewPlayer();
            Army me = NewArmy(true), foe = NewArmy(false);
            Card dog = Enter(me, foe, Card.Type.Dog, 0);
            Card judge = Enter(me, foe, Card.Type.Judge, 1);
            // Judge's aura gives +2 ATK to the others: Dog 3 + 2 = 5, and Armoured later 2 + 2 =
            // 4.
            Assert.Equal(5, dog.ATK);
            Assert.Equal(1, judge.ATK);
            Card armoured = Enter(me, foe, Card.Type.Armoured, 2);
            Assert.Equal(4, armoured.ATK);
            judge.Destroy(foe);
            Assert.Equal(3, dog.ATK);
            Assert.Equal(2, armoured.ATK);

            Card nurse = Enter(me, foe, Card.Type.Nurse, 1);
            Card propagandist = Enter(foe, me, Card.Type.Propagandist, 0);
            // The enemy Propagandist takes 1 ATK: Dog 3 to 2, Nurse 1 to 0.
            Assert.Equal(2, dog.ATK);
            Assert.Equal(0, nurse.ATK);
            propagandist.Destroy(me);
            Assert.Equal(3, dog.ATK);
            Assert.Equal(1, nurse.ATK);

            // Hater's haste aura lets the Fox entered after it attack on the turn it is played.
            Enter(foe, me, Card.Type.Hater, 1);
            Card fox = Enter(foe, me, Card.Type.Fox, 2);
            Assert.True(fox.Have(Ability.Haste));
            Assert.True(fox.AbleToAttack);
        }

        // Abilities on play and at the end of turn: an area shot hits every enemy unit (a shield takes it), a health
        // buff raises the others, a sniper kills a unit through its shield, a nurse heals a wounded unit by one.
        [Fact]
        public void AbilitiesActOnPlayAndEndOfTurn()
        {
            NewPlayer();
            Army me = NewArmy(true), foe = NewArmy(false);
            Card fox = Enter(foe, me, Card.Type.Fox, 0);
            Card armoured = Enter(foe, me, Card.Type.Armoured, 2);
            Card dog = Enter(me, foe, Card.Type.Dog, 0);
            // Machinegunman's area shot breaks Fox's shield and hits Armoured down to 9.
            Enter(me, foe, Card.Type.Machinegunman, 1);
            Assert.Equal(2, fox.HP);
            Assert.False(fox.Have(Ability.Shield));
            Assert.Equal(9, armoured.HP);
            // Timberman raises the other units' health: Dog's max and current HP both become 4.
            Enter(me, foe, Card.Type.Timberman, 2);
            Assert.Equal(4, dog.MaxHP);
            Assert.Equal(4, dog.HP);

            Card nurse = Enter(foe, me, Card.Type.Nurse, 1);
            // Heals the wounded Armoured by one, 9 to 10. A second call doesn't go past the 10 it
            // reached.
            nurse.OnEndOfTurn(nurse, me, null, null);
            Assert.Equal(10, armoured.HP);
            nurse.OnEndOfTurn(nurse, me, null, null);
            Assert.Equal(10, armoured.HP);

            Card patrol = Enter(foe, me, Card.Type.Patrol, 3);
            // Leaves Patrol as the only enemy unit, so the Sniper must pick it despite its shield.
            foe.Party.Remove(fox);
            foe.Party.Remove(armoured);
            foe.Party.Remove(nurse);
            Enter(me, foe, Card.Type.Sniper, 3);
            Assert.True(foe.Party.IsEmpty);
            Assert.Null(patrol.Army.Party[3]);

            // A hand steal played without data (as the enemy's simulation plays it) records the cards it took.
            CardData thief = Library(Card.Type.Hammer);
            // Gives the card the hand-steal ability, so playing it takes cards from the foe's
            // hand.
            thief.Abilities = new[] { Ability.ControlHH2 };
            foe.Hand.Add(new Card(Library(Card.Type.Dog)));
            foe.Hand.Add(new Card(Library(Card.Type.Fox)));
            Army thieves = NewArmy(true);
            Card stealer = new Card(thief);
            thieves.Party.Insert(0, stealer);
            Dictionary<Ability, object> used = Card.OnCardPlay(stealer, foe, null, null);
            Assert.Equal(2, thieves.Hand.Cards.Count);
            Assert.Equal(2, ((int[])used[Ability.ControlHH2]).Length);
        }

        // The enemy's move (CCG.Simulation): a lethal attack on the hero is taken, an affordable card is played
        // into an empty slot, with nothing to do the turn ends.
        [Fact]
        public void SimulationChoosesTheMove()
        {
            NewPlayer();
            Army me = NewArmy(true), foe = NewArmy(false);
            // With empty hands and parties the only move is to end the turn.
            Assert.Equal(CCG.Node.Action.Type.EndTurn, CCG.Simulation.Execute(me, foe).Move);
            foe.Hand.Add(new Card(Library(Card.Type.Dog)) { OnPlay = Card.OnCardPlay });
            CCG.Node.Action play = CCG.Simulation.Execute(me, foe);
            Assert.Equal(CCG.Node.Action.Type.Play, play.Move);
            // Source is an index in the hand. The target is a party slot that must be empty.
            Assert.Equal(0, play.Source);
            Assert.Null(foe.Party[play.Target]);
            // Execute only chooses the move: the card stays in the hand.
            Assert.Single(foe.Hand.Cards);

            Card dog = Enter(foe, me, Card.Type.Dog, 2);
            foe.Party.Untap();
            // Dog's 3 ATK now kills the hero, so the attack is chosen over any other move.
            me.Hero.HP = 3;
            CCG.Node.Action hit = CCG.Simulation.Execute(me, foe);
            Assert.Equal(CCG.Node.Action.Type.Hit, hit.Move);
            Assert.Equal(2, hit.Source);
            // Target -1 stands for the hero. The HP and Dog's readiness stay unchanged because the
            // move is not applied.
            Assert.Equal(-1, hit.Target);
            Assert.Equal(3, me.Hero.HP);
            Assert.True(dog.AbleToAttack);
        }
    }
}
