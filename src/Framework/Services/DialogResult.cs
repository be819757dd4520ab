// The answer a dialog closes with. The "yes" answer is written under several names; they all are Positive.
public enum DialogResult
{
    Positive,
    Negative,
    Cancel,
    OK = Positive,
    Ok = Positive,
    Yes = Positive,
    Affirmative = Positive,
}
