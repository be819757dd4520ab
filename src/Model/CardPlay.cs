using System;
using System.Collections.Generic;
using Alpha;

// Playing cards through the ability engine (Abilities.cs).
public partial class Card
{
    // The opponent of the card being played on this thread (the AI plays on a worker thread).
    [ThreadStatic]
    private static Army _playEnemy;

    // Default play handler: the card has just entered its party.
    public static Dictionary<Ability, object> OnCardPlay(Card card, Army enemy, Dictionary<Ability, object> abilitiesData, System.Action callback)
    {
        card.PostSummoninSickness = true;
        card.AttackedThisTurn = false;
        card.UsedSecondTurn = false;
        card.AbleToAttack = false;

        Army saved = _playEnemy;
        _playEnemy = enemy;
        float time;
        card.ManageAuras(enemy, true);
        card.ActivateAuras(enemy);
        Dictionary<Ability, object> used = card.ActivateAbilities(enemy, out time, abilitiesData);
        card.ActivateTriggers(enemy);
        _playEnemy = saved;

        if (callback != null)
        {
            if (card.View != null)
            {
                card.View.RunAction(new ActionSequence(new ActionDelay(time), new ActionCallFunc(target => callback())));
            }
            else
            {
                callback();
            }
        }
        return used;
    }

    // A token card summoned by an ability into a party slot; it is played at once.
    public static void SummonToken(Type type, int level, Army army, int slot)
    {
        Card token = new Card(CardsLibrary.Cards[(int)type]) { Level = level, OnPlay = OnCardPlay };
        army.Party.Insert(slot, token);
        bool shown = false;
        SummonView(token, ref shown);
        if (!shown)
        {
            token.OnPlay(token, _playEnemy, null, null);
        }
    }

    // The battle screen shows the token and plays it through a CardZoneChangedEvent with playTrigger.
    static partial void SummonView(Card token, ref bool shown);
}

public partial class CardsCollection
{
    // After a load: death triggers are not saved, so they are set again for the party.
    public void ActivateInbornDeathHandlers(Army enemy)
    {
        ApplyToAllUnits(c => c.ActivateTriggers(enemy));
    }
}
