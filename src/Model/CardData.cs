// Catalogue entry of a card type (CardsLibrary); the player's level and copies live in the player file.
public struct CardData
{
    public Card.Type Type;
    public int[] ATK;
    public int[] HP;
    public int Cost;
    public Ability[] Abilities;
    public bool AvailableOnStart;
    public bool IsToken;
    public bool IsPromo;
    public int Faction;

    public int Level
    {
        get { return Alpha.Player.RealPlayer.LoadCardLevel(this); }
        set { Alpha.Player.RealPlayer.SaveCardLevel(this, value); }
    }

    public int Collected
    {
        get { return Alpha.Player.RealPlayer.LoadCardCollected(this); }
        set { Alpha.Player.RealPlayer.SaveCardCollected(this, value); }
    }

    public bool Locked
    {
        get { return Level == 0; }
    }

    public void Unlock()
    {
        if (Level == 0)
        {
            Level = 1;
            Collected = 0;
        }
    }
}
