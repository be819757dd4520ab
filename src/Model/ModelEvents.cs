// Events of the game model, raised on the Events bus (GameLogic/GameEvent.cs) before the new value is stored.
public class MoneyChangedEvent : GameEvent
{
    public int Value;

    public MoneyChangedEvent(int value)
    {
        Value = value;
    }
}

public class TurnsChangedEvent : GameEvent
{
    public int Value;

    public TurnsChangedEvent(int value)
    {
        Value = value;
    }
}

public class CoinsChangedEvent : GameEvent
{
    public int Value;

    public CoinsChangedEvent(int value)
    {
        Value = value;
    }
}

public class ConsulChangedEvent : GameEvent
{
    public int Left;

    public ConsulChangedEvent(int left)
    {
        Left = left;
    }
}

// The bottom consul button: brokers-board entry (true) or consul counter (false), and its button state.
public class ConsulStateEvent : GameEvent
{
    public bool BrokersMode;
    public KButton.States State;

    public ConsulStateEvent(bool brokersMode, KButton.States state)
    {
        BrokersMode = brokersMode;
        State = state;
    }
}
