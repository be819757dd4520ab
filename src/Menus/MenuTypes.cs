using System;

// The main menu's pages (MainMenuController.SwithToPage).
public enum MainMenuPages
{
    General,
    Achievements,
    Statistic,
    Scenarios,
    Options
}

// The black market's pages: the two tabs' offer lists, the purchase wait and the "transaction cancelled" alert.
public enum BlackMarketPages
{
    Goods,
    Cards,
    Waiting,
    Alert
}

// The tab the black market opens on: star coin packs ("tyrants") or card bundles.
public enum BlackMarketTab
{
    Tyrants,
    Cards
}

// A page of the black market that flips in and out.
public interface IBlackMarketPage
{
    void Show(bool animate = true, Action callback = null);
    void Hide(bool animate = true, Action callback = null);
}

// How an in-app offer is made: ask the price at once, show the old price with "Save 50%", mark it "Popular".
[Flags]
public enum InAppOfferFlags
{
    None = 0,
    Autoload = 1,
    Save50 = 2,
    Popular = 4
}

// How an offer ended: bought, refused by the store, failed (no ad), or its sale time ran out.
public enum GameOfferResultCode
{
    Accepted,
    Rejected,
    Failed,
    Timeout
}

public delegate void GameOfferResultDelegate(GameOffer sender, GameOfferResultCode result);

public delegate void GameOfferTimerDelegate(GameOffer offer, float seconds);
