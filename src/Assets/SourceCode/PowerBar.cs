/*
 * Draws a power bar with a "value / 9" counter box and a row of nine cross sprites, where lit
 * crosses show the current power. The Value setter clamps the number and recolours the crosses.
 * Reserve, NotEnough and Free recolour only the lit crosses, to preview a cost, show a shortfall
 * or clear that preview. IsPlayer flips the bar and switches the counter colours between the
 * player's and the opponent's look.
 */
using Alpha;
using System.Linq;
using UnityEngine;

public class PowerBar : KSlicedSprite
{
	const float X_SIZE = 22;
	const int MAX = 9;

	KSlicedSprite _countBack;
	KText _counter;
	KSlicedSprite _shadow;
	KSprite[] _crosses;

	int _value;
	public int Value
	{
		get{ return _value;}
		set{

			// Clamps to 0..MAX, so 12 becomes 9 and -3 becomes 0.
			_value = value < 0 ? 0 : value > MAX ? MAX : value;
			// Before Load the counter and crosses do not exist, so only the number is stored; Load
			// applies it again at its end.
			if(_counter == null) return;
			_counter.Text = string.Format("{0} / {1}",_value,MAX);

			for(int i = 0; i < MAX; i++)
			{
				_crosses[i].RunAction(new ActionColorTo(i < _value ? Color.white : Color.black,0.5f));
			}
		}
	}
	
	bool _isPlayer;
	public void IsPlayer(bool value, int power, bool force = false)
	{
		// Unless forced, nothing happens when the side is unchanged, so the power passed in is
		// then not applied.
		if(!force && _isPlayer == value) return;
		_isPlayer = value;
		// The colours and power are applied inside the flip callback, so the bar changes look
		// partway through the animation.
		Animations.HorizontalFlip(this,0,()=>{
			if(_isPlayer)
			{
				_countBack.Color = Palette.LightGreen;
				_counter.Color = Color.black;
			}
			else
			{
				_countBack.Color = Palette.Red;
				_counter.Color = Color.white;
			}
			Value = power;
		});
	}

	public override void Load()
	{
		float border = 11f/24;
		base.Load("Atlases/Cards/Cards","ManaBar");
		Color = Palette.DarkRed;
		base.SetBorder(border,border,border,border);
		
		_countBack = new GameObject("CountBack").AddComponent<KSlicedSprite>();
		_countBack.transform.parent = transform;
		_countBack.Load("Atlases/Cards/Cards","ManaBar");
		_countBack.SetBorder(border,border,border,border);
		_countBack.Size = new Vector2(79,53);
		
		_shadow = new GameObject("Shadow").AddComponent<KSlicedSprite>();
		_shadow.transform.parent = transform;
		_shadow.Color = new Color(1f,1f,1f,0.8f);
		_shadow.Load("Atlases/Cards/Cards","ManaBarShadow");
		border = 25f/59;
		_shadow.SetBorder(border,border,border,border);

		_counter = new GameObject("Counter").AddComponent<KText>();
		_counter.transform.parent = _countBack.transform;
		_counter.transform.localPosition = new Vector3(0,-2.5f,-0.1f);
		_counter.FontPath = "Fonts/Rodchenko";
		_counter.FontSize = 28;
		_counter.Load();
		
		GameObject cr = new GameObject("CrossesBar");
		cr.transform.parent = transform;
		
		_crosses = new KSprite[MAX];
		for(int i = 0; i < MAX ; i++)
		{
			var cross = new GameObject(i.ToString()).AddComponent<KSprite>();
			cross.transform.parent = cr.transform;
			cross.transform.localPosition = new Vector3(X_SIZE * i,0,0);
			cross.Color = Color.black;
			cross.Load("Atlases/Cards/Cards","Cross");
			_crosses[i] = cross;
		}
		
		// The bar is 79 + 220 = 299 wide; the count box sits at its left edge at (79 - 299)/2 - 1
		// = -111, and the crosses start at 79 - 149.5 + 22 = -48.5, spaced 22 apart.
		Size = new Vector2(_countBack.Size.x + 220,44f);
		_shadow.transform.localPosition = new Vector3(0f,-18,0.1f);
		_shadow.Size = Vector2.Max(new Vector2(Size.x + 26f,Size.y),_shadow.Sprite.GetBounds().size);
		_countBack.transform.localPosition = new Vector3((_countBack.Size.x-Size.x)/2 - 1, 0,-0.1f);
		cr.transform.localPosition = new Vector3(_countBack.Size.x - Size.x/2 + X_SIZE,0,-0.1f);
		
		Value = _value;
	}

	public void Reserve(int x)
	{
		// Greys the top x lit crosses from the highest down; with value 5 and x 2, crosses 4 and 3
		// turn grey, and x larger than value stops at cross 0.
		for(int i = _value - 1; x > 0 && i >= 0; i-- ,x--)
		{
			_crosses[i].RunAction(new ActionColorTo(Palette.ButtonsGray,0.2f));
		}
	}
	public void NotEnough()
	{
		for(int i = 0; i < _value ; i++)
		{
			_crosses[i].RunAction(new ActionColorTo(Palette.Red,0.2f));
		}
	}
	public void Free()
	{
		for(int i = 0; i < _value ; i++)
		{
			_crosses[i].RunAction(new ActionColorTo(Color.white,0.2f));
		}
	}
}
