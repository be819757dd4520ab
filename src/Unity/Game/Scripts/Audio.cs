/*
 * Collects the resource paths of the game's music, sound effects and card ability sounds as
 * strings, grouped by folder. Most paths are compile-time constants. CombatBgm and FlipSfx are
 * properties that append a random number to a base name, so each read can return a different
 * variant.
 */
using UnityEngine;

public static class Audio
{
    /// <summary>
    /// Background music tracks, all under Audio/BGM. Because they are const, these values are
    /// inlined where they are used and cannot change at run time.
    /// </summary>
    public const string MainMenuBgm = "Audio/BGM/menu_theme";
    public const string MapBgm = "Audio/BGM/map_theme";
    public const string WarBgm = "Audio/BGM/war_theme";
    public const string EventBgm = "Audio/BGM/plague_theme";
    public const string AmbientBgm = "Audio/BGM/ambient_music";
    /// <summary>
    /// UnityEngine.Random.Range with int arguments excludes the upper bound, so this yields
    /// combat_theme_1 or combat_theme_2. A caller that stores the string keeps that one track,
    /// while reading the property again draws a new one.
    /// </summary>
    public static string CombatBgm { get { return "Audio/BGM/combat_theme_" + UnityEngine.Random.Range (1, 3); } }

    /// <summary>
    /// Interface and event sound effects, all under Audio/SFX.
    /// </summary>
    public const string GetAchievementSfx = "Audio/SFX/achievement";
    public const string YesButtonSfx = "Audio/SFX/ui_decision_accept";
    public const string NoButtonSfx = "Audio/SFX/ui_decision_deny";
    public const string ButtonSfx = "Audio/SFX/ui_click";
    public const string QuestionSfx = "Audio/SFX/ui_decision_window_appear";
    public const string BuyMoneySfx = "Audio/SFX/ui_buy";
    public const string ReputationUpSfx = "Audio/SFX/ui_x_appear";
    public const string ReputationDownSfx = "Audio/SFX/ui_gray_x";
    /// <summary>
    /// ReputationWarningSfx, ReputationSafeSfx and ReputationGoldSfx use the reputation_fall and
    /// reputation_grow files. These are separate from the ui_ files of ReputationUpSfx and
    /// ReputationDownSfx.
    /// </summary>
    public const string ReputationWarningSfx = "Audio/SFX/reputation_fall";
    public const string ReputationSafeSfx = "Audio/SFX/reputation_grow";
    public const string ReputationGoldSfx = "Audio/SFX/reputation_grow_gold";
    public const string RevolutionSfx = "Audio/SFX/event_revolt";
    public const string AttemptSfx = "Audio/SFX/event_attempt";
    /// <summary>
    /// Range(1, 4) gives 1, 2 or 3, appended without an underscore, for example ui_icon_fold2.
    /// Adding a fourth file requires raising the upper bound to 5.
    /// </summary>
    public static string FlipSfx { get { return "Audio/SFX/ui_icon_fold" + UnityEngine.Random.Range (1, 4); } }
    /// <summary>
    /// A single fixed sound, unlike the random FlipSfx above.
    /// </summary>
    public const string FlipTargetSfx = "Audio/SFX/ui_icon_big_fold";
    public const string ReportOpenSfx = "Audio/SFX/ui_stats_window_appear";
    public const string ConsulSfx = "Audio/SFX/use_hint";
    public const string MoneyIncreaseSfx = "Audio/SFX/ui_money_increase";
    public const string MoneyBonusSfx = "Audio/SFX/ui_digit_bonus";
    public const string SplashInSfx = "Audio/SFX/ui_stripes_in";
    public const string SplashOutSfx = "Audio/SFX/ui_stripes_out";
    public const string SetJailSfx = "Audio/SFX/ui_faction_in_jail";
    public const string FactionInJailSfx = "Audio/SFX/ui_faction_jail_click";
    public const string NotAvailableSfx = "Audio/SFX/ui_can_not_select";
    public const string StartWarSfx = "Audio/SFX/event_war_start";
    public const string WarVictorySfx = "Audio/SFX/event_war_won";
    public const string WarDefeatSfx = "Audio/SFX/event_war_lost";
    public const string StartPassionSfx = "Audio/SFX/crowd_demonstration";
    public const string AcceptPassionSfx = "Audio/SFX/crowd_cheer";
    public const string DeclinePassionSfx = "Audio/SFX/event_protest";
    public const string AttemptWarningSfx = "Audio/SFX/ui_faction_threat";
    public const string RainSfx = "Audio/SFX/rain_loop";
    public const string PlotSfx = "Audio/SFX/event_plot";
    public const string BattleButtonSfx = "Audio/SFX/button_battle";
    public const string CataclysmDialogSfx = "Audio/SFX/cataclysm_noise";
    public const string PlagueDialogSfx = "Audio/SFX/epidemy";
    public const string SabotageDialogSfx = "Audio/SFX/sabotage";
    public const string ShopDialogSfx = "Audio/SFX/click_shop";
    public const string MapButtonSfx = "Audio/SFX/click_map";
    public const string DialogAnimationInSfx = "Audio/SFX/window_open";
    public const string DialogAnimationOutSfx = "Audio/SFX/window_close";
    public const string BodyguardSfx = "Audio/SFX/hiring_bodyguard";
    public const string RegionWarWinSfx = "Audio/SFX/level_success";
    public const string RegionWarLostSfx = "Audio/SFX/level_failed";
    public const string ArmyRestoreSfx = "Audio/SFX/recovery_army";
    public const string InvadeRegionSfx = "Audio/SFX/send_army";
    public const string StopWarNowSfx = "Audio/SFX/suppression_of_uprising";
    public const string UpgradeUnitSfx = "Audio/SFX/unit_upgrade";
    public const string UpgradeBuildingSfx = "Audio/SFX/sound_construction";
    public const string RegionPinWarningSfx = "Audio/SFX/exclamation_point";
    public const string RegionPinSfx = "Audio/SFX/question_mark";
    public const string BuyStarsSfx = "Audio/SFX/ui_buy_star";
    /// <summary>
    /// Entries from here on drop the Sfx suffix from their names but still point into the same
    /// Audio/SFX folder.
    /// </summary>
    public const string QuestControlOpen = "Audio/SFX/window_app";
    public const string PopupMessage = "Audio/SFX/push_message";
    public const string BuyCardsDialog = "Audio/SFX/card_dialog_open";
    /// <summary>
    /// BoosterRequest, BoosterBought and BoosterDialogOpen use the 10_cards files, while CardBought
    /// uses the single card jingle.
    /// </summary>
    public const string BoosterRequest = "Audio/SFX/10_cards_confirm_button";
    public const string BoosterBought = "Audio/SFX/10_cards_jingle";
    public const string CardBought = "Audio/SFX/one_card_jingle";
    public const string BoosterDialogOpen = "Audio/SFX/10_cards_select";
    public const string CardUnlock = "Audio/SFX/card_unlock";
    public const string CardUnlockNew = "Audio/SFX/card_unlock_new";
    public const string CardFlip = "Audio/SFX/card_flip";
    public const string CardUpgrade = "Audio/SFX/card_upgrade_bar_fill_max";
    public const string CardExtraToken = "Audio/SFX/card_upgrade_fist_splash";
    public const string UpgradeCardDialogIn = "Audio/SFX/card_upgrade_flyin";
    public const string UpgradeCardDialogOut = "Audio/SFX/card_upgrade_flyout";
    public const string AllQuestsCompleted = "Audio/SFX/mission_accomplished";
    public const string QuestCompleted = "Audio/SFX/task_completed";

    /// <summary>
    /// Card ability sounds live in their own folder, Audio/Cards/Abilities, separate from the
    /// general effects.
    /// </summary>
    public const string CardStealth = "Audio/Cards/Abilities/card_camo";
    public const string CardShield = "Audio/Cards/Abilities/card_shield";
    public const string CardShieldBreak = "Audio/Cards/Abilities/card_shield_disappear";
    public const string CardHeal = "Audio/Cards/Abilities/heal";
    /// <summary>
    /// CardTaunt points to the shared card_ability file rather than to one named after taunt.
    /// </summary>
    public const string CardTaunt = "Audio/Cards/Abilities/card_ability";
    public const string CardBlizzard = "Audio/Cards/Abilities/blizzard";
}
