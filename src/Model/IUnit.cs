// A battle unit that can be attacked: a card in a party or an army's hero.
public interface IUnit
{
    int HP { get; set; }

    Army Army { get; }

    KGUI View { get; }

    void Destroy(Army killer);
}
