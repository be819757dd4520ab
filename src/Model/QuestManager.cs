/*
 * Keeps one daily quest for whichever player data root is current, reading it lazily and
 * re-reading it when that root changes. A quest stores which counter it watches and that counter's
 * value when it began, and progress is the growth since then, capped at the target. CheckQuests
 * pays the reward once per quest. SaveProgress writes back only into the tree that Load read from.
 */
using System;

// The daily quest: each day one task over the player's statistics; done, it pays star coins. Kept in the player file.
public class QuestManager
{
    public const int REWARD = 5;

    /// <summary>
    /// Parallel to Targets by index, and the switch in Counter uses the same order.
    /// </summary>
    private static readonly string[] Kinds = { "Audience", "Turns", "Battles", "Invade" };
    private static readonly int[] Targets = { 3, 5, 1, 1 };

    private static QuestManager _instance;

    private DataTreeNode _data;
    private long _day;
    private int _kind;
    private int _start;
    private bool _done;

    public static QuestManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new QuestManager();
            }
            return _instance;
        }
    }

    public string Description
    {
        get { return string.Format(LangLibrary.GetText("Quest." + Kinds[_kind]), Target); }
    }

    public int Progress
    {
        // Example: turns at 10 when the quest began and 13 now, with target 5, give 3.
        get { return Math.Min(Target, Counter(_kind) - _start); }
    }

    public int Target
    {
        get { return Targets[_kind]; }
    }

    public bool Done
    {
        get { return _done; }
    }

    // A new day brings a new quest.
    public void RefreshQuests()
    {
        Load();
        // The key is midnight in UTC, so the quest changes at UTC midnight, not local midnight.
        long today = DateTime.UtcNow.Date.Ticks;
        if (_day != today)
        {
            _day = today;
            _kind = Help.Random.Next(Kinds.Length);
            _start = Counter(_kind);
            _done = false;
        }
    }

    public void CheckQuests()
    {
        RefreshQuests();
        // _done stops the reward being paid twice for one quest.
        if (_done || Progress < Target)
        {
            return;
        }
        _done = true;
        Alpha.Player.RealPlayer.StarCoins += REWARD;
        if (GameSession.Current != null)
        {
            GameSession.Current.CompletedQuestsCount++;
            GameSession.Current.CoinsFromQuests += REWARD;
        }
    }

    public void SaveProgress()
    {
        DataTreeNode data = Alpha.Player.RealPlayer.DataRoot;
        // Skips writing if the current root is not the one the quest was read from.
        if (_data != data)
        {
            return;
        }
        data.SetInt64("Quests.Day", _day, true);
        data.SetInt32("Quests.Kind", _kind, true);
        data.SetInt32("Quests.Start", _start, true);
        data.SetBoolean("Quests.Done", _done, true);
    }

    // The quest belongs to the player whose data it was read from; another player's data is read afresh.
    private void Load()
    {
        DataTreeNode data = Alpha.Player.RealPlayer.DataRoot;
        if (_data == data)
        {
            return;
        }
        _data = data;
        _day = data.GetInt64("Quests.Day", 0);
        // Clamped so that a bad saved value cannot index outside Kinds or Targets.
        _kind = Math.Max(0, Math.Min(Kinds.Length - 1, data.GetInt32("Quests.Kind", 0)));
        _start = data.GetInt32("Quests.Start", 0);
        _done = data.GetBoolean("Quests.Done", false);
    }

    private static int Counter(int kind)
    {
        Alpha.Player player = Alpha.Player.RealPlayer;
        switch (kind)
        {
            case 0: return player.AllAudienceCount;
            case 1: return player.TotalTurns;
            case 2: return player.CardBattlesWon;
            // Covers kind 3 and any other value.
            default: return player.RegionsInvaded;
        }
    }
}
