/*
 * Handles the application lifecycle. On start it loads the saved player and applies the player's
 * language and sound settings. It registers achievements, a leaderboard and in-app products before
 * starting each service, and configures content, ad, analytics and Facebook services. It then
 * resumes a saved campaign or scenario or opens the main menu. On resume it restarts the session
 * clock, clears local notifications and may show a sale offer for a pending purchase intention. On
 * pause it saves state and schedules reminder notifications, and SessionTicks is shared between
 * these paths to build up in-game time.
 */
using System;
using Alpha;
using GameAnalyticsSDK;
using Hive;
using Hive.Ads;
using Hive.Cms;
using Hive.GameCenter;
using Hive.InAppPurchases;
using SmartLocalization;
using UnityEngine;
using Facebook.Unity; 


public class AppDelegate : AppDelegateBase
{
    /// <summary>
    /// UTC tick count marking the start of the current timing span; SaveStates adds the time since
    /// then to the player's in-game total and resets it, so each span is counted once.
    /// </summary>
    public static long SessionTicks;
    
    protected internal override void ApplicationInit()
    {
        AppDelegate.SessionTicks = DateTime.UtcNow.Ticks;
        
        HiveFoundation.Instance.Start();
        
        if(AppProfile.Instance.IsFree)
            tk2dSystem.CurrentPlatform = "Free";

        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        // The player is loaded first because the language, sound, ad and session choices below
        // read its saved values.
        Player player = Player.RealPlayer;
        player.LoadFromFile();

        LanguageManager.Instance.ChangeLanguage(player.Language);

        SoundManager.Instance.MuteMusic = !player.MusicEnabled;
        SoundManager.Instance.MuteSfx = !player.SfxEnabled;
        KButton.ClickDefaultSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_click");
        
        // Achievements are added, each with a name, a target count and, for some, a flag and an id
        // list, before GameCenter.Start runs.
        AchievementsCollection achievements = GameCenter.Achievements;
        achievements.Add(new Achievement("Favorite", 1));
        achievements.Add(new Achievement("Mediator", 500));
        achievements.Add(new Achievement("Tyrant", 1));
        achievements.Add(new Achievement("Visionary", 10, true));
        achievements.Add(new Achievement("Righteous", 10));
        achievements.Add(new Achievement("Straight", 3, false, new[] { 1097, 1383, 1478, -1160 }));
        achievements.Add(new Achievement("Oligarch", 50));
        achievements.Add(new Achievement("Militaristic", 20));
        achievements.Add(new Achievement("Freedom", 20));
        achievements.Add(new Achievement("Risk", 10, true));
        achievements.Add(new Achievement("RichMan", 10000000, true));
        achievements.Add(new Achievement("GoodBadCop", 5, false, new[] { 1096, 1097, 1098, 1099, 1100, 1101, 1250, 2210, 
                                                                         2218 }));
        achievements.Add(new Achievement("Overbudget", 50000000, true));
        achievements.Add(new Achievement("Unyielding", 50, true));
        achievements.Add(new Achievement("Monarch", 50, true));
        achievements.Add(new Achievement("Anarchist", 20));
        achievements.Add(new Achievement("Patriot", 1000));
        achievements.Add(new Achievement("Fabulously", 100000000));
        achievements.Add(new Achievement("Conqueror", 50));
        achievements.Add(new Achievement("Brain", 20));
        achievements.Add(new Achievement("Performer", 10));
        achievements.Add(new Achievement("Adored", 1));
        achievements.Add(new Achievement("Castro", 50));
        achievements.Add(new Achievement("Untouchable", 25));
        achievements.Add(new Achievement("TrueLeader", 25));
        achievements.Add(new Achievement("Victory", 10));
        achievements.Add(new Achievement("StoneWall", 25));
        achievements.Add(new Achievement("Punisher", 50));
        achievements.Add(new Achievement("OilKing", 25));
        achievements.Add(new Achievement("Armageddon", 5, true));
        achievements.Add(new Achievement("BlackGold", 5));
        achievements.Add(new Achievement("TexasTee", 20000000));
        achievements.Add(new Achievement("Invader", 1));
        achievements.Add(new Achievement("Willpower", 20));
        achievements.Add(new Achievement("Manowner", 10));
        achievements.Add(new Achievement("Journalist", 10));
        achievements.Add(new Achievement("Backer", 10));
        achievements.Add(new Achievement("LuckyOne", 50));
        achievements.Add(new Achievement("Researcher", 10));
        achievements.Add(new Achievement("Leader", 5));
        achievements.Add(new Achievement("Starkeeper", 500));
        achievements.Add(new Achievement("Commander", 100));
        
        GameCenter.Leaderboards.Add(new Leaderboard("Moves", Leaderboards.Turns));
        
        // An achievement dialog appears only for gains reported by the server, not for local
        // changes.
        GameCenter.AchievementChanged += (achievement, source) =>
        {
            if(source == DataSource.Server && achievement.Gained)
                SceneController.Instance.DialogsPool.ShowDialog(AchievementDialog.Show(achievement as Achievement));
        };
        GameCenter.Start();
        
        // Products are registered before InAppPurchases.Start, just as achievements are before
        // GameCenter.Start.
        InAppProductsCollection addProducts = InAppPurchases.Products;
        addProducts.Add(InAppProducts.StarCoins1);
        addProducts.Add(InAppProducts.StarCoins2);
        addProducts.Add(InAppProducts.StarCoins3);
        addProducts.Add(InAppProducts.StarCoins3Sale);
        addProducts.Add(InAppProducts.StarCoins4);
        addProducts.Add(InAppProducts.StarCoins5);
        addProducts.Add(InAppProducts.UnlockMoreCards);
        addProducts.Add(InAppProducts.UnlockMoreCardsSale);
        addProducts.Add(InAppProducts.NoAds);
        addProducts.Add(InAppProducts.Scenario1);
        InAppPurchases.Start();

        HiveCmsConfig cmsConfig = new HiveCmsConfig().UseLegacyAzureStorageBackend("http://appconfig.example/dictator2")
            .AddService(new GameConfigService());
        HiveCms.Instance.Start(cmsConfig);
        
        // With no-ads bought, banner and interstitial are switched off in the Appodeal profile
        // before Appodeal.Start, and Tapdaq is never started.
        if(player.IsNoAdsPurchased)
        {
            AppProfile.Instance.Appodeal.EnableBanner = false;
            AppProfile.Instance.Appodeal.EnableInterstitial = false;
        }
        else
            Tapdaq.Start();
        
        Appodeal.Start();
        
        GameAnalytics.Start();
        
        FBHelper.DefaultUserPictureSize = new Vector2(85, 85);
        FBHelper.LeadersMaxCount = 4;
        // After Facebook init, user and leaderboard data are loaded only when a login already
        // exists.
        FBHelper.Init(fb_args =>
        {
            if (FB.IsLoggedIn)
            {
                FBHelper.LoadUserData(false);
                FBHelper.LoadLeadersData();
            }
        });

        // Resumes the session type saved on the player; any other state starts at the main menu.
        if (player.CurrentState == Player.SessionState.Campaign)
            GameSession.Load(GameSession.Type.Campaign);
        else if (player.CurrentState == Player.SessionState.Scenario)
            GameSession.Load(GameSession.Type.Scenario);
        else
            SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator());
        
        // In the paid build, a player not yet flagged no-ads gets the flag and the card unlock,
        // without the money bonus.
        if (!AppProfile.Instance.IsFree && !Player.RealPlayer.IsNoAdsPurchased)
            AdHelper.DisableFreeVersionAds(false);
        
        Help.QuestControlButtonVisible(true);
    }

    protected internal override void ApplicationBecomeActive()
    {
        AppDelegate.SessionTicks = DateTime.UtcNow.Ticks;
        
        LocalNotifications.CancelAll();
        HiveCms.Instance.OnApplicationResume();

        // Only the first pending purchase intention is checked, and a dialog appears only when it
        // is the coin-bundle sale product.
        InAppPurchaseIntention[] intentions = InAppPurchases.GetPurchaseIntentions();
        if(intentions != null && intentions.Length > 0)
        {
            InAppPurchaseIntention intention = intentions[0];
            if(intention.Product == InAppProducts.StarCoins3Sale)
                SceneController.Instance.DialogsPool.ShowDialog(CoinsBundleOfferDialog.CreateWithIntention(intention));
        }
    }

    protected internal override void ApplicationResignActive()
    {
        // State is saved first, so in-game time and the current session reach disk on pause.
        AppDelegate.SaveStates();

        HiveCms.Instance.OnApplicationPause();
        
        // The quest reminder targets local noon: before 04:00 it is noon today, otherwise noon
        // tomorrow. For example, pausing at 02:30 gives 12:00 the same day, and pausing at 15:00
        // gives 12:00 the next day.
        DateTime notificationDate = DateTime.Now;
        if(DateTime.Now.Hour < 4)
            notificationDate = new DateTime(notificationDate.Year, notificationDate.Month, notificationDate.Day, 12, 0, 0, DateTimeKind.Local);
        else
            notificationDate = new DateTime(notificationDate.Year, notificationDate.Month, notificationDate.Day, 12, 0, 0, DateTimeKind.Local).AddDays(1);
        LocalNotifications.Schedule("quest", LangLibrary.GetText("Quest.Notification"), notificationDate);
        
        BrokersBoard.Level level = BrokersBoard.GetLevel(Player.RealPlayer.BrokerLevel);
        // Time left until the broker board fills is the remaining capacity divided by the income
        // rate, added as seconds to the last use time. For example, a capacity of 100, a stored
        // income of 40 and a rate of 2 give 30 seconds. A full board gives zero or less, and no
        // notification is scheduled.
        float nextBrokerTime = (level.Capacity - Player.RealPlayer.BrokerIncome) / level.Income;
        if(nextBrokerTime > 0f)
        {
            notificationDate = Player.RealPlayer.BrokerLastUse.AddSeconds(nextBrokerTime);
            // The notification is scheduled only if that moment is still in the future.
            if(notificationDate > DateTime.UtcNow)
                LocalNotifications.Schedule("brokersboard", LangLibrary.GetText("Notify.BrokersFull"), notificationDate);
        }
    }

    public static void SaveStates()
    {
        // The map position is saved only when gameplay exists and its root control is the world
        // map.
        if (Gameplay.Instance != null)
        {
            WorldMap map = Gameplay.Instance.RootControl as WorldMap;
            if (map != null)
                map.SaveMapPosition();
        }

        Player player = Player.RealPlayer;
        player.InGameTicks += (DateTime.UtcNow.Ticks - AppDelegate.SessionTicks);
        AppDelegate.SessionTicks = DateTime.UtcNow.Ticks;
        // The player file is written after the tick total is updated, and before the game session
        // is saved.
        player.SaveToFile();

        if (GameSession.Current != null)
            GameSession.Current.Save();
    }
}
