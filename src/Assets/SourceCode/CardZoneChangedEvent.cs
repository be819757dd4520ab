/*
 * Holds one card's move into the hand or party zone, with its side and an optional play-trigger
 * flag.
 */
using UnityEngine;

public class CardZoneChangedEvent : GameEvent {
	public enum Zone
	{
		Hand,
		Party,
	}
	public Card Card;
	public Zone TargetZone;
	public bool IsPlayer;
	public bool PlayTrigger;

	public CardZoneChangedEvent(Card card,Zone zone,bool isPlayer,bool playTrigger = false) {
		Card = card;
		TargetZone = zone;
		IsPlayer = isPlayer;
		PlayTrigger = playTrigger;
	}
}
