/// <summary>
/// A question of one of two types, tied to a faction id, whose positive and negative Answers each
/// hold text, a mark, a cost and a reputation array.
/// </summary>
public class Question
{
    public enum Types
    {
        Audience,
        Plot
    }

    public int Id;
    public string Text;
    public int FactionId;
    public Types Type;
    public Answer Positive;
    public Answer Negative;
}

public class Answer
{
    public string Text;
    public string Mark;
    public int Cost;
    public int[] Reputation;
}
