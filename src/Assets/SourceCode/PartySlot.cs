/*
 * Shows a card slot and, for a card in the player's army that can attack, a repeating pulse above
 * it. Update fires a pulse every second from a pool of two sprites. Each pulse lasts 1.5 seconds,
 * so two sprites let one pulse overlap the next. When the card can no longer attack, all pulses
 * stop and are hidden.
 */
using UnityEngine;
using Alpha;

public class PartySlot : KGUI
{
	static readonly Color _attackAnimInactiveColor = new Color(Palette.MoneyGreen.r,Palette.MoneyGreen.g,Palette.MoneyGreen.b,0f);

	public CardView CardView;
	KSprite _slot;


	KSprite[] _attackAnimCache;
	float _attackAnimDelay;
	int _attackAnimNext = 0;

	bool _attackAnimStopped = true;
	public  override void Load()
	{
		_slot = gameObject.AddComponent<KSprite>();
		_slot.Color = new Color(1f,1f,1f,0.5f);
		_slot.Load("Atlases/Cards/Cards","Slot");

		//Attack Anim cache
		_attackAnimCache = new KSprite[2];

		for(int i = 0; i < _attackAnimCache.Length; i++)
		{
			_attackAnimCache[i] = new GameObject("AttackAnim").AddComponent<KSprite>();
			_attackAnimCache[i].transform.parent = transform;
			_attackAnimCache[i].ActionsLocalMode = true;
			_attackAnimCache[i].Color = _attackAnimInactiveColor;
			_attackAnimCache[i].Load("Atlases/Cards/Cards","AbleToHit");
		}

		base.Load();
	}
	public bool HideAbleToAttackAnimation
	{
		// True when the card has no army or belongs to the opponent; Update then does nothing. It
		// assumes CardView.Card is set.
		get{ return CardView.Card.Army == null || !CardView.Card.Army.IsPlayer;}
	}

	void Update()
	{
		if(CardView == null || HideAbleToAttackAnimation) return;

		if(!CardView.Card.AbleToAttack)
		{
			if(!_attackAnimStopped)
			{
				// The reset runs only once per stop, and the 1-second delay means the first pulse
				// comes a second after attacking becomes possible again.
				_attackAnimStopped = true;
				_attackAnimDelay = 1f;
				for(int i = 0; i < _attackAnimCache.Length; i++)
				{
					_attackAnimCache[i].StopAllActions();
					_attackAnimCache[i].Color = _attackAnimInactiveColor;
				}
				
			}
			return;
		}

		_attackAnimStopped = false;
		if(_attackAnimDelay <= 0)
		{
			_attackAnimDelay = 1f;
			// Alternates between the two pooled sprites: 0, 1, 0, and so on.
			int sprite = this._attackAnimNext;
			
			_attackAnimCache[sprite].transform.localScale = new Vector3(1f,1f,1f);
			_attackAnimCache[sprite].Color = Palette.MoneyGreen;
			_attackAnimCache[sprite].transform.localPosition = new Vector3(0f,105,0f);
			// Rises 20 units from y 105 while fading out and growing to 1.6 times its size over
			// 1.5 seconds; the sprite's scale, colour and position are reset above before each
			// reuse.
			_attackAnimCache[sprite].RunAction(new ActionEaseSinIn(new ActionUnion(new ActionPositionBy(0f,20f,0f,1.5f),new ActionOpacityTo(0f,1.5f),new ActionScaleTo(1.6f,1.5f))));
			
			_attackAnimNext++;
			if(_attackAnimNext == _attackAnimCache.Length)
				_attackAnimNext = 0;
		}
		_attackAnimDelay -= Time.deltaTime;
	}
}
