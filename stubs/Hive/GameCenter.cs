// Stand-in for Hive's Game Center / Play Games service: achievements and leaderboards kept locally; native screens show nothing.
using System;
using System.Collections.Generic;

namespace Hive.GameCenter
{
    public enum DataSource
    {
        Local,
        Server
    }

    public class GcAchievement
    {
        private readonly string _identifier;
        private readonly int _maxValue;
        private int _value;

        public GcAchievement(string identifier, int value, int maxValue)
        {
            _identifier = identifier;
            _value = value;
            _maxValue = maxValue;
        }

        public string Identifier
        {
            get { return _identifier; }
        }

        public bool Gained
        {
            get { return _value >= _maxValue; }
        }

        // A new value is stored and reported; the "server" confirms a newly gained achievement on a later frame.
        public int Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;
                bool wasGained = Gained;
                _value = value;
                OnValueChanged(DataSource.Local, value);
                if (!wasGained && Gained)
                    HiveDispatcher.Post(() => GameCenter.RaiseAchievementChanged(this, DataSource.Server));
            }
        }

        protected void InitializeValue(int value)
        {
            _value = value;
        }

        protected virtual void OnValueChanged(DataSource source, int value)
        {
            GameCenter.RaiseAchievementChanged(this, source);
        }
    }

    public class AchievementsCollection
    {
        private readonly List<GcAchievement> _items = new List<GcAchievement>();

        public int Count
        {
            get { return _items.Count; }
        }

        public GcAchievement this[int index]
        {
            get { return _items[index]; }
        }

        // One entry per identifier: registering it again replaces it.
        public void Add(GcAchievement achievement)
        {
            _items.RemoveAll(a => a.Identifier == achievement.Identifier);
            _items.Add(achievement);
        }

        public GcAchievement Find(string identifier)
        {
            return _items.Find(a => a.Identifier == identifier);
        }
    }

    public class Leaderboard
    {
        public string Identifier { get; private set; }

        public Leaderboard(string name, string identifier)
        {
            Identifier = identifier;
        }
    }

    public class LeaderboardsCollection
    {
        private readonly List<Leaderboard> _items = new List<Leaderboard>();

        public Leaderboard Find(string identifier)
        {
            return _items.Find(l => l.Identifier == identifier);
        }

        public void Add(Leaderboard leaderboard)
        {
            _items.RemoveAll(l => l.Identifier == leaderboard.Identifier);
            _items.Add(leaderboard);
        }
    }

    public static class GameCenter
    {
        private static readonly AchievementsCollection _achievements = new AchievementsCollection();
        private static readonly LeaderboardsCollection _leaderboards = new LeaderboardsCollection();

        public static event Action<GcAchievement, DataSource> AchievementChanged;

        public static AchievementsCollection Achievements
        {
            get { return _achievements; }
        }

        public static LeaderboardsCollection Leaderboards
        {
            get { return _leaderboards; }
        }

        public static void Start()
        {
        }

        /// <summary>
        /// Calls back false at once and opens nothing, whereas the real service shows the native
        /// achievements screen.
        /// </summary>
        public static void ShowAchievements(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public static void ShowLeaderboards(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        internal static void RaiseAchievementChanged(GcAchievement achievement, DataSource source)
        {
            if (AchievementChanged != null)
                AchievementChanged(achievement, source);
        }
    }
}
