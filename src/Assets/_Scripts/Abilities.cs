/*
 * Applies card abilities in a card battle: one-shot effects when a card's abilities fire, death
 * and end-of-turn triggers, and auras that buff or debuff whole parties. ActivateAbilities changes
 * both armies and returns the random choices it made, keyed by ability. Passing that dictionary
 * back into a later call repeats the same picks. ActivateTriggers subscribes handlers to a card's
 * OnDeath and OnEndOfTurn delegates, and several of those handlers undo bonuses that ActivateAuras
 * granted. ManageAuras adds or removes the bonuses a card receives from the board. It is called
 * with activate false before a card leaves a party and true after it joins, through
 * PrepareForExclude and PostInclude. Effects, view moves and zone events run only when a view
 * exists; otherwise the game-state changes still happen.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Alpha;

public static class Abilities
{
	/// <summary>
	/// Runs each entry of card.Abilities in list order against the caster's army and enemy. When
	/// abilitiesData is given, a recorded choice for an ability replaces the random pick; abilities
	/// without an entry choose freshly. time returns the longest animation wait any ability asked
	/// for, never less than 0.2 seconds. The result holds this call's choices, or null when nothing
	/// was recorded.
	/// </summary>
	public static Dictionary<Ability, object> ActivateAbilities (this Card card, Army enemy, out float time, Dictionary<Ability, object> abilitiesData = null)
	{
		const float DEFAULT_TIME = 0.2f;
		const float PANEL_TIME = 0.6f;
		const float PARTY_TIME = 1.3f;

		// index and pair are shared by the switch cases, and each case assigns them before reading
		// them.
		int index = -1;
		int[] pair = null;
		time = DEFAULT_TIME;

		Dictionary<Ability, object> usedAbilitiesData = new Dictionary<Ability, object> ();

		for (int i = 0; i < card.Abilities.Count; i++) {
			object abilityData = null;
			if (abilitiesData != null) {
				// TryGetValue leaves abilityData null when no choice was recorded, and every case
				// treats null as "pick now".
				abilitiesData.TryGetValue (card.Abilities [i], out abilityData);
			}

			switch (card.Abilities [i]) {
			case Ability.Shield:
				time = Mathf.Max (time, PANEL_TIME);
				card.ActivateShield ();
				break;
			case Ability.Stealth:
				time = Mathf.Max (time, PANEL_TIME);
				card.ActivateStealth ();
				break;
			case Ability.Taunt:
				time = Mathf.Max (time, PANEL_TIME);
				card.ActivateTaunt ();
				break;
			case Ability.Haste:
				// Clears every flag that would stop the card attacking on the turn it is played.
				card.PostSummoninSickness = false;
				card.AttackedThisTurn = false;
				card.UsedSecondTurn = false;
				card.AbleToAttack = true;
				break;
			case Ability.HealthUp1:
				// The filter keeps the caster from buffing itself.
				card.Army.Party.ApplyToAllUnits(c => c.SetMaxHP(c.MaxHP + 1), f => f != card);
				break;
			case Ability.HealthUp2:
				card.Army.Party.ApplyToAllUnits(c => c.SetMaxHP(c.MaxHP + 2), f => f != card);
				break;
			case Ability.HealthUpR5:
				// On replay the recorded slot is passed, otherwise -1. The choice is stored only
				// when the returned index is not negative.
				index = card.Army.Party.ApplyToRandomUnit(c => c.SetMaxHP(c.MaxHP + 5), f => f != card, 
					(abilityData != null ? (int)abilityData : -1));
				if (index >= 0) {
					usedAbilitiesData.Add (Ability.HealthUpR5, index);
				}
				break;
			case Ability.HealHero5:
				card.Army.Hero.HP += 5;
				if (card.Army.HeroView != null) {
					card.Army.HeroView.transform.HealEffect ();
				} 
				break;
			case Ability.HealAll:
				card.Army.Party.ApplyToAllUnits(c => 
				{
					c.HP = c.MaxHP;
					if (c.View != null) {
						c.View.transform.HealEffect ();
					}
				}, f => f != card);
				break;
			case Ability.HitAll1:
				time = Mathf.Max (time, PARTY_TIME);
				// AbilityShot destroys any unit whose HP reaches 0 or below, so these blasts can
				// clear the enemy board.
				enemy.Party.ApplyToAllUnits(c => card.AbilityShot(c, 1, enemy));
				break;
			case Ability.HitAll2:
				time = Mathf.Max (time, PARTY_TIME);
				enemy.Party.ApplyToAllUnits(c => card.AbilityShot(c, 2, enemy));
				break;
			case Ability.HitAllH2:
				time = Mathf.Max (time, PARTY_TIME);
				enemy.Party.ApplyToAllUnits(c => card.AbilityShot(c, 2, enemy));
				// Unlike HitAll2, this also hits the enemy hero for 2.
				card.AbilityShot(enemy.Hero, 2, enemy);
				break;
			case Ability.DoubleShot3:
				time = Mathf.Max (time, PARTY_TIME);
				// Collects the occupied enemy slots and removes the first target, so the two
				// 3-damage shots land on different units; with a single unit only one shot is
				// fired.
				List<Card> targets = new List<Card>(CardsCollection.PARTY_SIZE);
				for (int j = 0; j < CardsCollection.PARTY_SIZE; j++) {
					if (enemy.Party.Cards[j] != null) {
						targets.Add(enemy.Party.Cards[j]);
					}
				}
				if (targets.Count > 0) {
					Card firstTarget = targets[Help.Random.Next (targets.Count)];
					card.AbilityShot(firstTarget, 3, enemy);
					targets.Remove(firstTarget);
					if (targets.Count > 0) {
						Card secondTarget = targets[Help.Random.Next (targets.Count)];
						card.AbilityShot(secondTarget, 3, enemy);
					}
				}
				break;
			case Ability.HitHero5:
				time = Mathf.Max (time, PARTY_TIME);
				enemy.Hero.HP -= 5;
				if (enemy.HeroView != null) {
					enemy.HeroView.transform.BlazeEffect ();
				}
				break;
			case Ability.HitHero10:
				time = Mathf.Max (time, PARTY_TIME);
				enemy.Hero.HP -= 10;
				if (enemy.HeroView != null) {
					enemy.HeroView.transform.BlazeEffect ();
				}
				break;
			case Ability.HitR8:
				// The target pool is the enemy party cards followed by the hero, and replayed
				// indices rely on this same order.
				List<IUnit> allUnits = enemy.Party.GetCards ();
				allUnits.Add (enemy.Hero);
				
				int shot = 0;
				if (abilityData == null) {
					// Works on a copy of the HP values so every shot's target can be chosen now,
					// even though the visible hits land later with a delay.
					int[] allHP = new int[allUnits.Count];
					for (int j = 0; j < allHP.Length; j++) {
						allHP[j] = allUnits[j].HP;
					}
					
					List<int> shotIndex = new List<int> (8);
					
					const int MAX_SHOTS = 8;
					for (; shot < MAX_SHOTS; shot++) {
						bool allDead = true;
						// After the scan, allDead means no unit has HP above 0.
						// onlyOnePriorityTarget means exactly one unit is alive and it has 1 HP.
						// For example, HP {0,1,0} leaves allDead false and onlyOne true, while
						// {1,1} makes onlyOne false when the second living unit is found.
						bool onlyOnePriorityTarget = true;
						for (int j = 0; j < allHP.Length; j++) {
							if (allHP[j] > 0) {
								if (!allDead) {
									onlyOnePriorityTarget = false;
									break;
								}
								allDead = false;
								if (allHP[j] > 1) {
									onlyOnePriorityTarget = false;
									break;
								}
							}
						}
						
						if (allDead) {
							break;
						} else {
							// Picks random indices until a living unit comes up; this ends because
							// allDead was false, so at least one unit has HP above 0.
							while (true) {
								index = Help.Random.Next(allUnits.Count);
								if (allHP[index] > 0) {
									break;
								}
							}
							
							allHP[index]--;
							shotIndex.Add (index);
							
							// Shots are spaced 0.4 seconds apart. The death list goes only with
							// the last possible shot, or with the shot that will empty the board,
							// so dead units are destroyed once after all the hits.
							card.DelayedDeathShoot(allUnits[index], 0.4f * shot, 
								 				   shot == MAX_SHOTS - 1 || onlyOnePriorityTarget ? allUnits : null);
						}
					}
					
					// The simulated target order is stored so a replay fires at the same units.
					usedAbilitiesData.Add (Ability.HitR8, shotIndex);
				} else {
					List<int> shotIndex = (List<int>)abilityData;
					for (; shot < shotIndex.Count; shot++) {
						card.DelayedDeathShoot(allUnits[shotIndex[shot]], 0.4f * shot, 
							 				   shot == shotIndex.Count - 1 ? allUnits : null);
					}
				}
				
				// Waits for the last shot's delay plus the animation. Eight shots give 0.4*7 + 1.3
				// + 0.5 = 4.6 s. Zero shots, when all targets are already dead, give 1.4 s.
				time = Mathf.Max (time, 0.4f * (shot - 1) + PARTY_TIME + 0.5f);
				break;
			case Ability.Deshielding:
				time = Mathf.Max (time, PANEL_TIME);
				card.Army.Party.ApplyToAllUnits(c => c.DeactivateShield());
				enemy.Party.ApplyToAllUnits(c => c.DeactivateShield());
				break;
			case Ability.Destealthing:
				time = Mathf.Max (time, PANEL_TIME);
				card.Army.Party.ApplyToAllUnits(c => c.DeactivateStealth(true));
				enemy.Party.ApplyToAllUnits(c => c.DeactivateStealth(true));
				break;
			case Ability.RandomKill:
				time = Mathf.Max (time, PARTY_TIME);
				// Removes the shield first, then deals damage equal to the unit's current HP so
				// the shot kills it.
				index = enemy.Party.ApplyToRandomUnit(c =>
				{
					c.DeactivateShield ();
					card.AbilityShot(c, c.HP, card.Army);
				}, null, (abilityData != null ? (int)abilityData : -1));
				if (index >= 0) {
					usedAbilitiesData.Add (Ability.RandomKill, index);
				}
				break;
			case Ability.DestroyAll:
				time = Mathf.Max (time, PARTY_TIME);
				// Clears every unit on both sides except the caster, removing shields so the
				// lethal damage is not absorbed.
				card.Army.Party.ApplyToAllUnits(c => 
				{
					c.DeactivateShield ();
					card.AbilityShot(c, c.HP, enemy);
				}, f => f != card);
				enemy.Party.ApplyToAllUnits(c => 
				{
					c.DeactivateShield ();
					card.AbilityShot(c, c.HP, card.Army);
				});
				break;
			case Ability.AllEqualHealth1:
				card.Army.Party.ApplyToAllUnits(c =>
				{
					// Every unit on both boards, the caster included, ends with max HP and HP both
					// set to 1.
					c.SetMaxHP (1);
					c.SetHP (1, true);
				});
				enemy.Party.ApplyToAllUnits(c =>
				{
					c.SetMaxHP (1);
					c.SetHP (1, true);
				});
				break;
			case Ability.AllEqualAttack1:
				// Base attack becomes 1 everywhere. The atkOnly pass then reapplies only the
				// AttackUpAura and AttackUpAuraN2 bonuses, and passing the caster as ex keeps them
				// off the caster itself.
				card.Army.Party.ApplyToAllUnits(c => c.ATK = 1);
				enemy.Party.ApplyToAllUnits(c => c.ATK = 1);
				card.Army.Party.ApplyToAllUnits(c => c.ActivateAuras(enemy, true, card));
				enemy.Party.ApplyToAllUnits(c => c.ActivateAuras(card.Army, true, card));
				break;
			case Ability.SwapParameters:
				card.Army.Party.ApplyToAllUnits(c =>
				{
					// Aura attack bonuses are removed before the swap and restored after it, so
					// only the unit's own attack trades places with its HP. statsOnly leaves the
					// shields, haste and double turns it was granted in place.
					c.ManageAuras(enemy, false, true);
					int save = c.HP;
					c.SetHP (c.ATK, true);
					c.ATK = save;
					c.ManageAuras(enemy, true, true);
				});
				enemy.Party.ApplyToAllUnits(c =>
				{
					c.ManageAuras(card.Army, false, true);
					int save = c.HP;
					c.SetHP (c.ATK, true);
					c.ATK = save;
					c.ManageAuras(card.Army, true, true);
				});
				break;
			case Ability.Freeze:
				time = Mathf.Max (time, PANEL_TIME);
				// The sound plays only when the caster has a view, which keeps it silent when no
				// view exists.
				enemy.Party.ApplyToAllUnits(c => c.Freezed = true);
				if (card.View != null) {
					SoundManager.Instance.PlaySfx (Audio.CardBlizzard, false);
				}
				break;
			case Ability.GiveTauntR:
				// Only allies other than the caster that lack Taunt can be chosen. Taunt is added
				// to the ability list as well as activated, so later Have checks see it.
				index = card.Army.Party.ApplyToRandomUnit(c => 
				{
					c.Abilities.Add (Ability.Taunt);
					c.ActivateTaunt ();
				}, f => f != card && !f.Have (Ability.Taunt), 
					(abilityData != null ? (int)abilityData : -1));
				if (index >= 0) {
					time = Mathf.Max (time, PANEL_TIME);
					usedAbilitiesData.Add (Ability.GiveTauntR, index);
				}
				break;
			case Ability.AttackUpBuff:
				card.Army.Party.ApplyToAllUnits(c => c.ATK += 1);
				break;
			case Ability.WildWind:
				time = Mathf.Max (time, PANEL_TIME);
				bool enemyHandChanged = false;
				// Every occupied enemy slot goes back to the enemy hand. The hand view is
				// re-sorted once at the end, and only if something actually moved.
				for (int j = 0; j < CardsCollection.PARTY_SIZE; j++) {
					CardsCollection party = enemy.Party;
					if (party.Cards[j] == null) {
						continue;
					}
					
					enemyHandChanged = true;
					party.Cards[j].ReturnToHand(enemy);
				}
				if (enemyHandChanged && enemy.HandView != null) {
					enemy.HandView.Sort ();
				}
				break;
			case Ability.ControlPP1:
				pair = null;
				// pair = {enemy slot, own target slot} and is created only when a unit is chosen.
				// The card moves only when an empty own slot exists; a replay reuses both recorded
				// slots.
				index = enemy.Party.ApplyToRandomUnit(c =>
				{
					pair = new int[2];
					pair[0] = enemy.Party.GetCardIndex(c);
					pair[1] = (abilityData != null ? ((int[])abilityData)[1] : card.Army.Party.GetRandomEmptySlot ());
					if (pair[1] < 0) {
						return;
					}
					c.ChangeParty (card.Army, pair[1]);
				}, null, (abilityData != null ? ((int[])abilityData)[0] : -1));
				if (pair != null) {
					time = Mathf.Max (time, PANEL_TIME);
					usedAbilitiesData.Add (Ability.ControlPP1, pair);
				}
				break;
			case Ability.ControlHH2:
				// Takes up to two random cards from the enemy hand. pair[1] is an index into the
				// hand after the first card has been removed, so a replay has to remove in the
				// same order. pair is always recorded; unused entries stay 0, and on replay the
				// empty-hand check stops the loop before they are read.
				CardsCollection dest = card.Army.Hand;
				pair = new int[2];
				for (int j = 0; j < 2; j++) {
					if (enemy.Hand.Cards.Count == 0) {
						break;
					}
					
					pair[j] = (abilityData != null ? ((int[])abilityData)[j] : 
								Help.Random.Next(enemy.Hand.Cards.Count));
					Card stolen = enemy.Hand.Cards[pair[j]];
					enemy.Hand.Remove(stolen);
					dest.Add(stolen);
					if (stolen.View != null) {
						((stolen.View as CardView)).FixZoneView(card.Army.IsPlayer);
					}
					if (stolen.View != null) {
						Events.Instance.Raise(new CardZoneChangedEvent(stolen,
								CardZoneChangedEvent.Zone.Hand, 
								card.Army.IsPlayer));
					}
				}
				if (enemy.HandView != null) {
					enemy.HandView.Sort();
				}
				if (card.Army.HandView != null) {
					card.Army.HandView.Sort();
				}
				if (pair != null) {
					time = Mathf.Max (time, PANEL_TIME);
					usedAbilitiesData.Add (Ability.ControlHH2, pair);
				}
				break;
			case Ability.ControlPH1:
				// Sends a random enemy party card into the caster's hand.
				index = enemy.Party.ApplyToRandomUnit(c => c.ReturnToHand(card.Army), null,
					(abilityData != null ? (int)abilityData : -1));
				if (index >= 0) {
					time = Mathf.Max (time, PANEL_TIME);
					usedAbilitiesData.Add (Ability.ControlPH1, index);
				}
				break;
			case Ability.ReturnToHandR:
				// Returns a random ally other than the caster to its own hand.
				index = card.Army.Party.ApplyToRandomUnit(c => c.ReturnToHand(card.Army), f => f != card,
					(abilityData != null ? (int)abilityData : -1));
				if (index >= 0) {
					time = Mathf.Max (time, PANEL_TIME);
					usedAbilitiesData.Add (Ability.ReturnToHandR, index);
				}
				break;
			case Ability.PartySwap:
				time = Mathf.Max (time, PANEL_TIME);
				Army ours = card.Army;
				// Three passes: auras and death handlers are stripped from every card while both
				// boards are unchanged, then the cards swap slots, then auras are reapplied
				// against the other army. Mixing these steps would count auras on a board that is
				// half swapped.
				for (int k = 0; k < CardsCollection.PARTY_SIZE; k++) {
					if (enemy.Party[k] != null) {
						enemy.Party[k].PrepareForExclude (ours);
					}
					if (ours.Party[k] != null) {
						ours.Party[k].PrepareForExclude (enemy);
					}
				}
				// Each card keeps its slot number k and only changes side; a slot empty on one
				// side simply moves its card across.
				for (int k = 0; k < CardsCollection.PARTY_SIZE; k++) {
					if (enemy.Party[k] != null) {
						if (ours.Party[k] != null) {
							Card save = ours.Party[k];
							Card theirs = enemy.Party[k];
							ours.Party.Remove(save);
							enemy.Party.Remove(theirs);
							enemy.Party.Insert (k, save);
							ours.Party.Insert (k, theirs);
						} else {
							Card save = enemy.Party[k];
							enemy.Party.Remove(save);
							ours.Party.Insert(k, save);
						}
					} else if (ours.Party[k] != null) {
						Card save = ours.Party[k];
						ours.Party.Remove(save);
						enemy.Party.Insert(k, save);
					}
				}
				for (int k = 0; k < CardsCollection.PARTY_SIZE; k++) {
					if (enemy.Party[k] != null) {
						enemy.Party[k].PostInclude (ours, k);
					}
					if (ours.Party[k] != null) {
						ours.Party[k].PostInclude (enemy, k);
					}
				}
				break;
			case Ability.BombSummon:
				// The chosen slot is recorded even when it is -1 for a full party, so a replay
				// skips the summon the same way.
				if (abilityData == null) {
					index = card.Army.Party.GetRandomEmptySlot ();
					usedAbilitiesData.Add (Ability.BombSummon, index);
				} else {
					index = (int)abilityData;
				}
				if (index < 0) {
					break;
				}
				
				Card.SummonToken (Card.Type.BombToken, card.Level, card.Army, index);
				break;
			case Ability.SoldierSummon:
				if (abilityData == null) {
					index = card.Army.Party.GetRandomEmptySlot ();
					usedAbilitiesData.Add (Ability.SoldierSummon, index);
				} else {
					index = (int)abilityData;
				}
				if (index < 0) {
					break;
				}
				Card.SummonToken (Card.Type.SoldierToken, card.Level, card.Army, index);
				break;
			case Ability.ReleaseBikers:
				// Fills every empty slot of the caster's party with a token at the caster's level.
				for (int k = 0; k < CardsCollection.PARTY_SIZE; k++) {
					if (card.Army.Party.Cards[k] == null) {
						Card.SummonToken (Card.Type.BikerToken, card.Level, card.Army, k);
					}
				}
				break;
			case Ability.ReleaseLikes:
				for (int k = 0; k < CardsCollection.PARTY_SIZE; k++) {
					if (card.Army.Party.Cards[k] == null) {
						Card.SummonToken (Card.Type.LikeToken, card.Level, card.Army, k);
					}
				}
				break;
			}
		}

		// Callers get null rather than an empty dictionary when no choices were made.
		if (usedAbilitiesData.Count == 0) {
			usedAbilitiesData = null;
		}
		return usedAbilitiesData;
	}
	
	/// <summary>
	/// Adds handlers to the card's delegates for each trigger or aura ability it has. Each call
	/// adds another set, so the code clears OnDeath before subscribing again when a card moves
	/// between parties.
	/// </summary>
	public static void ActivateTriggers (this Card card, Army enemy)
	{
		for (int i = 0; i < card.Abilities.Count; i++) {
			switch (card.Abilities [i]) {
			case Ability.Heal:
				// Heals one random damaged unit in the card's army by 1 at end of turn, then
				// invokes callback so the caller's end-of-turn flow continues.
				card.OnEndOfTurn += (c, e, data, callback) =>
				{
					int index = card.Army.Party.ApplyToRandomUnit(t =>
					{
						t.HP += 1;
						if (t.View != null) {
							t.View.transform.HealEffect ();
						}
					}, f => f.HP < f.MaxHP);
					if (index >= 0 && card.View != null) {
						((card.View as CardView)).ReflectionEffect ();
					}
					if (callback != null) {
						callback ();
					}
					return null;
				};
				break;
			case Ability.Boom:
				card.OnDeath += (d, e, data, callback) =>
				{
					// ReturnToHand and PrepareForExclude raise OnDeath with a null second
					// argument. So Boom and DeathKill fire only on a real death, while the aura
					// handlers below also run when a card just leaves.
					if (e != null) {
						enemy.ApplyToRandomTarget(c => 
						{
							// Random.Next(2, 5) excludes the upper bound, so the damage is 2, 3 or
							// 4.
							c.HP -= Help.Random.Next (2, 5);
							if (c.View != null) {
								c.View.transform.BlazeEffect ();
							}
							if (c.HP <= 0) {
								c.Destroy (card.Army);
							}
						}, f => f.HP > 0);
					}
					return null;
				};
				break;
			case Ability.DeathKill:
				card.OnDeath += (d, e, data, callback) => 
				{
					if (e != null) {
						enemy.Party.ApplyToRandomUnit(c => 
                    	{
	                        if (c.View != null) {
								c.View.transform.BlazeEffect ();
							}
							c.Destroy (card.Army);
                    	}, f => f.HP > 0);
					}
                    return null;
				};
				break;
			case Ability.ShieldsUpAura:
				card.OnDeath += (d, e, data, callback) => 
				{
					// Takes back the shields this card's aura gave, unless another ShieldsUpAura
					// holder still covers the party.
					DispellAura (d, Ability.ShieldsUpAura, Ability.Shield, c => c.DeactivateShield ());
                    return null;
				};
				break;
			case Ability.HasteAura:
				card.OnDeath += (d, e, data, callback) => 
				{
					DispellAura (d, Ability.HasteAura, Ability.Haste, c => c.DeactivateHaste ());
					return null;
				};
				break;
			case Ability.DoubleTurnAura:
				card.OnDeath += (d, e, data, callback) => 
				{
					DispellAura (d, Ability.DoubleTurnAura, Ability.DoubleTurn, 
						c => c.DeactivateDoubleTurn ());
	                return null;
				};
				break;
			case Ability.AttackUpAura:
				card.OnDeath += (d, e, data, callback) => 
				{
					// Undoes the +1 this card's AttackUpAura gave every other unit in its army.
					d.Army.Party.ApplyToAllUnits(c => c.RealATK--, f => f != d);
	                return null;
				};
				break;
			case Ability.AttackUpAuraN2:
				card.OnDeath += (d, e, data, callback) => 
				{
					d.Army.Party.ApplyToAllUnits(c => c.RealATK -= 2, f => f != d);
	                return null;
				};
				break;
			case Ability.AttackDebuffAura1:
				card.OnDeath += (d, e, data, callback) => 
				{
					// Undoes this card's -1 debuff on the enemy army captured when the handler was
					// subscribed.
					enemy.Party.ApplyToAllUnits(c => c.RealATK++);
	                return null;
				};
				break;
			}
		}
	}

	/// <summary>
	/// Decides what to take back when an aura source leaves. It counts the aura entries on the
	/// other party cards. With exactly one entry, only that holder loses the effect, because it was
	/// the only unit covered by the leaving source alone. With two or more, the effect stays
	/// everywhere. With none, every other unit that has the effect without it being inborn loses
	/// it.
	/// </summary>
	private static void DispellAura (Card source, Ability aura, Ability auraEffect, Action<Card> dispell)
	{
		Card target = null;
		for (int i = 0; i < CardsCollection.PARTY_SIZE; i++) {
			if (source.Army.Party.Cards[i] == source || source.Army.Party.Cards[i] == null ||
				source.Army.Party.Cards[i].Abilities == null) {
				continue;
			}
			for (int j = 0; j < source.Army.Party.Cards[i].Abilities.Count; j++) {
				if (source.Army.Party.Cards[i].Abilities[j] != aura) {
					continue;
				}
				if (target == null) {
					target = source.Army.Party.Cards[i];
				} else {
					return;
				}
			}
		}
		if (target != null) {
			dispell (target);
		} else {
			source.Army.Party.ApplyToAllUnits(c => dispell (c), 
				f => f != source && f.Have (auraEffect) && !f.HaveInborn (auraEffect));
		}
	}
	
	/// <summary>
	/// With a view, the damage and the destroy check run in the Shot callback once the animation
	/// reaches the target, after delay. Without a view they happen at once. enemy is passed on to
	/// Destroy.
	/// </summary>
	private static void AbilityShot (this Card source, IUnit target, int damage, Army enemy, float delay = 0)
	{
		if (source.View != null) {
			((source.View as CardView)).Shot(target.View, damage, () => 
			{
				target.HP -= damage;
				if (target.HP <= 0) {
					target.Destroy (enemy);
				}
				return target.HP <= 0 ? Card.HitResult.EnemyDead : Card.HitResult.AllAlive;
			}, delay);
		} else {
			target.HP -= damage;
			if (target.HP <= 0) {
				target.Destroy (enemy);
			}
		}
	}

	/// <summary>
	/// OnDeath is raised with a null second argument so aura bonuses are undone without death
	/// effects, then cleared. After that the card leaves the party, joins target's hand and is
	/// reset.
	/// </summary>
	private static void ReturnToHand (this Card c, Army target)
	{
		if (c.OnDeath != null) {
			c.OnDeath(c, null, null, null);
			c.OnDeath = null;
		}
		c.Army.Party.Remove (c);
		target.Hand.Add (c);
		if (target.HandView != null) {
			target.HandView.Sort ();
		}
		c.Reset ();
		if (c.View != null) {
			((c.View as CardView)).FixZoneView(c.Army.IsPlayer);
			Events.Instance.Raise (new CardZoneChangedEvent(c, CardZoneChangedEvent.Zone.Hand, 
																					c.Army.IsPlayer));
		}
	}

	/// <summary>
	/// PrepareForExclude gets target, the card's current enemy. After the move the old army, ours,
	/// is the enemy, so aura bonuses and triggers are rebuilt against it. The view then eases to
	/// the new slot in 0.3 s, slightly in front of it on z.
	/// </summary>
	private static void ChangeParty (this Card c, Army target, int targetSlot)
	{
		Army ours = c.Army;
		c.PrepareForExclude (target);
		c.Army.Party.Remove (c);
		target.Party.Insert (targetSlot, c);
		c.ManageAuras (ours, true);
		c.ActivateAuras (ours);
		c.ActivateTriggers (ours);
		if (c.View != null && c.Army.PartyView != null) {
			c.View.RunAction (new ActionEaseExponentialOut (new ActionPositionTo(c.Army.PartyView.Slots[targetSlot].transform.position +
			                                              new Vector3(0, 0, -0.1f), 0.3f)));
		}
		if (c.View != null) {
			Events.Instance.Raise (new CardZoneChangedEvent(c, CardZoneChangedEvent.Zone.Party, 
																					c.Army.IsPlayer));
		}
	}

	/// <summary>
	/// Must run while the card is still in its old party, since ManageAuras reads the card's
	/// current Army to work out the bonuses to remove.
	/// </summary>
	private static void PrepareForExclude (this Card c, Army enemy)
	{
		c.ManageAuras (enemy, false);
		if (c.OnDeath != null) {
			c.OnDeath(c, null, null, null);
			c.OnDeath = null;
		}
	}

	/// <summary>
	/// Must run once the card is in its new slot. It adds the board's bonuses to the card, spreads
	/// the card's own auras, resubscribes its triggers and moves its view.
	/// </summary>
	private static void PostInclude (this Card c, Army enemy, int slot)
	{
		c.ManageAuras (enemy, true);
		c.ActivateAuras (enemy);
		c.ActivateTriggers (enemy);
		if (c.View != null) {
			if (c.Army.PartyView != null) {
				c.View.RunAction (new ActionEaseExponentialOut (new ActionPositionTo(c.Army.PartyView.Slots[slot].transform.position +
				                                              new Vector3(0, 0, -0.1f), 0.3f)));
			}
			Events.Instance.Raise (new CardZoneChangedEvent(c, CardZoneChangedEvent.Zone.Party, 
																					c.Army.IsPlayer));
		}
	}
	
	/// <summary>
	/// Deals exactly 1 damage and does not destroy its own target. Units are destroyed only when a
	/// death list is given, and then every unit in it with HP at or below 0 is destroyed, crediting
	/// the source's army.
	/// </summary>
	private static void DelayedDeathShoot (this Card source, IUnit target, float delay, List<IUnit> death)
	{
		if (source.View != null) {
			((source.View as CardView)).Shot(target.View, 1, () => 
			{
				target.HP--;
				if (death != null) {
					for (int i = 0; i < death.Count; i++) {
						if (death[i].HP <= 0) {
							death[i].Destroy (source.Army);
						}
					}
				}
				return Card.HitResult.AllAlive;
			}, delay);
		} else {
			target.HP--;
			if (death == null) {
				return;
			}
			for (int i = 0; i < death.Count; i++) {
				if (death[i].HP <= 0) {
					death[i].Destroy (source.Army);
				}
			}
		}
	}

	/// <summary>
	/// Loads the Heal particle prefab from Resources on each call and places it 10 units below the
	/// target and 2 nearer on z.
	/// </summary>
	private static void HealEffect (this Transform target)
	{
		SoundManager.Instance.PlaySfx (Audio.CardHeal, false);
		GameObject prefab = Resources.Load <GameObject>("Particles/Heal");
		GameObject eff = UnityEngine.Object.Instantiate (prefab) as GameObject;
		eff.transform.position = target.position + new Vector3(0, -10, -2);
	}

	/// <summary>
	/// Builds a temporary animated sprite at an offset from the target, plays "Blaze" and destroys
	/// it after 0.6 s.
	/// </summary>
	private static void BlazeEffect (this Transform target)
	{	
		SoundManager.Instance.PlaySfx ("Audio/Cards/Rad_attack", false);
		GameObject go = new GameObject ("Blaze");
		tk2dSprite sprite = go.AddComponent <tk2dSprite> ();
		tk2dSpriteAnimator animator = sprite.gameObject.AddComponent <tk2dSpriteAnimator> ();
		animator.Library = AnimLib.CardEffects;
		animator.transform.position = target.position + new Vector3 (-10, -70, -3);
		animator.Play ("Blaze");
		UnityEngine.Object.Destroy (animator.gameObject, 0.6f);
	}

	/// <summary>
	/// Spreads this card's auras to its own party, or the debuff to the enemy party. atkOnly limits
	/// it to the attack-up auras. ex keeps one card out of the shield and attack auras and the
	/// debuff. Haste and double turn skip units that already have them, so a unit gets each at most
	/// once.
	/// </summary>
	public static void ActivateAuras (this Card card, Army enemy, bool atkOnly = false, Card ex = null)
	{
		for (int i = 0; i < card.Abilities.Count; i++) {
			switch (card.Abilities [i]) {
			case Ability.HasteAura:
				if (atkOnly) {
					break;
				}
				card.Army.Party.ApplyToAllUnits(c => 
				{
					c.Abilities.Add (Ability.Haste);
					c.ActivateHaste ();
				}, f => f != card && !f.Have (Ability.Haste));
				break;
			case Ability.DoubleTurnAura:
				if (atkOnly) {
					break;
				}
				card.Army.Party.ApplyToAllUnits(c => 
				{
					c.Abilities.Add (Ability.DoubleTurn);
					c.ActivateDoubleTurn ();
				}, f => f != card && !f.Have (Ability.DoubleTurn));
				break;
			case Ability.ShieldsUpAura:
				if (atkOnly) {
					break;
				}
				card.Army.Party.ApplyToAllUnits(c => 
				{
					bool haveShield = false;
					for (int j = 0; j < c.Abilities.Count; j++) {
						if (c.Abilities [j] == Ability.Shield) {
							haveShield = true;
							break;
						}
					}
					if (!haveShield) {
						c.Abilities.Add (Ability.Shield);
						c.ActivateShield ();
					}
				}, f => f != card && f != ex);
				break;
			case Ability.AttackUpAura:
				card.Army.Party.ApplyToAllUnits(c => c.RealATK++, f => f != card && f != ex);
				break;
			case Ability.AttackUpAuraN2:
				card.Army.Party.ApplyToAllUnits(c => c.RealATK += 2, f => f != card && f != ex);
				break;
			case Ability.AttackDebuffAura1:
				if (!atkOnly) {
					enemy.Party.ApplyToAllUnits(c => c.RealATK--, f => f != ex);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Totals what other cards give this card: allied attack auras add 1 or 2, and each enemy
	/// AttackDebuffAura1 subtracts 1. For example, two AttackUpAura allies, one AttackUpAuraN2 ally
	/// and one debuffing enemy give 1+1+2-1 = 3. activate adds the total and deactivate subtracts
	/// it, so both calls must see the same boards.
	/// </summary>
	public static void ManageAuras (this Card card, Army enemy, bool activate, bool statsOnly = false)
	{
		bool shieldsUpAura = false;
		bool hasteAura = false;
		bool doubleTurnAura = false;
		int attackDifference = 0;

		for (int i = 0; i < CardsCollection.PARTY_SIZE; i++) {
			if (card.Army.Party.Cards[i] != null && card.Army.Party.Cards[i] != card) {
				for (int j = 0; j < card.Army.Party.Cards[i].Abilities.Count; j++) {
					switch (card.Army.Party.Cards[i].Abilities[j]) {
					case Ability.AttackUpAura:
						attackDifference++;
						break;
					case Ability.AttackUpAuraN2:
						attackDifference += 2;
						break;
					case Ability.ShieldsUpAura:
						shieldsUpAura = true;
						break;
					case Ability.HasteAura:
						hasteAura = true;
						break;
					case Ability.DoubleTurnAura:
						doubleTurnAura = true;
						break;
					}
				}
			}
			if (enemy.Party.Cards[i] != null) {
				for (int j = 0; j < enemy.Party.Cards[i].Abilities.Count; j++) {
					switch (enemy.Party.Cards[i].Abilities[j]) {
					case Ability.AttackDebuffAura1:
						attackDifference--;
						break;
					}
				}
			}
		}
		if (activate) {
			if (!statsOnly) {
				if (shieldsUpAura && !card.Have (Ability.Shield)) {
					card.Abilities.Add (Ability.Shield);
					card.ActivateShield ();
				}
				if (hasteAura && !card.Have (Ability.Haste)) {
					card.Abilities.Add (Ability.Haste);
					card.ActivateHaste ();
				}
				if (doubleTurnAura && !card.Have (Ability.DoubleTurn)) {
					card.Abilities.Add (Ability.DoubleTurn);
					card.ActivateDoubleTurn ();
				}
			}
			card.RealATK += attackDifference;
		} else {
			if (!statsOnly) {
				// Only granted effects are removed; a shield, haste or double turn the card has
				// from birth stays.
				if (shieldsUpAura && card.Have (Ability.Shield) && !card.HaveInborn (Ability.Shield)) {
					card.DeactivateShield ();
				}
				if (hasteAura && card.Have (Ability.Haste) && !card.HaveInborn (Ability.Haste)) {
					card.DeactivateHaste ();
				}
				if (doubleTurnAura && card.Have (Ability.DoubleTurn) && !card.HaveInborn (Ability.DoubleTurn)) {
					card.DeactivateDoubleTurn ();
				}
			}
			card.RealATK -= attackDifference;
		}
	}
}
