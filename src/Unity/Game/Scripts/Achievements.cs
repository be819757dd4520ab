/*
 * Holds the game's achievement names as string constants and maps each one to a platform
 * achievement id key. The static constructor fills the lookup table before the first use of any
 * static member other than the constants. GetAchievementId then reads that table and returns null
 * for any name without an entry. Every name constant declared here has exactly one entry.
 */
using System.Collections.Generic;

public static class Achievements
{
    #region Factions 6+12
    /// <summary>
    /// Each constant's value equals its own name. Callers pass these values to GetAchievementId,
    /// where the lookup uses the dictionary's default case-sensitive string comparison.
    /// </summary>
    public const string Favorite = "Favorite";
    public const string Mediator = "Mediator";
    public const string Tyrant = "Tyrant";
    public const string Visionary = "Visionary";
    public const string Righteous = "Righteous";
    public const string Straight = "Straight";
    public const string Oligarch = "Oligarch";
    public const string Militaristic = "Militaristic";
    public const string Freedom = "Freedom";
    public const string Risk = "Risk";
    public const string RichMan = "RichMan";
    public const string GoodBadCop = "GoodBadCop";
    public const string Overbudget = "Overbudget";
    public const string Unyielding = "Unyielding";
    public const string Monarch = "Monarch";
    public const string Anarchist = "Anarchist";
    public const string Patriot = "Patriot";
    public const string Fabulously = "Fabulously";
    public const string Conqueror = "Conqueror";
    public const string Brain = "Brain";
    public const string Performer = "Performer";
    public const string Adored = "Adored";
    public const string Castro = "Castro";
    public const string Untouchable = "Untouchable";
    public const string TrueLeader = "TrueLeader";
    public const string Victory = "Victory";
    public const string StoneWall = "StoneWall";
    public const string Punisher = "Punisher";
    public const string OilKing = "OilKing";
    public const string Armageddon = "Armageddon";
    public const string BlackGold = "BlackGold";
    public const string TexasTee = "TexasTee";
    public const string Invader = "Invader";
    public const string Willpower = "Willpower";
    #endregion

    /// <summary>
    /// These names sit outside the factions region but are mapped in the static constructor in the
    /// same way.
    /// </summary>
    public const string Manowner = "Manowner";
    public const string Journalist = "Journalist";
    public const string LuckyOne = "LuckyOne";
    public const string Researcher = "Researcher";
    
    public const string Leader = "Leader";
    public const string Starkeeper = "Starkeeper";
    public const string Commander = "Commander";
    public const string Backer = "Backer";

    /// <summary>
    /// Assigned once in the static constructor and only read afterwards.
    /// </summary>
    private static Dictionary<string, string> _achievementsIds;

    public static string GetAchievementId (string achievementName)
    {
        string id;
        // An unknown name yields null instead of an exception, so callers must check the result. A
        // null name, however, makes TryGetValue throw ArgumentNullException.
        return _achievementsIds.TryGetValue (achievementName, out id) ? id : null;

    }
    
    static Achievements ()
    {
        // Entries go into a local dictionary that is assigned to the field only after all of them
        // are added.
        var temp = new Dictionary<string, string> ();
        // Add throws on a repeated key. Inside a static constructor that surfaces as
        // TypeInitializationException and leaves the class unusable, so each name may appear only
        // once.
        temp.Add (Favorite, "ACHIEVEMENT_ID_FAVORITE");
        temp.Add (Mediator, "ACHIEVEMENT_ID_MEDIATOR");
        temp.Add (Tyrant, "ACHIEVEMENT_ID_TYRANT");
        temp.Add (Visionary, "ACHIEVEMENT_ID_VISIONARY");
        temp.Add (Righteous, "ACHIEVEMENT_ID_RIGHTEOUS");
        temp.Add (Straight, "ACHIEVEMENT_ID_STRAIGHT");
        temp.Add (Oligarch, "ACHIEVEMENT_ID_OLIGARCH");
        temp.Add (Militaristic, "ACHIEVEMENT_ID_MILITARISTIC");
        temp.Add (Freedom, "ACHIEVEMENT_ID_FREEDOM");
        temp.Add (Risk, "ACHIEVEMENT_ID_RISK");
        temp.Add (RichMan, "ACHIEVEMENT_ID_RICHMAN");
        temp.Add (GoodBadCop, "ACHIEVEMENT_ID_GOODBADCOP");
        temp.Add (Overbudget, "ACHIEVEMENT_ID_OVERBUDGET");
        temp.Add (Unyielding, "ACHIEVEMENT_ID_UNYIELDING");
        temp.Add (Monarch, "ACHIEVEMENT_ID_MONARCH");
        temp.Add (Anarchist, "ACHIEVEMENT_ID_ANARCHIST");
        temp.Add (Patriot, "ACHIEVEMENT_ID_PATRIOT");
        temp.Add (Fabulously, "ACHIEVEMENT_ID_FABULOUSLY");
        temp.Add (Conqueror, "ACHIEVEMENT_ID_CONQUEROR");
        temp.Add (Brain, "ACHIEVEMENT_ID_BRAIN");
        temp.Add (Performer, "ACHIEVEMENT_ID_PERFORMER");
        temp.Add (Adored, "ACHIEVEMENT_ID_ADORED");
        temp.Add (Castro, "ACHIEVEMENT_ID_CASTRO");
        temp.Add (Untouchable, "ACHIEVEMENT_ID_UNTOUCHABLE");
        temp.Add (TrueLeader, "ACHIEVEMENT_ID_TRUELEADER");
        temp.Add (Victory, "ACHIEVEMENT_ID_VICTORY");
        temp.Add (StoneWall, "ACHIEVEMENT_ID_STONEWALL");
        temp.Add (Punisher, "ACHIEVEMENT_ID_PUNISHER");
        temp.Add (OilKing, "ACHIEVEMENT_ID_OILKING");
        temp.Add (Armageddon, "ACHIEVEMENT_ID_ARMAGEDDON");
        temp.Add (BlackGold, "ACHIEVEMENT_ID_BLACKGOLD");
        temp.Add (TexasTee, "ACHIEVEMENT_ID_TEXASTEE");
        temp.Add (Invader, "ACHIEVEMENT_ID_INVADER");
        temp.Add (Willpower, "ACHIEVEMENT_ID_WILLPOWER");
        temp.Add (Manowner, "ACHIEVEMENT_ID_MANOWNER");
        temp.Add (Journalist, "ACHIEVEMENT_ID_JOURNALIST");
        temp.Add (LuckyOne, "ACHIEVEMENT_ID_LUCKYONE");
        temp.Add (Researcher, "ACHIEVEMENT_ID_RESEARCHER");
        temp.Add (Leader, "ACHIEVEMENT_ID_LEADER");
        temp.Add (Starkeeper, "ACHIEVEMENT_ID_STARKEEPER");
        temp.Add (Commander, "ACHIEVEMENT_ID_COMMANDER");
        temp.Add (Backer, "ACHIEVEMENT_ID_BACKER");
        // Until this line runs the field is null. Publishing the finished table here means
        // GetAchievementId never sees a partly filled one.
        _achievementsIds = temp;
    }
}
