namespace Alpha.Model.Entities
{
    // The result screen's score entry (turns ruled), the namespace ResultControl imports.
    public struct Score
    {
        public int Turns;
    }
}
