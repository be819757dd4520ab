/*
 * Holds a static table of scenario definitions and looks them up by id. Each entry's callbacks
 * read and write GameSession.Current.
 */
using System;

public static class Scenarios
{
    /// <summary>
    /// Looks up by position, not by the Id field. Ids below -1 clamp to the placeholder at index 0,
    /// and ids past the end return null; with three entries, id 1 gives All[2] and id 2 gives null.
    /// </summary>
    public static Scenario FindScenario(int id) { if (id < -1) id = -1; else if (id + 1 >= All.Length) return null; return All[id + 1]; }

    /// <summary>
    /// Entry i must carry Id i-1, or FindScenario returns the wrong scenario.
    /// </summary>
    public static Scenario[] All = new[]
    {
        new Scenario { Id = -1 },

        // > invasion fail
        new Scenario
        {
            Id = 0,
            Product = null,
            ComixLength = 3,
            Reward = Card.Type.Bear,
            World = Multiverse.Worlds.SyberiaDomination,
            Turns = 21,
            OnStart = () => {
                          GameSession.Current.WorldInvaded = true;
                          // Records the full region count, which matches the lose trigger firing
                          // once any region is no longer owned.
                          GameSession.Current.BestInvasion = GameSession.Current.World.Regions.Length;
                      },
            LooseTrigger = () => GameSession.Current.World.GetOwnedRegionsCount() < GameSession.Current.World.Regions.Length,
            WinTrigger = () => GameSession.Current.Turns >= 21
        },

        new Scenario
        {
            Id = 1,
            Product = InAppProducts.Scenario1,
            ComixLength = 4,
            Reward = Card.Type.UncleSam,
            World = Multiverse.Worlds.AmerigoScenario,
            Turns = 25,
            LooseTrigger = () => GameSession.Current.Turns >= 25,
            WinTrigger = () => GameSession.Current.World.Regions[5].State == Region.States.Owned
        },
    };
}
