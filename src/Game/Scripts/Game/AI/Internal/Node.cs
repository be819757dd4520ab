/*
 * Holds one state of a simulated turn as a node in a search tree. The constructor rebuilds both
 * armies through Clone calls that take the new army as owner, and it attaches the shared static
 * play handler to every hand and party. CreateChild builds a successor from this node's armies and
 * links it to its parent; the caller then changes the child and sets RecAction. Weight scores a
 * state from the enemy side, and InnerWeight takes the best score over a whole subtree.
 */
using System.Collections.Generic;
using UnityEngine;

using CardBattleHandler = CCG.CardBattleHandler;

namespace CCG
{
	public class Node
	{
		#region Static Handlers

		/// <summary>
		/// Shared by every node; the constructor hands it to both hands and both parties of each
		/// new node.
		/// </summary>
		static CardBattleHandler	cardPlayHandler = Card.OnCardPlay;

		#endregion

		#region Fields
		
		/// <summary>
		/// Zero for a root built by the constructor; CreateChild sets it to the parent's depth plus
		/// one.
		/// </summary>
		public int Depth; 
		public Army Player;
		public Army Enemy;
		
		/// <summary>
		/// The move that turned the parent's state into this one; left at its default on the root.
		/// </summary>
		public Action RecAction;
		public List<Node> Children;

		public Node Parent;

		#endregion

		#region Creation

		/// <summary>
		/// Source indexes the enemy hand for Play and the enemy party for Hit; Target is a party
		/// slot, or -1 when a Hit aims at the player's hero.
		/// </summary>
		public struct Action
		{
			public enum Type
			{
				Hit,
				Play,
				EndTurn,
			}
			
			public Type Move;

			public int	Source;
			public int	Target;

			public Dictionary<Ability, object> AbilitiesData;
		}

		public Node(Army player, Army enemy)
		{
			Children = new List<Node>();
			Player = new Army()
			{
				IsPlayer = true,
				Power = player.Power,
			};
			
			Player.Hero = player.Hero.Clone(Player);
			Player.Hand = player.Hand.Clone(Player);
			Player.Party = player.Party.Clone(Player);
			
			Enemy = new Army()
			{
				IsPlayer = false,
				Power = enemy.Power,
			};

			Enemy.Hero = enemy.Hero.Clone(Enemy);
			Enemy.Hand = enemy.Hand.Clone(Enemy);
			Enemy.Party = enemy.Party.Clone(Enemy);
			
			// Every hand and party of the node, on both sides, gets the same static handler.
			Player.Hand.SetCardsPlayHandler(cardPlayHandler);
			Player.Party.SetCardsPlayHandler(cardPlayHandler);
			
			Enemy.Hand.SetCardsPlayHandler(cardPlayHandler);
			Enemy.Party.SetCardsPlayHandler(cardPlayHandler);
		}

		public Node CreateChild()
		{
			Node child = new Node(Player, Enemy);
			child.Parent = this;
			child.Depth = Depth + 1;
			Children.Add(child);
			return child;
		}

		#endregion

		#region Analytics

        /// <summary>
        /// Positive when the enemy side outweighs the player side, so larger values favour the
        /// enemy.
        /// </summary>
        public int Weight
        {
            get
            {
                return Enemy.Weight - Player.Weight;
            }
        }

        /// <summary>
        /// The maximum of this node's own Weight and each child's InnerWeight, so a leaf returns
        /// its Weight. Example: Weight 3 with children scoring 1 and 5 gives 5; with children
        /// scoring 1 and 2 it stays 3.
        /// </summary>
        public int InnerWeight
        {
            get
            {
                if (Children.Count == 0)
                {
                    return Weight;
                }

                int bestWeight = Weight;
                for (int i = 0; i < Children.Count; i++)
                {
                    int currentWeight = Children[i].InnerWeight;
                    if (currentWeight > bestWeight)
                    {
                        bestWeight = currentWeight;
                    }
                }

                return bestWeight;
            }
        }

        #endregion

        #region Debug

        /// <summary>
        /// Lists only the enemy side: empty party slots print as null, units as type with HP then
        /// ATK, followed by the card types in the hand.
        /// </summary>
        public override string ToString()
        {
            string partyStr = string.Empty, handStr = string.Empty;

            for (int i = 0; i < Enemy.Party.Count; i++)
            {
                if (i > 0)
                {
                    partyStr += "; ";
                }

                if (Enemy.Party[i] == null)
                {
                    partyStr += "null";
                }
                else
                {
                    partyStr += string.Format("{0} ({1}/{2})", Enemy.Party[i].Data.Type, Enemy.Party[i].HP, Enemy.Party[i].ATK);
                }
            }

            for (int i = 0; i < Enemy.Hand.Count; i++)
            {
                if (i > 0)
                {
                    handStr += "; ";
                }

                handStr += Enemy.Hand[i].Data.Type;
            }

            return string.Format("Party: [{0}]\nHand: [{1}]", partyStr, handStr);
        }

        #endregion
    }
}
