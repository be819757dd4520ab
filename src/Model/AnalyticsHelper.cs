/*
 * Sends design events to GameAnalytics through one lazily created instance, each event name
 * prefixed with "Game<n>:". Every logging path calls Sync first, which clears the cached game
 * number and answer count whenever GameSession.Current is a different object. The first event of a
 * game takes the next number from the player's counter. The cache is written to and read back from
 * the session file, so a resumed game keeps its number and answer count.
 */
using System.IO;
using GameAnalyticsSDK;

/// <summary>
/// The target of a hire decision; LogHireEvent puts its name into the event text.
/// </summary>
public enum HireTarget
{
    Mayor,
    Security
}

// Game events for GameAnalytics, tagged with the number of the game (campaign or scenario) they happen in.
public partial class AnalyticsHelper
{
    private static AnalyticsHelper _instance;

    // Game-session cache, saved inside the session file; it starts afresh with every new GameSession.
    private GameSession _session;
    private int _gameSessionNumber;
    private int _questionsAnswered;

    public static AnalyticsHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnalyticsHelper();
            }
            return _instance;
        }
    }

    private int GameSessionNumber
    {
        get
        {
            if (_gameSessionNumber == 0)
            {
                // Zero means "not assigned yet". The first event of a game increments the player's
                // stored counter and keeps the result, so each game gets the next number.
                _gameSessionNumber = ++Alpha.Player.RealPlayer.Analytics_LastGameSessionNumber;
            }
            return _gameSessionNumber;
        }
    }

    public void SerializeGameSessionCache(BinaryWriter writer)
    {
        // Sync runs before the write so that only values of the current session are saved.
        Sync();
        writer.Write(_gameSessionNumber);
        writer.Write(_questionsAnswered);
    }

    public void DeserializeGameSessionCache(BinaryReader reader)
    {
        _gameSessionNumber = reader.ReadInt32();
        _questionsAnswered = reader.ReadInt32();
        // The reader is bound to the current session so that the next Sync keeps the loaded
        // values, provided GameSession.Current has not changed by then.
        _session = GameSession.Current;
    }

    private void Sync()
    {
        if (_session != GameSession.Current)
        {
            _session = GameSession.Current;
            _gameSessionNumber = 0;
            _questionsAnswered = 0;
        }
    }

    public void LogQuestionEvent(Faction faction, bool positive)
    {
        Sync();
        // The count is reset by Sync before it is incremented, so the first answer of each game
        // sends the value 1.
        _questionsAnswered++;
        Send("Question:" + faction.KeyName + ":" + (positive ? "Yes" : "No"), _questionsAnswered);
    }

    public void LogBuildingEvent(Building building)
    {
        Send("Building:Build:" + building.KeyName, building.Level);
    }

    public void LogBuildingUpgradeEvent(Building building)
    {
        Send("Building:Upgrade:" + building.KeyName, building.Level);
    }

    public void LogHireEvent(HireTarget target, bool hired)
    {
        Send("Hire:" + target + ":" + (hired ? "Yes" : "No"), 1);
    }

    public void LogConsulDialogEvent(bool used)
    {
        Send("Consul:" + (used ? "Used" : "Declined"), 1);
    }

    public void LogCardsDialogEvent(int result)
    {
        Send("CardsDialog", result);
    }

    private void Send(string name, float value)
    {
        Sync();
        // For example, game 3 answering Yes gives "Game3:Question:<faction key>:Yes".
        GameAnalytics.NewDesignEvent("Game" + GameSessionNumber + ":" + name, value);
    }
}
