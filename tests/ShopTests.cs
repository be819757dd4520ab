using System;
using Alpha;
using Hive.GameCenter;
using Xunit;
using static Tests.Play;

namespace Tests
{
    // Black market, offers, reward and promotion dialogs, avatar, achievements, no money.
    public class ShopTests
    {
        // A saved player past the tutorials with the given star coins; with a session edit, a saved campaign that the
        // boot resumes (the state a player reaches after some turns).
        static Play Seeded(int coins, Action<Player> player = null, Action<GameSession> session = null)
        {
            // The coins are set first, so a player action can still change them.
            return Play.Saved(p => { p.StarCoins = coins; if (player != null) player(p); }, session);
        }

        // A star pack purchase is refused (cancelled page, no stars), card bundles are bought with stars.
        [Fact]
        public void BlackMarketRefusesPaymentAndSellsCardsForStars()
        {
            Play play = Seeded(1000);
            // Out(k) is what command k−1 printed: screens at commands 4, 7 and 14 are Out(5),
            // Out(8) and Out(15).
            play.Run("tap Campaign", "wait 3", "tap Coins", "wait 2", "screen", "tap TokensOffer[0]/Buy", "wait 1", "screen",
                "tap BlackMarketAlertPage/BackButton", "wait 2", "tap CardsTab", "wait 2", "tap \"Cards Bundle[1]/Back/Button\"",
                "wait 3", "screen");
            string market = Modal(play.Out(5));
            Assert.Contains("TokensOffer[3]", market);
            Assert.Contains("NoAdsOffer", market);
            // Counts are printed with a space as the thousands separator.
            Assert.Contains("Counter  KText{Text=\"2 000\"", market);
            Assert.Contains("The purchase was cancelled.", Modal(play.Out(8)));
            Assert.Contains("Coins  Counter{Text=\"1000\"", play.Out(8));
            // The card bundle cost 1000 − 440 = 560 stars, and the refused pack cost nothing.
            Assert.Contains("Coins  Counter{Text=\"440\"", play.Out(15));
            Assert.Contains("CardsSplashController", play.Out(15));
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.Equal(440, play.SavedPlayer().StarCoins);
        }

        // A building the treasury can't pay opens the no-money popup; paying 100 stars adds 1 000 000.
        [Fact]
        public void NoMoneyPopupSellsMoneyForStars()
        {
            Play play = Seeded(1000);
            play.Run("tap Campaign", "wait 3", "tap Content/Tyrania", "wait 3", "tap OilDerrick", "wait 2", "tap Yes", "wait 2",
                "tap Buildings/OilDerrick", "wait 2", "tap UpgradeForMoney", "wait 2", "tap Buildings/OilDerrick", "wait 2",
                "tap UpgradeForMoney", "wait 2", "screen", "tap Yes", "wait 2", "screen");
            string popup = Modal(play.Out(17));
            Assert.Contains("no money!", popup);
            Assert.Contains("+1 000 000", popup);
            // 850 000 + 1 000 000 = 1 850 000 money, and 1000 − 100 = 900 stars.
            Assert.Contains("Money  Counter{Text=\"850 000\"", play.Out(17));
            Assert.Contains("Money  Counter{Text=\"1 850 000\"", play.Out(20));
            Assert.Contains("Coins  Counter{Text=\"900\"", play.Out(20));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // After three invasions the 700-star sale opens with its countdown; buying is refused; the market
        // shows the sale row; the no-ads row is refused too; no ad is loaded, so no rewarded video is offered.
        [Fact]
        public void CoinsBundleSaleShowsCountdownAndIsRefused()
        {
            // Three invasions open the sale as soon as the resumed campaign boots.
            Play play = Seeded(100, null, s => s.RegionInvadingCount = 3);
            play.Run("wait 3", "screen", "tap InAppOfferButton/Buy", "screen", "tap CoinsBundleOfferDialog/CloseButton", "wait 2",
                "tap Coins", "wait 2", "screen", "tap NoAdsOffer/Back", "wait 1", "screen");
            string offer = Modal(play.Out(2));
            Assert.Contains("CoinsBundleOfferDialog", offer);
            Assert.Contains("SAVE 50%", offer);
            // The sale lasts 3540 s (59 min), so just after opening it reads 0:5x:xx.
            Assert.Matches("Time left: 0:5\\d:\\d\\d", offer);
            Assert.Contains("The purchase was cancelled.", play.Out(4));
            string market = Modal(play.Out(9));
            Assert.Contains("Save 50%", market);
            Assert.Matches("Timer  KText\\{Text=\"Time left: 0:5\\d:\\d\\d\"", market);
            Assert.DoesNotContain("RewardedVideoOffer", market);
            Assert.DoesNotContain("Vungle  VungleButton", play.Out(9));
            Assert.Contains("The purchase was cancelled.", Modal(play.Out(12)));
            Assert.DoesNotContain("[Exception]", play.Log);
            Player saved = play.SavedPlayer();
            Assert.Equal(100, saved.StarCoins);
            Assert.False(saved.IsNoAdsPurchased);
        }

        // After the first battle, the like-it dialog gives the Like card and opens the studio page.
        [Fact]
        public void LikeItDialogGivesTheLikeCard()
        {
            Play play = Seeded(0, null, s => s.BattlesCount = 1);
            play.Run("wait 3", "tap Content/Tarzania", "wait 2", "tap tarzania/Back/Panel/Yes", "wait 4", "screen",
                "tap LikeItDialog/Button", "wait 1", "screen", "wait 6", "screen");
            Assert.Contains("DO YOU LIKE THE GAME?", Modal(play.Out(6)));
            Assert.Contains("Art  KSprite{SpriteName=\"Like\"", Modal(play.Out(9)));
            Assert.DoesNotContain("LikeItDialog", play.Out(11));
            Assert.Contains("OpenURL https://www.facebook.com/tigrido", play.Log);
            Assert.DoesNotContain("[Exception]", play.Log);
            Player saved = play.SavedPlayer();
            Assert.True(saved.IsApplicationLiked);
            Assert.False(CardsLibrary.Cards[39].Locked);
        }

        // Leaving the result screen offers no-ads (refused), the next time the full version.
        [Fact]
        public void EndSessionOffersRemoveAdsThenFullVersion()
        {
            // The home region is set back to Available, so the resumed campaign opens on the
            // "Revolution!" dialog.
            Action<GameSession> lostCapital = s => s.World.Home.State = Region.States.Available;
            Play ads = Seeded(0, null, lostCapital);
            ads.Run("wait 3", "tap Revolution!/Back/Panel/Yes", "wait 4", "tap HomeButton", "wait 2", "screen",
                "tap RemoveAdsDialog/Button", "wait 1", "screen", "tap RemoveAdsDialog/CloseButton", "wait 4", "screen");
            Assert.Contains("REMOVE ADS", Modal(ads.Out(6)));
            Assert.Contains("The purchase was cancelled.", ads.Out(9));
            Assert.Contains("MainMenuController", ads.Out(12));
            // Ending the campaign removes its save.
            Assert.False(System.IO.File.Exists(ads.FilePath("session.dat")));
            Assert.DoesNotContain("[Exception]", ads.Log);
            Player saved = ads.SavedPlayer();
            Assert.False(saved.IsNoAdsPurchased);
            // The index moves on after a dialog is shown. The second run seeds 1 to get the
            // full-version dialog.
            Assert.Equal(1, saved.EndSessionDialogIndex);

            Play full = Seeded(0, p => p.EndSessionDialogIndex = 1, lostCapital);
            full.Run("wait 3", "tap Revolution!/Back/Panel/Yes", "wait 4", "tap HomeButton", "wait 2", "screen",
                "tap FullVersionDialog/Button", "wait 3", "screen");
            Assert.Contains("FullVersionDialog", Modal(full.Out(6)));
            Assert.Contains("MainMenuController", full.Out(9));
            Assert.Contains("OpenURL", full.Log);
            Assert.DoesNotContain("[Exception]", full.Log);
            Assert.True(full.SavedPlayer().IsMovedToFullVersion);
        }

        // The edited avatar is saved in the player file and shown on the HUD and on the result screen.
        [Fact]
        public void AvatarIsSavedAndShown()
        {
            Play play = Seeded(0);
            play.Run("tap Campaign", "wait 3", "tap AvatarButton", "wait 2", "tap Hair_Chavez", "wait 1", "tap Color2",
                "tap SaveButton", "wait 2", "screen");
            Assert.Contains("Top  KSprite{SpriteName=\"Hair_Chavez\"", play.Out(10));
            Player saved = play.SavedPlayer();
            Assert.Equal(2, saved.AvatarSkinColor);
            Assert.Equal("Hair_Chavez", AvatarParts.Top[saved.AvatarTop]);

            // SavedPlayer just pointed storage at this folder, so this campaign and the player
            // file land where the next run reads them.
            GameSession.Current = new GameSession();
            GameSession.Current.World.Home.State = Region.States.Available;
            GameSession.Current.Save();
            GameSession.Current = null;
            saved.CurrentState = Player.SessionState.Campaign;
            saved.SaveToFile(null, true);
            play.Run("wait 3", "tap Revolution!/Back/Panel/Yes", "wait 4", "screen");
            Assert.Contains("Game over", play.Out(4));
            // The output is cut at ResultControl so that the HUD avatar cannot satisfy the check.
            // Substring throws if the result screen is absent.
            Assert.Contains("Top  KSprite{SpriteName=\"Hair_Chavez\"", play.Out(4).Substring(play.Out(4).IndexOf("ResultControl")));
            Assert.DoesNotContain("[Exception]", play.Log);
        }

        // The 20th consul use gains "Brain": the popup shows, the count is saved, the confetti ends.
        [Fact]
        public void ConsulUseGainsAchievement()
        {
            // At 19 stored uses, one consul use reaches the goal of 20.
            Play play = Seeded(0, p => p.DataRoot.SetInt32("Achievement.Brain", 19, true));
            play.Run("tap Campaign", "wait 3", "tap Content/Tyrania", "wait 3", "tap FractionsPanel/Police", "wait 4",
                "tap ConsulButton", "wait 2", "tap Yes", "wait 3", "screen", "tap Achievement/Back/CloseButton", "wait 8", "screen");
            string popup = Modal(play.Out(11));
            Assert.Contains("New achievement!", popup);
            Assert.Contains("Art  KSprite{SpriteName=\"Brain\"", popup);
            Assert.DoesNotContain("Achievement  AchievementDialog", play.Out(14));
            Assert.DoesNotContain("Confetti(Clone)", play.Out(14));
            Assert.DoesNotContain("[Exception]", play.Log);
            Assert.Equal(20, play.SavedPlayer().DataRoot.GetInt32("Achievement.Brain", 0));
        }

        // Rule: the billing answers decide; only a paid answer (set here, in-process) credits the pack with its bonus and
        // the no-ads purchase (flag, Sergeant card, +500 000, pack 5 in its place); a refused one changes nothing.
        [Fact]
        public void OnlyAPaidPurchaseCreditsTheOffer()
        {
            Play play = Seeded(1000);
            try
            {
                // The answer is a static in this process, so the host is booted in-process instead
                // of as a separate program. The finally block restores the refusal so later tests
                // see it.
                Hive.InAppPurchases.InAppPurchases.TestAnswer = Hive.InAppPurchases.InAppResultCodes.Cancelled;
                Host.GameHost host = Host.GameHost.Boot(play.DataDir, 1, 640, 1136);
                foreach (string c in new[] { "tap Campaign", "wait 3", "tap Coins", "wait 2", "tap TokensOffer[1]/Buy", "wait 2" })
                    host.Execute(c);
                Assert.Equal(1000, Player.RealPlayer.StarCoins);
                Hive.InAppPurchases.InAppPurchases.TestAnswer = Hive.InAppPurchases.InAppResultCodes.Success;
                foreach (string c in new[] { "tap BlackMarketAlertPage/BackButton", "wait 2", "tap TokensOffer[1]/Buy", "wait 2",
                    "tap NoAdsOffer/Back", "wait 2" })
                    host.Execute(c);
                // 1000 + 250: the pack was credited once, with its bonus, and only after the paid
                // answer.
                Assert.Equal(1250, Player.RealPlayer.StarCoins);
                Assert.True(Player.RealPlayer.IsNoAdsPurchased);
                Assert.False(CardsLibrary.Cards[25].Locked);
                Assert.Equal(2000000, GameSession.Current.Money);
                string screen = host.Execute("screen");
                Assert.Contains("tokensBundle5", screen);
                Assert.DoesNotContain("NoAdsOffer", screen);
                host.Execute("quit");
            }
            finally
            {
                Hive.InAppPurchases.InAppPurchases.TestAnswer = Hive.InAppPurchases.InAppResultCodes.Cancelled;
                GameSession.Current = null;
            }
            // The credited stars were written to the file before quit.
            Assert.Equal(1250, play.SavedPlayer().StarCoins);
        }

        // Rule: the 700-star sale opens after three invasions for 59 minutes, then stays shut until two days passed;
        // a purchase ends it.
        [Fact]
        public void CoinsBundleSaleOpensCountsDownAndCloses()
        {
            // The Play is used only for a fresh folder, so the timestamp starts unset.
            Hive.HiveFoundation.Instance.InternalStoragePath = new Play().DataDir;
            Player.RealPlayer = new Player();
            GameSession session = new GameSession();
            GameSession.Current = session;
            session.RegionInvadingCount = 2;
            Assert.Equal(0f, session.GetCoinsBundleSaleTime());
            session.RegionInvadingCount = 3;
            // 59 min = 3540 s.
            Assert.Equal(3540f, session.GetCoinsBundleSaleTime());
            Player.RealPlayer.TokensOfferTimeStamp = DateTime.UtcNow.AddSeconds(-600);
            // The sale was stamped 600 s ago: 3540 − 600 = 2940. The range allows for time passing
            // and float rounding.
            Assert.InRange(session.GetCoinsBundleSaleTime(), 2935f, 2941f);
            // Resetting ends the sale the way a purchase does, and it then stays shut.
            session.ResetCoinsBundleSaleTime();
            Assert.Equal(0f, session.GetCoinsBundleSaleTime());
            // 2.1 days is past the two-day pause, so a full window opens again.
            Player.RealPlayer.TokensOfferTimeStamp = DateTime.UtcNow.AddDays(-2.1);
            Assert.Equal(3540f, session.GetCoinsBundleSaleTime());

            // The session is a static, so it is cleared for later tests.
            GameSession.Current = null;
        }

        // Rule: achievements count only outside scenarios, one-session ones count (and reset) the session value, and the
        // count is kept in the player file's tree.
        [Fact]
        public void AchievementProgressFollowsTheRules()
        {
            Player.RealPlayer = new Player();
            GameCenter.Achievements.Add(new Achievement("Brain", 20));
            GameCenter.Achievements.Add(new Achievement("Risk", 10, true));
            Achievement brain = (Achievement)GameCenter.Achievements.Find(Achievements.GetAchievementId("Brain"));
            Achievement risk = (Achievement)GameCenter.Achievements.Find(Achievements.GetAchievementId("Risk"));

            // A scenario session: progress is ignored there.
            GameSession.Current = new GameSession(Scenarios.All[1]);
            AchievementProgress.IncreaseBy("Brain", 5);
            Assert.Equal(0, brain.Value);

            GameSession.Current = new GameSession();
            AchievementProgress.IncreaseBy("Brain", 19);
            AchievementProgress.IncreaseBy("Risk", 4);
            // Kept under "Achievement.<name>", with one-session ones under
            // "Achievement.OneSession.<name>".
            Assert.Equal(19, Player.RealPlayer.DataRoot.GetInt32("Achievement.Brain", 0));
            Assert.Equal(4, Player.RealPlayer.DataRoot.GetInt32("Achievement.OneSession.Risk", 0));
            AchievementProgress.ResetSessionAchievements();
            Assert.Equal(0, risk.SessionValue);
            GameSession.Current = null;
        }
    }
}
