/*
 * Describes the store products the game sells, each as an InAppProduct built on first request from
 * the application bundle id plus a fixed suffix. Every public property checks its backing field,
 * creates the product once and returns that same instance on later reads, so AppProfile.Instance
 * is first read when a product is first asked for, not when the class loads. Coin packs, card
 * unlocks and their sale variants are created as consumable, and the ad removal and scenario
 * products are non-consumable.
 */
using Hive.InAppPurchases;
using Hive.Application;

public static class InAppProducts
{
    #region Consumables
    /// <summary>
    /// Backing fields start as null and are filled by their properties. Once set, each keeps its
    /// product, and with it the bundle id read at that moment, for as long as the process runs.
    /// </summary>
    static InAppProduct _starCoins1 = null;
    static InAppProduct _starCoins2;
    static InAppProduct _starCoins3;
    static InAppProduct _starCoins3Sale;
    static InAppProduct _starCoins4;
    static InAppProduct _starCoins5;

    static InAppProduct _unlockMoreCards;
    static InAppProduct _unlockMoreCardsSale;
    #endregion

    #region Non-consumable
    static InAppProduct _noAds;
    #endregion

    #region Subscriptions
    static InAppProduct _scenario1;
    #endregion
    
    public static InAppProduct StarCoins1 { get {
        if (_starCoins1 == null) {
            // Example: a bundle id of com.example.game gives the identifier
            // com.example.game.iap.starcoins1.
            _starCoins1 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins1", InAppProductType.Consumable);
        }
        return _starCoins1;
    } }
    public static InAppProduct StarCoins2 { get {
        if (_starCoins2 == null) {
            _starCoins2 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins2", InAppProductType.Consumable);
            }
        return _starCoins2;
    } }
    public static InAppProduct StarCoins3 { get {
        if (_starCoins3 == null) {
            _starCoins3 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins3", InAppProductType.Consumable);
            }
        return _starCoins3;
    } }
    public static InAppProduct StarCoins3Sale { get {
        if (_starCoins3Sale == null) {
            // The sale variant has its own identifier ending in .sale, so it is a product separate
            // from StarCoins3.
            _starCoins3Sale = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins3.sale", InAppProductType.Consumable);
            }
        return _starCoins3Sale;
    } }
    public static InAppProduct StarCoins4 { get {
        if (_starCoins4 == null) {
            _starCoins4 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins4", InAppProductType.Consumable);
            }
        return _starCoins4;
    } }
    public static InAppProduct StarCoins5 { get {
        if (_starCoins5 == null) {
            _starCoins5 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.starcoins6", InAppProductType.Consumable);
            }
        return _starCoins5;
    } }

    public static InAppProduct UnlockMoreCards { get {
        if (_unlockMoreCards == null) {
            _unlockMoreCards = new InAppProduct (AppProfile.Instance.BundleId + ".iap.unlockcards", InAppProductType.Consumable);
            }
        return _unlockMoreCards;
    } }
    public static InAppProduct UnlockMoreCardsSale { get {
        if (_unlockMoreCardsSale == null) {
            _unlockMoreCardsSale = new InAppProduct (AppProfile.Instance.BundleId + ".iap.unlockcards.sale", InAppProductType.Consumable);
            }
        return _unlockMoreCardsSale;
    } }

    public static InAppProduct NoAds { get {
        if (_noAds == null) {
            // The same lazy pattern as the consumables, but the product is registered as
            // NonConsumable.
            _noAds = new InAppProduct (AppProfile.Instance.BundleId + ".iap.noads", InAppProductType.NonConsumable);
            }
        return _noAds;
    } }

    public static InAppProduct Scenario1 { get {
        if (_scenario1 == null) {
                _scenario1 = new InAppProduct (AppProfile.Instance.BundleId + ".iap.scenario1", InAppProductType.NonConsumable);
            }
        return _scenario1;
    } }

}
