/*
 * Gathers game balance values in one static class: starting resources, reputation thresholds,
 * money and star costs, chances, durations and in-app purchase tiers. Most are compile-time
 * constants. The starting money, consul and coin amounts are properties that read
 * AppProfile.Instance.IsFree on every access, so the free profile gets smaller amounts and
 * AppProfile.Instance must exist when they are read. Two lookup methods map a card bundle index
 * from 1 to 4 to its price and pack count.
 */
using UnityEngine;

public static class GameConst
{
    public const string VERSION = "1.4.3";

    /// <summary>
    /// Free gives 1,500,000 and otherwise 2,000,000; nothing is cached, so each read rechecks
    /// IsFree.
    /// </summary>
    public static int STARTING_MONEY
    {
        get
        {
            return AppProfile.Instance.IsFree ? 1500000 : 2000000;
        }
    }

    public static int STARTING_CONSUL
    {
        get
        {
            return AppProfile.Instance.IsFree ? 2 : 5;
        }
    }

    public static int STARTING_COINS
    {
        get
        {
            return AppProfile.Instance.IsFree ? 50 : 100;
        }
    }

    public const int STARTING_REPUTATION = 7;
    public const int GUI_BOTTOM = 130;
    public const int GUI_TOP = 62;
    /// <summary>
    /// Built once at type initialization, so Help.TargetScreenSize must be readable then; the width
    /// tracks the target screen width, and the height is fixed at 112.
    /// </summary>
    public static readonly Vector2 GUI_TOP_PANEL_SIZE = new Vector2 (Help.TargetScreenSize.x, 112f);
    public const float GUI_DEPTH = -10;
    public const int REPUTATION_WARNING_LEVEL = 3;
    public const int REPUTATION_SAFE_ZONE = 4;
    public const int REPUTATION_MAX_LEVEL = 10;

    /// <summary>
    /// Derived from the cached maximum: 10 * 2 = 20, minus 3 gives 17.
    /// </summary>
    public static int OVERFLOW_WARNING_ZONE { get { return REPUTATION_MAX_TWICE - 3; } }
    /// <summary>
    /// Computes REPUTATION_MAX_LEVEL * 2 on first read and returns the cached 20 afterwards.
    /// </summary>
    public static int REPUTATION_MAX_TWICE { get
        {
            if (_reputationMaxTwice == int.MaxValue) {
                _reputationMaxTwice = REPUTATION_MAX_LEVEL * 2;
            }
            return _reputationMaxTwice;
        } }
    public const int GOLD_CROSS_MONEY_BONUS = 20000;

    /// <summary>
    /// int.MaxValue marks "not yet computed" for the lazy getter above.
    /// </summary>
    private static int _reputationMaxTwice = int.MaxValue;

    private const int ONE_STAR_IN_MONEY = 50000;

    public const int JAIL_BY = 6;
    public const int JAILED_REPUTATION = 5;
    public const int JAIL_DESTROYED_REPUTATION = 7;
    public const int JAIL_SPENDINGS = 20000;

    public const int WAR_SPENDINGS = 100000;
    public const int WAR_REPUTATION = 5;
    public const int WAR_MISSILE_REPUTATION = 5;
    public const int ARMY_REST_TIME = 6;
    public const int WAR_SAFE_ZONE = 5;
    public const int REMOVE_WAR_STARS_COST = 10;

    public const int DERRICKS_BONUS = 50000;

    public const int MAX_JAIL_SIZE = 4;
    /// <summary>
    /// A fraction, so 0.05 means 5%.
    /// </summary>
    public const float BANK_PERSENT = 0.05f;

    public const int CARD_UPGRADE_STARS_COST = 100;
    /// <summary>
    /// As properties rather than consts, these money costs are read at run time instead of being
    /// copied into callers at compile time.
    /// </summary>
    public static int CARD_UPGRADE_MONEY_COST { get { return 5000000; } }
    public const int CARD_UNLOCK_STARS_COST = 100;
    public static int CARD_UNLOCK_MONEY_COST { get { return 5000000; } }
    public const int ARMY_RESTORE_FOR_TURN_STARS_COST = 1;

    public const int BUILDING_MONEY_COST = 150000;
    public const int UPGRADE_BUILDING_STARS_COST = 50;
    public const int UPGRADE_BUILDING_MONEY_COST = 500000;
    public const int UPGRADE_MULTIPLIER = 2;

    public const int MISSILE_START_WITH = 15;
    public const float MISSILE_CHANCE = 0.05f;
    public const int MONEY_PACK_STARS_COST = 100;
    public const int MONEY_IN_PACK = 1000000;

    public const int EVENTS_START_WITH = 15;
    public const float EVENTS_CHANCE = 0.03f;
    public const int CONSUL_STARS_COST = 100;
    public const int CONSULS_IN_PACK = 10;

    public const int SECURITY_STARS_COST = 100;
    public const int SECURITY_MONEY_COST = 500000;

    public const int MAYOR_STARS_COST = 10;
    public static int MAYOR_MONEY_COST { get { return 500000; } }
    public const int MAYOR_LENGTH = 10;

    public const int REGION_SPENDINGS = 100000;

    public const int TURNS_TO_POPULAR_PASSION = 20;
    public const int EVENTS_SAFE_ZONE = 3;

    public const int FACTIONS_BRIBE_COST = 300000;

    public const int SCENARIO_STARS_COST = 300;

    public const int MIN_CLICK_VALUE = 1500;
    public const int MAX_CLICK_VALUE = 2000;

    public const int STARS_IN_GIFT_MIN = 2;
    public const int STARS_IN_GIFT_MAX = 3;

    public const int PLOT_LENGTH = 3;
    public const int ATTEMPT_LENGTH = 5;
    public const int PLAGUE_LENGTH = 5;
    public const int CATACLYSM_LENGTH = 5;
    public const int REGION_INVADED_REWARD = 300000;
    public const int WORLD_DOMINATION_REWARD = 350;

    public const int VUNGLE_BONUS = 100000;
    public const int VUNGLE_TURNS_DELAY = 2;

    /// <summary>
    /// Six entries, each index 0 to 5 appearing once, in a fixed order.
    /// </summary>
    public readonly static int[] FACTIONS_ORDER = new[] { 3, 0, 2, 1, 4, 5 };

    public static int STARTING_MISSILES = 5;

    #region IAP
    public const int CARDS_BUNDLE_SIZE = 10;

    public const float CARDS_BUNDLE_SALE_TIME = 59f * 60f;  // 3540 sec (59 min)
    public const float COINS_BUNDLE_SALE_TIME = 59f * 60f;  // 3540 sec (59 min)
    /// <summary>
    /// 48 * 3600 = 172,800 seconds.
    /// </summary>
    public const float COINS_BUNDLE_CYCLE_TIME = 48 * 3600; // 48 hour   

    /// <summary>
    /// Each tier amount pairs with the BONUS constant that has the same tier number.
    /// </summary>
    public const int IAP_TIER1 = 100;
    public const int IAP_TIER1_BONUS = 0;
    public const int IAP_TIER2 = 250;
    public const int IAP_TIER2_BONUS = 50;
    public const int IAP_TIER3 = 700;
    public const int IAP_TIER3_BONUS = 200;
    public const int IAP_TIER4 = 3500;
    public const int IAP_TIER4_BONUS = 1000;
    public const int IAP_TIER5 = 8000;
    public const int IAP_TIER5_BONUS = 3000;

    public const int IAP_REMOVE_ADS_BONUS = 500000;

    public const int IAP_UNLOCK_CARD_COUNT = 5;

    /// <summary>
    /// Index 1 reuses IAP_TIER3_BONUS (200) and index 3 reuses IAP_TIER4_BONUS (1000) as prices, so
    /// the costs run 200, 560, 1000, 2000. Any other index, including 0 or a negative value,
    /// returns 0.
    /// </summary>
    public static int GetCardsBundleCost (int i)
    {
        switch (i) {
            case 1:
            return IAP_TIER3_BONUS;
            case 2:
            return 560;
            case 3:
            return IAP_TIER4_BONUS;
            case 4:
            return 2000;
            default:
            return 0;
        }
    }

    /// <summary>
    /// Uses the same indexing as GetCardsBundleCost; for example, bundle 2 gives 3 packs for 560.
    /// An unknown index gives 0 packs.
    /// </summary>
    public static int GetCardsPacksInBundle (int i)
    {
        switch (i) {
            case 1:
            return 1;
            case 2:
            return 3;
            case 3:
            return 6;
            case 4:
            return 15;
            default:
            return 0;
        }
    }
    #endregion
}
