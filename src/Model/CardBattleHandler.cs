using System.Collections.Generic;

namespace CCG
{
    // Play, death and end-of-turn handler of a card; returns the random choices it made (replayed by the AI).
    public delegate Dictionary<Ability, object> CardBattleHandler(Card card, Army enemy, Dictionary<Ability, object> abilitiesData, System.Action callback);
}
