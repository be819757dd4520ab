using UnityEngine;

// The view parts of the battle model (Model/Army.cs, ArmyHero.cs, CardsCollection.cs, CardPlay.cs): the views that show an army.
public partial class Army
{
    public ArmyHeroView HeroView;
    public ArmyHandView HandView;
    public ArmyPartyView PartyView;
}

public partial class ArmyHero
{
    public ArmyHeroView CreateView(Region region = null)
    {
        ArmyHeroView view = new GameObject(IsPlayer ? "PlayerHero" : "EnemyHero").AddComponent<ArmyHeroView>();
        view.Load(this, region);
        return view;
    }

    partial void ActiveChanged()
    {
        ArmyHeroView view = View as ArmyHeroView;
        if (view != null)
        {
            view.SetActive(_active);
        }
    }
}

public partial class CardsCollection
{
    // The hand or party view of the owner follows every change of the collection at once.
    private void RefreshView()
    {
        if (_owner == null)
        {
            return;
        }
        if (_type == Type.Hand && _owner.HandView != null)
        {
            _owner.HandView.Refresh();
        }
        else if (_type == Type.Party && _owner.PartyView != null)
        {
            _owner.PartyView.Refresh();
        }
    }

    partial void CardAdded(Card card, int index)
    {
        RefreshView();
    }

    partial void CardRemoved(Card card, int index)
    {
        RefreshView();
    }

    partial void ShowAbleToPlay(Card card, bool able, bool affordable)
    {
        CardView view = card.View as CardView;
        if (view != null)
        {
            view.SetAbleToPlay(able, affordable);
        }
    }
}

public partial class Card
{
    // A summoned token gets its view in the party slot and is played by the battle screen (ArmyHall.OnCardZoneChanged).
    static partial void SummonView(Card token, ref bool shown)
    {
        if (token.View == null || token.Army == null)
        {
            return;
        }
        shown = true;
        Events.Instance.Raise(new CardZoneChangedEvent(token, CardZoneChangedEvent.Zone.Party, token.Army.IsPlayer, true));
    }
}
