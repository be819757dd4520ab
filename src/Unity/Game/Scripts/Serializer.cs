/*
 * Reads a list of questions from a binary stream. The stream holds an Int32 count, then each
 * question's id, text, faction id and type, followed by its positive and negative answers. Each
 * answer holds text, mark, cost and six Int32 reputation values.
 */
using System.Collections.Generic;
using System.IO;

public static class Serializer
{
    public static List<Question> DeserializeQuestions (BinaryReader reader)
    {
        // A count of zero or less returns an empty list.
        var count = reader.ReadInt32 ();
        var result = new List<Question> ();
        for (var i = 0; i < count; ++i) {
            result.Add (DeserializeQuestion (reader));
        }
        return result;
    }

    private static Question DeserializeQuestion (BinaryReader reader)
    {
        // Initializers run in written order, so the member order here must match the order in
        // which the data was written.
        return new Question {
            Id = reader.ReadInt32 (),
            Text = reader.ReadString (),
            FactionId = reader.ReadInt32 (),
            Type = (Question.Types)reader.ReadInt32 (),
            Positive = DeserializeAnswer (reader),
            Negative = DeserializeAnswer (reader)
        };
    }

    private static Answer DeserializeAnswer (BinaryReader reader)
    {
        return new Answer {
            Text = reader.ReadString (),
            Mark = reader.ReadString (),
            Cost = reader.ReadInt32 (),
            Reputation = new [] {
                reader.ReadInt32 (),
                reader.ReadInt32 (),
                reader.ReadInt32 (),
                reader.ReadInt32 (),
                reader.ReadInt32 (),
                reader.ReadInt32 ()
            }
        };
    }
}
