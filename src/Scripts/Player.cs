/*
 * Keeps the player's progress, settings, statistics and tutorial state as keyed values in a
 * DataTree, and loads and saves that tree from storage under a fixed name. Most properties read a
 * value from DataRoot with a default and write it back while setting the protected dirty flag, and
 * some also cache it in a field so later reads skip the tree. SaveToFile writes only for the
 * instance held by RealPlayer, only after LoadFromFile has run, and only when something changed or
 * saving is forced. Some setters also feed achievement progress or raise events.
 */
using System;
using System.Text;
using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Not sealed and has a public implicit constructor, so other instances can exist beside the
    /// shared one; only the instance stored in _instance passes IsRealPlayer, and every other
    /// instance treats SaveToFile and LoadFromFile as no-ops.
    /// </summary>
    public class Player
    {
        #region Singleton

        /// <summary>
        /// Storage name passed to both StorageOld.Save and StorageOld.Load, so saving and loading
        /// always use this name whatever filename argument is given.
        /// </summary>
        public const string FILE_NAME = "player";

        /// <summary>
        /// The shared instance; IsRealPlayer compares against it by reference, so replacing it
        /// changes which object is allowed to save and load.
        /// </summary>
        private static Player _instance;

        /// <summary>
        /// Creates the instance lazily on first read; this is not guarded by a lock, so two threads
        /// reading it at once could each create an instance.
        /// </summary>
        public static Player RealPlayer
        {
            get
            {
                if (_instance == null) {
                    _instance = new Player();
                }

                return _instance;
            }
            // Assigning null makes the next read create a fresh, unloaded Player, and that new
            // player cannot save until LoadFromFile has run on it.
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Reference equality, so an instance with identical data still counts as not real unless
        /// it is the exact object held in _instance.
        /// </summary>
        public bool IsRealPlayer {
            get { return object.ReferenceEquals(this, _instance); }
        }

        /// <summary>
        /// Set only by LoadFromFile; until then SaveToFile returns early, so an empty tree is never
        /// written over existing saved data.
        /// </summary>
        private bool _isLoaded = false;

        #endregion

        /// <summary>
        /// Sticky change marker: setters OR into it or set it, and only SaveToFile and LoadFromFile
        /// clear it. Setters that write only "if (dirty)" therefore write even an unchanged value
        /// once any other change is pending.
        /// </summary>
        protected bool dirty = false;

        /// <summary>
        /// A plain public field kept outside DataRoot, so it is not saved or loaded with the rest
        /// of the player data.
        /// </summary>
        public bool IsActiveConsul = false;

        /// <summary>
        /// Lazy caches for the properties below: null means "not yet read from DataRoot". Once
        /// filled they are not reset by LoadFromFile, so a value read before loading stays in use
        /// after the load.
        /// </summary>
        private string _fbAccessToken;
        private bool? _simpleGraphic;
        private string _language;
        private int? _homeInvasionTutorialStep = null;
        private bool? _mapTutorialEnabled = null;
        private bool? _regionWarningTutorialEnabled = null;
        private int? _audienceTutorialStep = null;
        private bool? _redCrossesTutorialEnabled = null;
        private bool? _greenCrossesTutorialEnabled = null;
        private bool? _constructionTutorialEnabled = null;
        private bool? _securityTutorialEnabled = null;
        private bool? _mayorTutorialEnabled = null;
        private bool? _cataclysmTutorialEnabled = null;
        private bool? _epidemicTutorialEnabled = null;
        private bool? _questsTutorialEnabled = null;
        private bool? _needJailTutorialEnabled = null;
        private bool? _factionJailedTutorialEnabled = null;
        private bool? _rebellionTutorialEnabled = null;
        private bool? _attemptTutorialEnabled = null;
        private bool? _autobattleTutorialEnabled = null;
        private bool? _wonWarTutorialEnabled = null;
        private bool? _lostWarTutorialEnabled = null;
        private int? _warTutorialStep = null;
        private bool? _brokersBoardTutorialEnabled = null;



        /// <summary>
        /// Runs only on the real player, after a load, and when dirty is set or force is true;
        /// otherwise it returns without saving anything.
        /// </summary>
        public void SaveToFile(string filename = null, bool force = false)
        {
            if (!IsRealPlayer) return;

            if (!_isLoaded)
                return;

            // force skips only this change check, not the real-player and loaded checks above it.
            if (!dirty && !force)
                return;

            // Quest progress is saved first, before the player tree is written and dirty is
            // cleared.
            QuestManager.Instance.SaveProgress();

            // Writes the whole tree; dirty is cleared only after this call returns, so if Save
            // throws the change stays pending and a later call tries again.
            StorageOld.Save(_dataRoot, FILE_NAME);
            dirty = false;
        }

        /// <summary>
        /// Fills the tree from storage and marks the player as loaded; it must run once before any
        /// SaveToFile call can do anything.
        /// </summary>
        public void LoadFromFile(string filename = null)
        {
            if (!IsRealPlayer)
                return;

            // When the file is missing or loading throws, both handlers clear the tree, so every
            // property falls back to its default instead of keeping partly loaded data.
            StorageOld.Load(_dataRoot, FILE_NAME,
                (e) => { _dataRoot.Clear(); }, //not exist
                (e) => { _dataRoot.Clear(); }); //exception

            // Set whatever the outcome of the load, so a failed load still allows later saves,
            // which then write the cleared tree with defaults.
            _isLoaded = true;
            dirty = false;
        }

        /// <summary>
        /// Single root holding all keys below; the dotted key strings are lookup paths into it, so
        /// renaming a key makes previously saved values unreachable and the getter returns its
        /// default instead.
        /// </summary>
        private DataTree _dataRoot = new DataTree();
        public DataTreeNode DataRoot
        {
            get { return _dataRoot; }
        }

        /// <summary>
        /// Stored as its int value, so reordering or inserting members changes how saved states are
        /// read back.
        /// </summary>
        public enum SessionState
        {
            MainMenu,
            Campaign,
            Scenario
        }

        /// <summary>
        /// Reads the stored int with MainMenu as default and casts it without checking, so an
        /// out-of-range saved number yields an undefined enum value.
        /// </summary>
        public SessionState CurrentState
        {
            get
            {
                return (SessionState)(DataRoot.GetInt32("Session.State", (int)SessionState.MainMenu));
            }
            set
            {
                dirty = true;
                DataRoot.SetInt32("Session.State", (int)value, true);
            }
        }

        /// <summary>
        /// Defaults to true when nothing is stored, and the setter marks dirty on every assignment,
        /// even an unchanged value.
        /// </summary>
        public bool ScenariosUnlockAnimation
        {
            get
            {
                return DataRoot.GetBoolean("Scenarios.Unlock", true);
            }
            set
            {
                DataRoot.SetBoolean("Scenarios.Unlock", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// -1 is the "not yet read" sentinel, so a stored or assigned coin count of -1 is looked up
        /// again on every read.
        /// </summary>
        private int _starCoins = -1;

        /// <summary>
        /// Cached wrapper over "Player.Coins" with GameConst.STARTING_COINS as default; the setter
        /// also announces changes through a CoinsChangedEvent.
        /// </summary>
        public int StarCoins
        {
            get
            {
                if(_starCoins == -1)
                {
                    _starCoins = DataRoot.GetInt32("Player.Coins", GameConst.STARTING_COINS);
                }

                return _starCoins;
            }
            set
            {
                // Compares against the cache, which is still -1 if the getter was never used; so
                // the first set after loading marks dirty even when the stored coins equal the new
                // value.
                dirty |= !(_starCoins == value);

                if(dirty)
                {
                    // Raised before the cache and tree are updated, so a handler that reads
                    // StarCoins during the event still sees the old amount.
                    Events.Instance.Raise(new CoinsChangedEvent(value));
                    _starCoins = value;
                    DataRoot.SetInt32("Player.Coins", value, true);
                }
            }
        }

        /// <summary>
        /// Same -1 sentinel scheme as _starCoins, holding the raw stored value without the tutorial
        /// bonus added by the getter.
        /// </summary>
        private int _consul = -1;

        /// <summary>
        /// Cached over "Player.Consul" with GameConst.STARTING_CONSUL as default; the getter shows
        /// one extra point during audience tutorial step 1 that is never stored.
        /// </summary>
        public int Consul
        {
            get
            {
                if(_consul == -1)
                {
                    _consul = DataRoot.GetInt32("Player.Consul", GameConst.STARTING_CONSUL);
                }

                // Display bonus only: with a stored 3 and AudienceTutorialStep at 1 the getter
                // returns 4, while _consul and the tree keep 3.
                if(AudienceTutorialStep == 1)
                    return _consul + 1;

                return _consul;
            }
            set
            {
                // Compares the raw cached value, not the getter result, so during tutorial step 1
                // setting Consul to what the getter returns counts as a change.
                dirty |= !(_consul == value);

                if(dirty)
                {
                    Events.Instance.Raise(new ConsulChangedEvent(value));
                    _consul = value;
                    DataRoot.SetInt32("Player.Consul", value, true);
                }
                else if(AudienceTutorialStep == 1)
                {
                    // When nothing is dirty during tutorial step 1 the event still fires so
                    // listeners refresh, but neither the cache nor the tree is changed.
                    Events.Instance.Raise(new ConsulChangedEvent(value));
                }
            }
        }

        #region Settings

        /// <summary>
        /// Cached string; a null cache means "not read yet", so when nothing is stored the tree is
        /// queried again on each read.
        /// </summary>
        public string FbAccessToken
        {
            get
            {
                if (_fbAccessToken == null) {
                    _fbAccessToken = DataRoot.GetString("Player.FbAccessToken", null);
                }
                return _fbAccessToken;
            }
            set
            {
                dirty = true;
                _fbAccessToken = value;
                DataRoot.SetString("Player.FbAccessToken", value, true);
            }
        }

        /// <summary>
        /// Nullable cache filled from the tree on first read, default false; the setter updates
        /// cache and tree together and marks dirty every time.
        /// </summary>
        public bool SimpleGraphic {
            get {
                if (!_simpleGraphic.HasValue) {
                    _simpleGraphic = DataRoot.GetBoolean("Player.SimpleGraphic", false);
                }
                return _simpleGraphic.Value;
            }
            set {
                dirty = true;
                _simpleGraphic = value;
                DataRoot.SetBoolean("Player.SimpleGraphic", value, true);
            }
        }

        #endregion

        #region Stats

        /// <summary>
        /// This and the following counters read straight from the tree on each access without a
        /// cache, and their setters mark dirty on every assignment.
        /// </summary>
        public int CardPacks {
            get {
                return DataRoot.GetInt32("Player.CardPacks", 0);
            }
            set {
                DataRoot.SetInt32("Player.CardPacks", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Defaults to true, so a fresh or cleared tree reports a first login until false is
        /// stored.
        /// </summary>
        public bool FBFirstLogin {
            get {
                return DataRoot.GetBoolean("Stats.FBFirstLogin",true);
            }
            set {
                DataRoot.SetBoolean("Stats.FBFirstLogin", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Running total that also drives two achievements by the change in value.
        /// </summary>
        public int TotalMoneyIncome
        {
            get { return DataRoot.GetInt32("Stats.TotalMoneyIncome", 0); }
            set
            {
                // The amount is computed from the value still stored, which is why both calls come
                // before SetInt32: from 100 to 150 each achievement gets 50. Setting a smaller
                // value passes a negative amount.
                AchievementProgress.IncreaseBy("RichMan", value - TotalMoneyIncome);
                AchievementProgress.IncreaseBy("Fabulously", value - TotalMoneyIncome);

                DataRoot.SetInt32("Stats.TotalMoneyIncome", value, true);
                dirty = true;
            }
        }

        public int TotalTurns
        {
            get { return DataRoot.GetInt32("Stats.Turns", 0); }
            set
            {
                DataRoot.SetInt32("Stats.Turns", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Per-key audience count under a key built from the given string; an unseen key reads 0.
        /// </summary>
        public int GetAudienceCount(string key)
        {
            return DataRoot.GetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", key), 0);
        }

        /// <summary>
        /// Keeps AllAudienceCount equal to the running sum of the per-key counts by applying only
        /// the difference.
        /// </summary>
        public void SetAudienceCount(string key, int value)
        {
            // Must read the old per-key count before it is overwritten: with a total of 10 and
            // this key at 3, setting 5 gives 10 - 3 + 5 = 12.
            AllAudienceCount = AllAudienceCount - GetAudienceCount(key) + value;
            DataRoot.SetInt32(string.Format("Stats.Factions.Instance.{0}.AudienceCount", key), value, true);
            dirty = true;
        }

        /// <summary>
        /// Also written directly by SetAudienceCount, so assigning it elsewhere breaks its match
        /// with the per-key counts.
        /// </summary>
        public int AllAudienceCount {
            get {
                return DataRoot.GetInt32("Stats.AllAudience", 0);
            }
            set {
                DataRoot.SetInt32("Stats.AllAudience", value, true);
                dirty = true;
            }
        }

        public int TotalJails {
            get {
                return DataRoot.GetInt32("Stats.TotalJails", 0);
            }
            set {
                DataRoot.SetInt32("Stats.TotalJails", value, true);
                dirty = true;
            }
        }

        public int YesAnswers
        {
            get { return DataRoot.GetInt32("Stats.YesAnswers", 0); }
            set
            {
                DataRoot.SetInt32("Stats.YesAnswers", value, true);
                dirty = true;
            }
        }

        public int NoAnswers
        {
            get { return DataRoot.GetInt32("Stats.NoAnswers", 0); }
            set
            {
                // Adds 1 on every assignment, whatever the new value or its difference from the
                // stored one, so this setter should be used only to count a single new answer.
                AchievementProgress.IncreaseBy("Unyielding", 1);

                DataRoot.SetInt32("Stats.NoAnswers", value, true);
                dirty = true;
            }
        }

        public int FactionIncome
        {
            get { return DataRoot.GetInt32("Stats.FactionIncome", 0); }
            set
            {
                DataRoot.SetInt32("Stats.FactionIncome", value, true);
                dirty = true;
            }
        }

        public int SecurityHired
        {
            get { return DataRoot.GetInt32("Stats.SecurityHired", 0); }
            set
            {
                DataRoot.SetInt32("Stats.SecurityHired", value, true);
                dirty = true;
            }
        }
        public int PopularPassionsAccepted
        {
            get { return DataRoot.GetInt32("Stats.PopularPassionsAccepted", 0); }
            set
            {
                DataRoot.SetInt32("Stats.PopularPassionsAccepted", value, true);
                dirty = true;
            }
        }

        public int RevoltsCrushed {
            get {
                return DataRoot.GetInt32("Stats.RevoltsCrushed", 0);
            }
            set {
                // Like NoAnswers, counts one achievement step per assignment rather than using the
                // difference in value.
                AchievementProgress.IncreaseBy("Victory", 1);

                DataRoot.SetInt32("Stats.RevoltsCrushed", value, true);
                dirty = true;
            }
        }

        public int Plagues {
            get {
                return DataRoot.GetInt32("Stats.Plagues", 0);
            }
            set {
                DataRoot.SetInt32("Stats.Plagues", value, true);
                dirty = true;
            }
        }

        public int Cataclysms {
            get {
                return DataRoot.GetInt32("Stats.Cataclysms", 0);
            }
            set {
                DataRoot.SetInt32("Stats.Cataclysms", value, true);
                dirty = true;
            }
        }

        public int OilDerricks {
            get {
                return DataRoot.GetInt32("Stats.OilDerricks", 0);
            }
            set {
                DataRoot.SetInt32("Stats.OilDerricks", value, true);
                dirty = true;
            }
        }

        public int OilDerricksOuter {
            get {
                return DataRoot.GetInt32("Stats.OilDerricksOuter", 0);
            }
            set {
                DataRoot.SetInt32("Stats.OilDerricksOuter", value, true);
                dirty = true;
            }
        }

        public int MoneyFromOil {
            get {
                return DataRoot.GetInt32("Stats.MoneyFromOil", 0);
            }
            set {
                // Passes the difference from the stored amount, so it is evaluated before the new
                // value is written: from 20 to 35 adds 15.
                AchievementProgress.IncreaseBy("TexasTee", value - MoneyFromOil);
                DataRoot.SetInt32("Stats.MoneyFromOil", value, true);
                dirty = true;
            }
        }

        public int Banks {
            get {
                return DataRoot.GetInt32("Stats.Banks", 0);
            }
            set {
                DataRoot.SetInt32("Stats.Banks", value, true);
                dirty = true;
            }
        }

        public int BanksOuter {
            get {
                return DataRoot.GetInt32("Stats.BanksOuter", 0);
            }
            set {
                DataRoot.SetInt32("Stats.BanksOuter", value, true);
                dirty = true;
            }
        }

        public int Agitprops
        {
            get
            {
                return DataRoot.GetInt32("Stats.Agitprops", 0);
            }
            set
            {
                DataRoot.SetInt32("Stats.Agitprops", value, true);
                dirty = true;
            }
        }

        public int AgitpropsOuter
        {
            get
            {
                return DataRoot.GetInt32("Stats.AgitpropsOuter", 0);
            }
            set
            {
                DataRoot.SetInt32("Stats.AgitpropsOuter", value, true);
                dirty = true;
            }
        }

        public int Jails {
            get {
                return DataRoot.GetInt32("Stats.Jails", 0);
            }
            set {
                DataRoot.SetInt32("Stats.Jails", value, true);
                dirty = true;
            }
        }

        public int JailsOuter {
            get {
                return DataRoot.GetInt32("Stats.JailsOuter", 0);
            }
            set {
                DataRoot.SetInt32("Stats.JailsOuter", value, true);
                dirty = true;
            }
        }

        public int MayorsHired {
            get { return DataRoot.GetInt32("Stats.MayorsHired", 0); }
            set
            {
                DataRoot.SetInt32("Stats.MayorsHired", value, true);
                dirty = true;
            }
        }

        public int RegionsLeaved {
            get {
                return DataRoot.GetInt32("Stats.RegionsLeaved", 0);
            }
            set {
                DataRoot.SetInt32("Stats.RegionsLeaved", value, true);
                dirty = true;
            }
        }

        public int RegionsInvaded {
            get {
                return DataRoot.GetInt32("Stats.RegionsInvaded", 0);
            }
            set {
                DataRoot.SetInt32("Stats.RegionsInvaded", value, true);
                dirty = true;
            }
        }

        public int CardBattlesWon {
            get {
                return DataRoot.GetInt32("Stats.CardBattlesWon", 0);
            }
            set {
                // Counts one achievement step per assignment regardless of the value written.
                AchievementProgress.IncreaseBy("LuckyOne", 1);

                DataRoot.SetInt32("Stats.CardBattlesWon", value, true);
                dirty = true;
            }
        }

        public int CardBattles {
            get {
                return DataRoot.GetInt32("Stats.CardBattles", 0);
            }
            set {
                DataRoot.SetInt32("Stats.CardBattles", value, true);
                dirty = true;
            }
        }

        public int DamageDealtToHeroes {
            get {
                return DataRoot.GetInt32("Stats.DamageDealtToHeroes", 0);
            }
            set {
                DataRoot.SetInt32("Stats.DamageDealtToHeroes", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Unlike the other counters this defaults to 1 when nothing is stored.
        /// </summary>
        public int BestInvasion {
            get {
                return DataRoot.GetInt32("Stats.BestInvasion", 1);
            }
            set {
                DataRoot.SetInt32("Stats.BestInvasion", value, true);
                dirty = true;
            }
        }

        public int LongestRule {
            get {
                return DataRoot.GetInt32("Stats.LongestRule", 0);
            }
            set {
                DataRoot.SetInt32("Stats.LongestRule", value, true);
                dirty = true;
            }
        }

        #endregion

        #region Broker

        public int BrokerLevel
        {
            get
            {
                return DataRoot.GetInt32("Broker.Level", 0);
            }
            set
            {
                DataRoot.SetInt32("Broker.Level", value, true);
                dirty = true;
            }
        }

        public int BrokerIncome
        {
            get
            {
                return DataRoot.GetInt32("Broker.Income", 0);
            }
            set
            {
                DataRoot.SetInt32("Broker.Income", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Stored as DateTime ticks; -1 in the tree means "never recorded".
        /// </summary>
        public DateTime BrokerLastUse
        {
            get
            {
                long ticks = DataRoot.GetInt64("Broker.LastUse", -1);
                if (ticks == -1)
                {
                    ticks = DateTime.UtcNow.Ticks;
                    // On first read the current UTC time is stored through the setter, which marks
                    // dirty, so this getter can change saved data; that moment becomes the
                    // recorded last use.
                    return BrokerLastUse = new DateTime(ticks);
                }
                // The stored ticks carry no DateTimeKind, so the returned value has Kind
                // Unspecified even though it was taken from UtcNow.
                return new DateTime(ticks);
            }
            set
            {
                DataRoot.SetInt64("Broker.LastUse", value.Ticks, true);
                dirty = true;
            }
        }

        #endregion

        #region Statistics

        public int TotalMoneySpend
        {
            get { return DataRoot.GetInt32("Stats.MoneySpend", 0); }
            set
            {
                // Computed from the value still stored, before it is overwritten: from 40 to 70
                // adds 30 to the achievement.
                AchievementProgress.IncreaseBy("Overbudget", value - TotalMoneySpend);

                DataRoot.SetInt32("Stats.MoneySpend", value, true);
                dirty = true;
            }
        }

        public int ConsulUsed
        {
            get { return DataRoot.GetInt32("Stats.ConsulUsed", 0); }
            set
            {
                DataRoot.SetInt32("Stats.ConsulUsed", value, true);
                dirty = true;
            }
        }

        public int PopularPassionsDeclined
        {
            get { return DataRoot.GetInt32("Stats.PopularPassionsDeclined", 0); }
            set
            {
                DataRoot.SetInt32("Stats.PopularPassionsDeclined", value, true);
                dirty = true;
            }
        }

        public int Revolutions
        {
            get { return DataRoot.GetInt32("Stats.Revolutions", 0); }
            set
            {
                DataRoot.SetInt32("Stats.Revolutions", value, true);
                dirty = true;
            }
        }

        public int TotalBribes
        {
            get { return DataRoot.GetInt32("Stats.TotalBribes", 0); }
            set
            {
                DataRoot.SetInt32("Stats.TotalBribes", value, true);
                dirty = true;
            }
        }

        public int RevoltsSucceded
        {
            get { return DataRoot.GetInt32("Stats.RevoltsSucceded", 0); }
            set
            {
                DataRoot.SetInt32("Stats.RevoltsSucceded", value, true);
                dirty = true;
            }
        }

        public int SecurityKilled
        {
            get { return DataRoot.GetInt32("Stats.SecurityKilled", 0); }
            set
            {
                DataRoot.SetInt32("Stats.SecurityKilled", value, true);
                dirty = true;
            }
        }

        #endregion

        #region Flags

        public bool IsNoAdsPurchased
        {
            get { return DataRoot.GetBoolean("IAP.NoAds", false); }
            set
            {
                DataRoot.SetBoolean("IAP.NoAds", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// This flag and the two after it keep the stored value while nothing is dirty and the new
        /// value equals it; once dirty is set by any change they write even an equal value.
        /// </summary>
        public bool IsApplicationRated
        {
            get { return DataRoot.GetBoolean("Game.IsRated", false); }
            set
            {
                dirty |= IsApplicationRated != value;
                if (dirty)
                {
                    DataRoot.SetBoolean("Game.IsRated", value, true);
                }
            }
        }

        public bool IsApplicationLiked
        {
            get { return DataRoot.GetBoolean("Game.IsLiked", false); }
            set
            {
                dirty |= IsApplicationLiked != value;
                if (dirty)
                {
                    DataRoot.SetBoolean("Game.IsLiked", value, true);
                }
            }
        }

        public bool IsMovedToFullVersion
        {
            get { return DataRoot.GetBoolean("Game.IsMovedToFullVersion", false); }
            set
            {
                dirty |= IsMovedToFullVersion != value;
                if (dirty)
                {
                    DataRoot.SetBoolean("Game.IsMovedToFullVersion", value, true);
                }
            }
        }

        public int EndSessionDialogIndex
        {
            get { return DataRoot.GetInt32("Game.EndSessionDialogIndex", 0); }
            set
            {
                dirty = true;
                DataRoot.SetInt32("Game.EndSessionDialogIndex", value, true);
            }
        }

        /// <summary>
        /// Defaults to zero ticks, which is DateTime.MinValue, when no time has been stored.
        /// </summary>
        public DateTime TokensOfferTimeStamp
        {
            get
            {
                long ticks = DataRoot.GetInt64("Player.TokensOfferTimeStamp", 0);
                return new DateTime(ticks);
            }
            set
            {
                DataRoot.SetInt64("Player.TokensOfferTimeStamp", value.Ticks, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Chooses a language on first use and stores it, so later reads are stable even if the
        /// device language changes.
        /// </summary>
        public string Language
        {
            get
            {
                if (_language == null)
                {
                    _language = DataRoot.GetString("Game.Language", null);

                    // Only when no language is stored: a Russian system language picks "ru",
                    // anything else "en", and the choice is written and marked dirty right away.
                    if (_language == null)
                    {
                        if (Application.systemLanguage == SystemLanguage.Russian)
                        {
                            _language = "ru";
                        }
                        else
                        {
                            _language = "en";
                        }
                        dirty = true;
                        DataRoot.SetString("Game.Language", _language, true);
                    }
                }

                return _language;
            }
            set
            {
                // Compares against the cache, which may still be null if the getter was never
                // read, so the first set counts as a change then.
                dirty |= _language != value;
                if (dirty)
                {
                    _language = value;
                    DataRoot.SetString("Game.Language", value, true);
                }
            }
        }

        /// <summary>
        /// Zero means "not stored": the first read records the current UTC ticks and marks dirty,
        /// and later reads return that same stored value.
        /// </summary>
        public long FirstStartTimeStamp
        {
            get
            {
                long res = DataRoot.GetInt64("Player.FirstStartTimeStamp", 0);
                if (res == 0)
                {
                    res = DateTime.UtcNow.Ticks;
                    DataRoot.SetInt64("Player.FirstStartTimeStamp", res, true);
                    dirty = true;
                }
                return res;
            }
        }

        /// <summary>
        /// Ticks kept as a plain long; the setter stores whatever value it is given and marks dirty
        /// every time.
        /// </summary>
        public long InGameTicks
        {
            get { return DataRoot.GetInt64("Player.InGameTicks", 0); }
            set
            {
                DataRoot.SetInt64("Player.InGameTicks", value, true);
                dirty = true;
            }
        }

        #endregion

        #region Sound

        /// <summary>
        /// Defaults to true; like the flags above it writes only when it differs from the stored
        /// value or a change is already pending.
        /// </summary>
        public bool MusicEnabled
        {
            get { return DataRoot.GetBoolean("Player.MusicEnabled", true); }
            set
            {
                dirty |= MusicEnabled != value;
                if (dirty)
                {
                    DataRoot.SetBoolean("Player.MusicEnabled", value, true);
                }
            }
        }

        /// <summary>
        /// Reads and writes its own key string, so stored sound settings are found only under that
        /// exact key.
        /// </summary>
        public bool SfxEnabled
        {
            get { return DataRoot.GetBoolean("Player.SxfEnabled", true); }
            set
            {
                dirty |= SfxEnabled != value;
                if (dirty)
                {
                    DataRoot.SetBoolean("Player.SxfEnabled", value, true);
                }
            }
        }

        #endregion

        #region Scenarios

        /// <summary>
        /// Per-scenario flag keyed by the scenario Id; passing false records it as not bought.
        /// </summary>
        public void SaveScenarioBought(Scenario s, bool isBought = true)
        {
            DataRoot.SetBoolean(string.Format("Scenario.{0}.Bought", s.Id), isBought, true);
            dirty = true;
        }

        public bool IsScenarioBought(Scenario s)
        {
            // Scenarios with Id zero or below count as bought unless a stored false says
            // otherwise; positive Ids default to not bought.
            return DataRoot.GetBoolean(string.Format("Scenario.{0}.Bought", s.Id), s.Id <= 0 ? true : false);
        }

        public void SaveScenarioCompleded(Scenario s, bool isCompleted = true)
        {
            DataRoot.SetBoolean(string.Format("Scenario.{0}.Completed", s.Id), isCompleted, true);
            dirty = true;
        }

        public bool IsScenarioCompleted(Scenario s)
        {
            return DataRoot.GetBoolean(string.Format("Scenario.{0}.Completed", s.Id), false);
        }

        #endregion

        #region Cards

        /// <summary>
        /// Keys use the numeric card type, so all CardData sharing a Type share one stored level.
        /// </summary>
        public void SaveCardLevel(CardData card, int val)
        {
            DataRoot.SetInt32(string.Format("Cards.{0}.Lvl", (int)card.Type), val, true);
            dirty = true;
        }

        public int LoadCardLevel(CardData card)
        {
            // Cards available from the start or marked as tokens default to level 1, all others to
            // 0 until a level is saved.
            return DataRoot.GetInt32(string.Format("Cards.{0}.Lvl", (int)card.Type), (card.AvailableOnStart || card.IsToken) ? 1 : 0);
        }

        /// <summary>
        /// Stores the collected count under the same per-type scheme as the level.
        /// </summary>
        public void SaveCardCollected(CardData card, int val)
        {
            DataRoot.SetInt32(string.Format("Cards.{0}.Count", (int)card.Type), val, true);
            dirty = true;
        }

        public int LoadCardCollected(CardData card)
        {
            return DataRoot.GetInt32(string.Format("Cards.{0}.Count", (int)card.Type), 0);
        }

        #endregion

        #region Avatar

        /// <summary>
        /// Avatar parts default to 2, 25, 0 and 0 when nothing is stored, and each setter follows
        /// the compare-then-write pattern used by the flags.
        /// </summary>
        public int AvatarTop
        {
            get { return DataRoot.GetInt32("Avatar.Top", 2); }
            set
            {
                dirty |= AvatarTop != value;
                if (dirty)
                {
                    DataRoot.SetInt32("Avatar.Top", value, true);
                }
            }
        }

        public int AvatarCenter
        {
            get { return DataRoot.GetInt32("Avatar.Center", 25); }
            set
            {
                dirty |= AvatarCenter != value;
                if (dirty)
                {
                    DataRoot.SetInt32("Avatar.Center", value, true);
                }
            }
        }

        public int AvatarBottom
        {
            get { return DataRoot.GetInt32("Avatar.Bottom", 0); }
            set
            {
                dirty |= AvatarBottom != value;
                if (dirty)
                {
                    DataRoot.SetInt32("Avatar.Bottom", value, true);
                }
            }
        }

        public int AvatarSkinColor
        {
            get { return DataRoot.GetInt32("Avatar.SkinColor", 0); }
            set
            {
                dirty |= AvatarSkinColor != value;
                if (dirty)
                {
                    DataRoot.SetInt32("Avatar.SkinColor", value, true);
                }
            }
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// Turns off every tutorial switch it sets, and marks the uncle's money as already used.
        /// </summary>
        public void SkipTutorial()
        {
            HomeInvasionTutorialEnabled = false;
            MapTutorialEnabled = false;
            RegionWarningTutorialEnabled = false;
            // 10 sits above the step-2 threshold used by MainTutorialEnabled, so once the map
            // tutorial is off the main tutorial reads as finished.
            AudienceTutorialStep = 10;
            RedCrossesTutorialEnabled = false;
            GreenCrossesTutorialEnabled = false;
            ConstructionTutorialEnabled = false;
            SecurityTutorialEnabled = false;
            MayorTutorialEnabled = false;
            CataclysmTutorialEnabled = false;
            EpidemicTutorialEnabled = false;
            QuestsTutorialEnabled = false;
            NeedJailTutorialEnabled = false;
            FactionJailedTutorialEnabled = false;
            RebellionTutorialEnabled = false;
            AttemptTutorialEnabled = false;
            WonWarTutorialEnabled = false;
            LostWarTutorialEnabled = false;
            BrokersBoardTutorialEnabled = false;
            WarTutorialEnabled = false;
            AutobattleTutorialEnabled = false;
            UnclesMoneyUsed = true;
        }

        /// <summary>
        /// Turns the same tutorial switches back on and resets the audience step to 0.
        /// </summary>
        public void ResetTutorial()
        {
            // Enabling through WarTutorialEnabled returns early if the war tutorial is already
            // enabled, so a player part-way through, for example at step 3, keeps step 3 rather
            // than returning to 0; HomeInvasionTutorialEnabled behaves the same way.
            WarTutorialEnabled = true;
            HomeInvasionTutorialEnabled = true;
            MapTutorialEnabled = true;
            RegionWarningTutorialEnabled = true;
            AudienceTutorialStep = 0;
            RedCrossesTutorialEnabled = true;
            GreenCrossesTutorialEnabled = true;
            ConstructionTutorialEnabled = true;
            SecurityTutorialEnabled = true;
            MayorTutorialEnabled = true;
            CataclysmTutorialEnabled = true;
            EpidemicTutorialEnabled = true;
            QuestsTutorialEnabled = true;
            NeedJailTutorialEnabled = true;
            FactionJailedTutorialEnabled = true;
            RebellionTutorialEnabled = true;
            AttemptTutorialEnabled = true;
            WonWarTutorialEnabled = true;
            LostWarTutorialEnabled = true;
            BrokersBoardTutorialEnabled = true;
            AutobattleTutorialEnabled = true;
            UnclesMoneyUsed = false;
        }

        /// <summary>
        /// True while the map tutorial is on or the audience step is 0 or 1; with the map off and
        /// step 2 or more it is false.
        /// </summary>
        public bool MainTutorialEnabled
        {
            get
            {
                return MapTutorialEnabled || AudienceTutorialStep < 2;
            }
        }

        /// <summary>
        /// Cached step counter; negative values mean the home invasion tutorial is off, as
        /// HomeInvasionTutorialEnabled reads it.
        /// </summary>
        public int HomeInvasionTutorialStep
        {
            get
            {
                if (!_homeInvasionTutorialStep.HasValue)
                {
                    _homeInvasionTutorialStep = DataRoot.GetInt32("Player.Tutorial.HomeInvasionStep", 0);
                }

                return _homeInvasionTutorialStep.Value;
            }
            set
            {
                dirty |= HomeInvasionTutorialStep != value;

                if (dirty)
                {
                    _homeInvasionTutorialStep = value;
                    DataRoot.SetInt32("Player.Tutorial.HomeInvasionStep", value, true);
                }
            }
        }

        /// <summary>
        /// Derived from the step, not stored separately: any step of 0 or more counts as enabled.
        /// </summary>
        public bool HomeInvasionTutorialEnabled
        {
            get { return HomeInvasionTutorialStep >= 0; }
            set
            {
                // Returns early when nothing would change, so enabling an active tutorial keeps
                // its current step.
                if (HomeInvasionTutorialEnabled == value) return;

                // Disabling stores -1; enabling from -1 restarts at 0.
                HomeInvasionTutorialStep = value ? 0 : -1;
            }
        }

        /// <summary>
        /// Defaults to false; SkipTutorial sets it true and ResetTutorial sets it false.
        /// </summary>
        public bool UnclesMoneyUsed
        {
            get
            {
                return DataRoot.GetBoolean("NoMoney.FirstTime", false);
            }
            set
            {
                DataRoot.SetBoolean("NoMoney.FirstTime", value, true);
                dirty = true;
            }
        }

        /// <summary>
        /// Each tutorial switch from here on caches its stored value on first read with true as
        /// default, and its setter writes cache and tree only while dirty is set after the
        /// comparison.
        /// </summary>
        public bool MapTutorialEnabled
        {
            get
            {
                if (!_mapTutorialEnabled.HasValue)
                {
                    _mapTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Map", true);
                }

                return _mapTutorialEnabled.Value;
            }
            set
            {
                dirty |= MapTutorialEnabled != value;

                if (dirty)
                {
                    _mapTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Map", value, true);
                }
            }
        }

        public bool RegionWarningTutorialEnabled
        {
            get
            {
                if (!_regionWarningTutorialEnabled.HasValue)
                {
                    _regionWarningTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.RegionWarning", true);
                }

                return _regionWarningTutorialEnabled.Value;
            }
            set
            {
                dirty |= RegionWarningTutorialEnabled != value;

                if (dirty)
                {
                    _regionWarningTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.RegionWarning", value, true);
                }
            }
        }

        /// <summary>
        /// Stepped counter shared with Consul, which adds a bonus point while it equals 1, and with
        /// MainTutorialEnabled, which ends the main tutorial once it reaches 2 with the map
        /// tutorial off.
        /// </summary>
        public int AudienceTutorialStep
        {
            get
            {
                if (!_audienceTutorialStep.HasValue)
                {
                    _audienceTutorialStep = DataRoot.GetInt32("Player.Tutorial.Audience", 0);
                }

                return _audienceTutorialStep.Value;
            }
            set
            {
                dirty |= AudienceTutorialStep != value;

                if (dirty)
                {
                    _audienceTutorialStep = value;
                    DataRoot.SetInt32("Player.Tutorial.Audience", value, true);
                }
            }
        }

        public bool RedCrossesTutorialEnabled
        {
            get
            {
                if (!_redCrossesTutorialEnabled.HasValue)
                {
                    _redCrossesTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.RedCrosses", true);
                }

                return _redCrossesTutorialEnabled.Value;
            }
            set
            {
                dirty |= RedCrossesTutorialEnabled != value;

                if (dirty)
                {
                    _redCrossesTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.RedCrosses", value, true);
                }
            }
        }

        public bool GreenCrossesTutorialEnabled
        {
            get
            {
                if (!_greenCrossesTutorialEnabled.HasValue)
                {
                    _greenCrossesTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.GreenCrosses", true);
                }

                return _greenCrossesTutorialEnabled.Value;
            }
            set
            {
                dirty |= GreenCrossesTutorialEnabled != value;

                if (dirty)
                {
                    _greenCrossesTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.GreenCrosses", value, true);
                }
            }
        }

        public bool ConstructionTutorialEnabled
        {
            get
            {
                if (!_constructionTutorialEnabled.HasValue)
                {
                    _constructionTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Construction", true);
                }

                return _constructionTutorialEnabled.Value;
            }
            set
            {
                dirty |= ConstructionTutorialEnabled != value;

                if (dirty)
                {
                    _constructionTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Construction", value, true);
                }
            }
        }

        public bool SecurityTutorialEnabled
        {
            get
            {
                if (!_securityTutorialEnabled.HasValue)
                {
                    _securityTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Security", true);
                }

                return _securityTutorialEnabled.Value;
            }
            set
            {
                dirty |= SecurityTutorialEnabled != value;

                if (dirty)
                {
                    _securityTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Security", value, true);
                }
            }
        }

        public bool MayorTutorialEnabled
        {
            get
            {
                if (!_mayorTutorialEnabled.HasValue)
                {
                    _mayorTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Mayor", true);
                }

                return _mayorTutorialEnabled.Value;
            }
            set
            {
                dirty |= MayorTutorialEnabled != value;

                if (dirty)
                {
                    _mayorTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Mayor", value, true);
                }
            }
        }

        public bool CataclysmTutorialEnabled
        {
            get
            {
                if (!_cataclysmTutorialEnabled.HasValue)
                {
                    _cataclysmTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Cataclysm", true);
                }

                return _cataclysmTutorialEnabled.Value;
            }
            set
            {
                dirty |= CataclysmTutorialEnabled != value;

                if (dirty)
                {
                    _cataclysmTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Cataclysm", value, true);
                }
            }
        }

        public bool EpidemicTutorialEnabled
        {
            get
            {
                if (!_epidemicTutorialEnabled.HasValue)
                {
                    _epidemicTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Epidemic", true);
                }

                return _epidemicTutorialEnabled.Value;
            }
            set
            {
                dirty |= EpidemicTutorialEnabled != value;

                if (dirty)
                {
                    _epidemicTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Epidemic", value, true);
                }
            }
        }

        public bool QuestsTutorialEnabled
        {
            get
            {
                if (!_questsTutorialEnabled.HasValue)
                {
                    _questsTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Quests", true);
                }

                return _questsTutorialEnabled.Value;
            }
            set
            {
                dirty |= QuestsTutorialEnabled != value;

                if (dirty)
                {
                    _questsTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Quests", value, true);
                }
            }
        }

        public bool NeedJailTutorialEnabled
        {
            get
            {
                if (!_needJailTutorialEnabled.HasValue)
                {
                    _needJailTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.NeedJail", true);
                }

                return _needJailTutorialEnabled.Value;
            }
            set
            {
                dirty |= NeedJailTutorialEnabled != value;

                if (dirty)
                {
                    _needJailTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.NeedJail", value, true);
                }
            }
        }

        public bool FactionJailedTutorialEnabled
        {
            get
            {
                if (!_factionJailedTutorialEnabled.HasValue)
                {
                    _factionJailedTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.FactionJailed", true);
                }

                return _factionJailedTutorialEnabled.Value;
            }
            set
            {
                dirty |= FactionJailedTutorialEnabled != value;

                if (dirty)
                {
                    _factionJailedTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.FactionJailed", value, true);
                }
            }
        }

        public bool RebellionTutorialEnabled
        {
            get
            {
                if (!_rebellionTutorialEnabled.HasValue)
                {
                    _rebellionTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Rebellion", true);
                }

                return _rebellionTutorialEnabled.Value;
            }
            set
            {
                dirty |= RebellionTutorialEnabled != value;

                if (dirty)
                {
                    _rebellionTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Rebellion", value, true);
                }
            }
        }

        public bool AttemptTutorialEnabled
        {
            get
            {
                if (!_attemptTutorialEnabled.HasValue)
                {
                    _attemptTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Attempt", true);
                }

                return _attemptTutorialEnabled.Value;
            }
            set
            {
                dirty |= AttemptTutorialEnabled != value;

                if (dirty)
                {
                    _attemptTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Attempt", value, true);
                }
            }
        }

        public bool AutobattleTutorialEnabled
        {
            get
            {
                if (!_autobattleTutorialEnabled.HasValue)
                {
                    _autobattleTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.Autobattle", true);
                }

                return _autobattleTutorialEnabled.Value;
            }
            set
            {
                dirty |= AutobattleTutorialEnabled != value;

                if (dirty)
                {
                    _autobattleTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.Autobattle", value, true);
                }
            }
        }

        public bool WonWarTutorialEnabled
        {
            get
            {
                if (!_wonWarTutorialEnabled.HasValue)
                {
                    _wonWarTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.WonWar", true);
                }

                return _wonWarTutorialEnabled.Value;
            }
            set
            {
                dirty |= WonWarTutorialEnabled != value;

                if (dirty)
                {
                    _wonWarTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.WonWar", value, true);
                }
            }
        }

        public bool LostWarTutorialEnabled
        {
            get
            {
                if (!_lostWarTutorialEnabled.HasValue)
                {
                    _lostWarTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.LostWar", true);
                }

                return _lostWarTutorialEnabled.Value;
            }
            set
            {
                dirty |= LostWarTutorialEnabled != value;

                if (dirty)
                {
                    _lostWarTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.LostWar", value, true);
                }
            }
        }

        /// <summary>
        /// Raw war tutorial step; WarTutorialEnabled treats 5 or more as finished.
        /// </summary>
        public int WarTutorialStep
        {
            get
            {
                if (!_warTutorialStep.HasValue)
                {
                    _warTutorialStep = DataRoot.GetInt32("Player.Tutorial.War", 0);
                }

                return _warTutorialStep.Value;
            }
            set
            {
                dirty |= WarTutorialStep != value;

                if (dirty)
                {
                    _warTutorialStep = value;
                    DataRoot.SetInt32("Player.Tutorial.War", value, true);
                }
            }
        }

        /// <summary>
        /// Enabled while the step is below 5, so steps 0 to 4 are in progress.
        /// </summary>
        public bool WarTutorialEnabled
        {
            get {
                return WarTutorialStep < 5;
            }
            set {
                if(value == WarTutorialEnabled)
                {
                    return;
                }

                // Disabling jumps straight to 5; enabling from 5 or higher restarts at 0.
                WarTutorialStep = value ? 0 : 5;
            }
        }

        /// <summary>
        /// Uses the key segment "StockMarket", which differs from the property name, so saved
        /// values are found only under that key.
        /// </summary>
        public bool BrokersBoardTutorialEnabled
        {
            get
            {
                if (!_brokersBoardTutorialEnabled.HasValue)
                {
                    _brokersBoardTutorialEnabled = DataRoot.GetBoolean("Player.Tutorial.StockMarket", true);
                }

                return _brokersBoardTutorialEnabled.Value;
            }
            set
            {
                dirty |= BrokersBoardTutorialEnabled != value;

                if (dirty)
                {
                    _brokersBoardTutorialEnabled = value;
                    DataRoot.SetBoolean("Player.Tutorial.StockMarket", value, true);
                }
            }
        }

        #endregion

        #region Hints

        /// <summary>
        /// Hint switches default to true and follow the compare-then-write pattern; ResetHints
        /// turns all three back on.
        /// </summary>
        public bool BattleHints
        {
            get { return DataRoot.GetBoolean("Player.BattleHints", true); }
            set
            {
                dirty |= BattleHints != value;

                if (dirty)
                {
                    DataRoot.SetBoolean("Player.BattleHints", value, true);
                }
            }
        }

        public bool ArmyHints
        {
            get { return DataRoot.GetBoolean("Player.ArmyHints", true); }
            set
            {
                dirty |= ArmyHints != value;

                if (dirty)
                {
                    DataRoot.SetBoolean("Player.ArmyHints", value, true);
                }
            }
        }

        public bool ManageHints
        {
            get { return DataRoot.GetBoolean("Player.ManageHints", true); }
            set
            {
                dirty |= ManageHints != value;

                if (dirty)
                {
                    DataRoot.SetBoolean("Player.ManageHints", value, true);
                }
            }
        }

        #endregion

        #region Analytics

        /// <summary>
        /// Defaults to 0 and is written only when it differs from the stored number or a change is
        /// already pending.
        /// </summary>
        public int Analytics_LastGameSessionNumber
        {
            get { return DataRoot.GetInt32("Analytics.LastGameSessionNumber", 0); }
            set
            {
                dirty |= Analytics_LastGameSessionNumber != value;

                if (dirty)
                {
                    DataRoot.SetInt32("Analytics.LastGameSessionNumber", value, true);
                }
            }
        }

        #endregion

        #region Crosspromo

        /// <summary>
        /// Cross-promotion flag that defaults to true until false is stored.
        /// </summary>
        public bool CrossyMazeQueued
        {
            get { return DataRoot.GetBoolean("Crosspromo.CrossyMaze", true); }
            set
            {
                dirty |= CrossyMazeQueued != value;

                if(dirty)
                {
                    DataRoot.SetBoolean("Crosspromo.CrossyMaze", value, true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Each assignment writes only if the hint was off or a change is already pending, so hints
        /// already on stay untouched when nothing else changed.
        /// </summary>
        public void ResetHints()
        {
            BattleHints = true;
            ArmyHints = true;
            ManageHints = true;
        }
    }
}
