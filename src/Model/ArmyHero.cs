// The leader of a battle side: its health is the army's life (the battle is lost at zero).
public partial class ArmyHero : IUnit
{
    private bool _active;

    public ArmyHero(bool isPlayer, int hp)
    {
        IsPlayer = isPlayer;
        HP = hp;
    }

    public bool IsPlayer { get; private set; }

    public Army Army { get; set; }

    public int HP { get; set; }

    public KGUI View { get; set; }

    // Whose turn it is.
    public bool Active
    {
        set
        {
            _active = value;
            ActiveChanged();
        }
    }

    public ArmyHero Clone(Army owner)
    {
        return new ArmyHero(IsPlayer, HP) { Army = owner };
    }

    public void Destroy(Army killer)
    {
    }

    partial void ActiveChanged();
}
