using System;

/// <summary>
/// Text showing a number through an optional formatter
/// </summary>
public class KCounterText : KText
{
    private int _value;

    public Func<int, string> Formatter;

    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;
            Text = Formatter != null ? Formatter(_value) : _value.ToString();

            if (!_isLoaded)
                Load();
        }
    }
}
