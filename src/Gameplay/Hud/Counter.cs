/*
 * Shows a number next to an icon. Each Counter adds one CounterUpdater subclass to its own
 * GameObject and polls its Value every frame, reformatting the text only when the number changes.
 * Money and turns read the current game session and report 0 when there is none, while coins and
 * consul read the real player. ConsulUpdater also listens for consul-state events while enabled
 * and drives the CounterButton on the same object.
 */
using Alpha;
using UnityEngine;

// Feeds a Counter or a CounterButton with the value it shows.
public abstract class CounterUpdater : MonoBehaviour
{
    public abstract int Value { get; }

    public virtual string Format(int value)
    {
        return value.ToString();
    }
}

public class MoneyUpdater : CounterUpdater
{
    public override int Value
    {
        get { return GameSession.Current == null ? 0 : GameSession.Current.Money; }
    }

    public override string Format(int value)
    {
        return Help.FormatMoney(value);
    }
}

public class TurnsUpdater : CounterUpdater
{
    public override int Value
    {
        get { return GameSession.Current == null ? 0 : GameSession.Current.Turns; }
    }
}

public class CoinsUpdater : CounterUpdater
{
    public override int Value
    {
        get { return Player.RealPlayer.StarCoins; }
    }
}

public class ConsulUpdater : CounterUpdater
{
    public override int Value
    {
        get { return Player.RealPlayer.Consul; }
    }

    private void OnEnable()
    {
        Events.Instance.AddListener<ConsulStateEvent>(OnConsulState);
    }

    private void OnDisable()
    {
        Events.Instance.RemoveListener<ConsulStateEvent>(OnConsulState);
    }

    private void OnConsulState(ConsulStateEvent e)
    {
        // CounterButton.Load<T> adds the updater to the button's own GameObject, so this lookup
        // finds the button there and returns null when the updater sits on a plain Counter.
        CounterButton button = GetComponent<CounterButton>();
        if (button == null)
        {
            return;
        }
        // In brokers mode the badge is hidden. The setter shows it only when a badge exists.
        button.CounterVisible = !e.BrokersMode;
        button.State = e.State;
    }
}

public class Counter : KGUI
{
    private KSprite _icon;
    protected KText _text;
    private CounterUpdater _updater;
    private int _shown = int.MinValue;

    public void Load<T>(Color textColor, string iconSprite, float iconX = -40f) where T : CounterUpdater
    {
        _updater = gameObject.AddComponent<T>();
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(iconX, 0f, -0.1f);
        _icon.Load("Atlases/Gameplay/Gameplay", iconSprite);
        _text = new GameObject("Value").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0f, -3f, -0.1f);
        _text.FontPath = "Fonts/Rodchenko";
        _text.FontSize = 40;
        _text.Color = textColor;
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _text.Load();
        Refresh();
        base.Load();
    }

    public string Text
    {
        get { return _text.Text; }
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_icon != null)
            {
                _icon.Color = value;
            }
            if (_text != null)
            {
                // Only the alpha is taken from the new colour, so fades reach the text while its
                // own tint stays.
                Color c = _text.Color;
                c.a = value.a;
                _text.Color = c;
            }
        }
    }

    protected void Refresh()
    {
        // The raw number is cached so that Update compares numbers rather than formatted strings.
        _shown = _updater.Value;
        _text.Text = _updater.Format(_shown);
    }

    private void Update()
    {
        if (_updater != null && _updater.Value != _shown)
        {
            Refresh();
        }
    }
}
