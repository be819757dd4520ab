using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Xunit;

namespace Tests
{
    // Tutorials around the battles: tutorial steps go with their screen, a lost tutorial battle ends the game.
    public class TutTests
    {
        // The auto-battle step shown in a battle (here at the turn with 6 power, auto battle already on through the back
        // key) goes with the army hall: neither its bubble nor its hand stays on the map after the battle.
        [Fact]
        public void AutobattleStepEndsWithTheBattle()
        {
            Play play = Play.Saved(p =>
            {
                p.AutobattleTutorialEnabled = true;
                foreach (CardData card in CardsLibrary.Cards.Where(d => !d.Locked))
                {
                    CardData data = card;
                    data.Level = 5;
                }
            }, s => { });
            play.Run("wait 3", "tap Content/Tarzania", "wait 2", "tap tarzania/Back/Panel/Yes", "wait 4", "tap AutoBuild", "wait 5",
                "tap Attack", "wait 8", "back", "wait 1", "tap AutoBattleButton", "wait 90", "screen", "pause");
            string map = play.Screens()[0];
            Assert.Contains("REGION CONQUERED", map);
            Assert.DoesNotContain("Tired of fighting?", map);
            Assert.DoesNotContain("TutorialHand", map);
            Assert.DoesNotContain("[Exception]", play.Log);
            // The saved flag must be cleared too, or the step would come back on the next load.
            Assert.False(play.SavedPlayer().AutobattleTutorialEnabled);
        }

        // Losing the home-invasion battle loses the capital: the turn ends on the map with the revolution dialog and the
        // game is over, as after any lost defence of the capital (not a map the player can't leave), with no tutorial step
        // over the result screen, which comes back at the next start.
        [Fact]
        public void LostTutorialBattleEndsTheGame()
        {
            Play play = new Play();
            List<string> c = new List<string> { "tap Campaign", "wait 3" };
            // Four taps step through the opening tutorial before the turns are ended.
            c.AddRange(Enumerable.Repeat("tap Tutorial", 4));
            for (int turn = 0; turn < 8; turn++)
                c.AddRange(new[] { "tap TurnButton", "wait 8" });
            // The first screen is taken before the revolution dialog is confirmed and the second
            // after it, so s[0] is the map and s[1] the result screen.
            c.AddRange(new[] { "wait 5", "screen", "tap Revolution!/Back/Panel/Yes", "wait 4", "screen" });
            play.Run(c.ToArray());
            List<string> s = play.Screens();
            Assert.Contains("The enemy has taken your capital.", s[0]);
            Assert.DoesNotContain("Question  QuestionControl", s[0]);
            Assert.Contains("Title  KText{Text=\"Game over\"", s[1]);
            Assert.DoesNotContain("Tutorial  KGUI", s[1]);
            Assert.DoesNotContain("[Exception]", play.Log);
            // Screens are counted across runs, so the one taken after this restart is index 2,
            // after the map and the result screen.
            play.Run("wait 3", "screen");
            Assert.Contains("Title  KText{Text=\"Game over\"", play.Out(2));
            Assert.DoesNotContain("ArmyHall", play.Out(2));
        }

        // The war tutorial belongs to the campaign: a scenario at its fourth turn, with the war tutorial pending, leaves its
        // regions open to invasion.
        [Fact]
        public void WarTutorialDoesNotStartInAScenario()
        {
            // Saved at turn 3, so after the one turn played here the counter reads 4, the turn the
            // test comment names.
            Play play = Play.Saved(p => p.WarTutorialEnabled = true, s => s.Turns = 3, Scenarios.FindScenario(1));
            play.Run("tap Amerigo", "wait 3", "tap Police", "wait 4", "tap NoButton", "wait 4", "tap CentralButton", "wait 6",
                "tap Content/Amazonia", "wait 2", "screen");
            string map = play.Screens()[0];
            Assert.Contains("Turns  TurnsCounter{Text=\"4\"", map);
            Assert.DoesNotContain("Tutorial  KGUI", map);
            // The popup opened by tapping Amazonia shows the region can still be invaded.
            Assert.Contains("amazonia  PopupDialog", map);
            Assert.DoesNotContain("[Exception]", play.Log);
        }
    }
}
