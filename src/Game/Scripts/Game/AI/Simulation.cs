/*
 * Picks the enemy's next move by a shallow tree search. Execute builds a root node from the given
 * armies and calls Step, which adds one child for each enemy attack or card play and then expands
 * those children once more. Execute then picks the root child whose subtree reaches the highest
 * InnerWeight. HitHero and HitUnits add one child for each pairing of an attack-ready enemy unit
 * with a target, and Step adds the card-play children itself; each child stores the move that
 * produced it in RecAction. If no move exists, or the best one falls too far below the current
 * score, an end-turn action is returned instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CCG
{
	public static class Simulation
	{
		/// <summary>
		/// Step only recurses into the children of nodes whose depth is below this value. With 1,
		/// the root's children are expanded, and their own children are scored but never expanded.
		/// </summary>
		const int TREE_DEPTH = 1;
		/// <summary>
		/// The largest drop below the current Weight that a chosen move may still cause; see the
		/// check in Execute.
		/// </summary>
		const int MAXIMUM_NON_WINNING_LOSS = 4;

		public static Node.Action Execute(Army player, Army enemy)
		{
			Node current = new Node(player, enemy);
			Step(current);

            Node bestNode = null;
            int currentWeight = current.Weight;
            int bestWeight = int.MinValue;

			for (int j = 0; j < current.Children.Count; j++)
            {
                int weight = current.Children[j].InnerWeight;
                // The strict comparison keeps the first child when scores tie.
                if (bestWeight < weight)
                {
                    bestWeight = weight;
                    bestNode = current.Children[j];
                }
            }

			// Example: a current Weight of 10 and a best of 5 gives -5 < -4, so the turn ends; a
			// best of 6 gives -4 and the move is returned. This branch is also taken when Step
			// produced no children.
			if (bestNode == null || bestWeight - currentWeight < -MAXIMUM_NON_WINNING_LOSS)
			{
				return new Node.Action()
				{
					Move = Node.Action.Type.EndTurn
				};
			}

			// Only the root child's move is returned, even when its score comes from a deeper
			// node.
			return bestNode.RecAction;
		}

		static void Step(Node node)
		{
			// Entries for party slots follow the party's indices, and the last entry tells whether
			// the player's hero can be targeted.
			bool[] playerTargetsMask = node.Player.GetTargetsMask();
			bool hitPlayer = false;

			//Kill them if possible

			if (playerTargetsMask[playerTargetsMask.Length - 1])
			{
				// Sums the ATK of every enemy unit able to attack; if the total covers the player
				// hero's HP, only hero attacks are added here.
				int damage = 0;
				for (int i = 0; i < node.Enemy.Party.Count; i++)
				{
					if (node.Enemy.Party[i] != null && node.Enemy.Party[i].AbleToAttack)
					{
						damage += node.Enemy.Party[i].ATK;
					}
				}

				if (damage >= node.Player.Hero.HP)
				{
					HitHero(node);
					hitPlayer = true;
				}
			}

			//Defend if they can kill us

			if (node.Enemy.Party.GetTaunters() == null)
			{
				// Only checked when the enemy party has no taunters. If the player's attack-ready
				// units could deal at least the enemy hero's HP, attacks on player units are
				// added. Either branch sets hitPlayer and skips the normal turn below, and both
				// branches can fire together.
				int damage = 0;
				for (int i = 0; i < node.Player.Party.Count; i++)
				{
					if (node.Player.Party[i] != null && node.Player.Party[i].AbleToAttack)
					{
						damage += node.Player.Party[i].ATK;
					}
				}

				if (damage >= node.Enemy.Hero.HP)
				{
					HitUnits(node, playerTargetsMask);
					hitPlayer = true;
				}
			}

			// Normal turn: attacks on units, hero attacks when the hero is targetable, then card
			// plays.
			if (!hitPlayer)
            {
                HitUnits(node, playerTargetsMask);

                if (playerTargetsMask[playerTargetsMask.Length - 1])
                {
                    HitHero(node);
                }

                //Play each affordable card into the first free slot

                for (int i = 0; i < node.Enemy.Hand.Count; i++)
                {
                    // Cards costing more than the enemy's remaining Power are skipped.
                    if (node.Enemy.Hand[i].Data.Cost > node.Enemy.Power)
                    {
                        continue;
                    }

                    for (int j = 0; j < node.Enemy.Party.Count; j++)
                    {
                        if (node.Enemy.Party[j] != null)
                        {
                            continue;
                        }

                        Node child = node.CreateChild();
                        // Index i is reused in the child, which relies on the child's hand keeping
                        // the parent's card order.
                        Card card = child.Enemy.Hand[i];
                        child.Enemy.Hand.Remove(card);
                        child.Enemy.Party.Insert(j, card);
                        child.Enemy.Power -= card.Data.Cost;
						
						Dictionary<Ability, object> abilityData = null;

						// Whatever OnPlay returns is stored as the action's AbilitiesData.
						if (card.OnPlay != null)
						{
							abilityData = card.OnPlay(card, child.Player, null, null);
						}

						if (card.OnEndOfTurn != null)
						{
							card.OnEndOfTurn(card, child.Player, null, null);
						}
						
                        child.RecAction = new Node.Action()
                        {
                            Move = Node.Action.Type.Play,
                            Source = i,
                            Target = j,
                            AbilitiesData = abilityData
                        };

                        // Only the first empty slot is tried for each card, so each affordable
                        // card yields at most one child.
                        break;
                    }
                }
            }

            //Gen Childs

            if (node.Depth < TREE_DEPTH)
            {
                // Recurses into every child made above, attack children included.
                for (int i = 0; i < node.Children.Count; i++)
                {
                    Step(node.Children[i]);
                }
            }
		}

		static void HitHero(Node node)
		{
			for (int i = 0; i < node.Enemy.Party.Count; i++)
            {
                if (node.Enemy.Party[i] == null || !node.Enemy.Party[i].AbleToAttack)
                {
                    continue;
                }

                Node child = node.CreateChild();

				// The hit runs on the child's own units, and the Target of -1 marks the hero.
				child.Enemy.Party[i].Hit(child.Player.Hero, null);

                child.RecAction = new Node.Action()
                {
                    Move = Node.Action.Type.Hit,
                    Source = i,
                    Target = -1
                };
            }
		}

        static void HitUnits(Node node, bool[] mask)
        {
            for (int j = 0; j < node.Player.Party.Count; j++)
            {
				// Slots that are masked off or empty are skipped. Each remaining slot is paired
				// with every attack-ready enemy unit, one child per pair.
				if (!mask[j] || node.Player.Party[j] == null)
				{
					continue;
				}

				for (int i = 0; i < node.Enemy.Party.Count; i++)
                {
                    if (node.Enemy.Party[i] == null || !node.Enemy.Party[i].AbleToAttack)
                    {
                        continue;
                    }

                    Node child = node.CreateChild();

					child.Enemy.Party[i].Hit(child.Player.Party[j], null);

                    child.RecAction = new Node.Action()
                    {
                        Move = Node.Action.Type.Hit,
                        Source = i,
                        Target = j
                    };
                }
            }
        }
	}
}
