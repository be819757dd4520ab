/*
 * Builds an offer tile that trades stars for card packs. Create makes the object and sets Size
 * before calling the private Load, which builds a tinted background with an icon, a count text, a
 * caption and a star-priced button beneath it. Pressing the button runs BuyCards, which wraps
 * adding packs to the real player between OnBeforeAccepting and an Accepted result. When the
 * player lacks stars, the button instead switches the black market dialog to its goods page.
 */
using System;
using Alpha;
using Hive.Utils;
using UnityEngine;

public class CardsBundleOffer: GameOffer
{
	static Action we;

	public CardsBundleOffer() 
	{
	}

	/// <summary>
	/// Size has to be assigned before Load, because Load copies it onto the background sprite.
	/// </summary>
	public static CardsBundleOffer Create(Vector2 size, int number, Color backColor)
	{
		CardsBundleOffer offer = new GameObject("CardsBundle").AddComponent<CardsBundleOffer>();
		offer.name = "Cards Bundle";
		offer.Size = size;
		offer.Load(number, backColor);
		return offer;
	}

	#region KGUI implmentation
	public override int Layer
	{
		get
		{
			return this.gameObject.layer;
		}
		set
		{
			RuntimeTools.SetLayer(this.gameObject, value);
		}
	}

	/// <exception cref="System.NotSupportedException">This version is not supported</exception>
	public override void Load()
	{
		throw new NotSupportedException("BlackMarketDialog: Loading without parameters is not supported!");
	}
	#endregion

	#region Methods

	private void Load(int number, Color backColor)
	{
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.transform.parent = this.transform;
		_back.transform.localPosition = Vector3.zero;
		_back.Load(OfferAtlas, "Rect");
		_back.Size = Size;
		_back.Color = backColor;

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = _back.transform;
		// The icon sprite is picked by bundle number, so number 2 loads "cardsBundle2".
		_icon.Load(OfferAtlas, "cardsBundle" + number);
		_icon.transform.localPosition = new Vector3( - 160, Size.y * -0.5f + 0.5f, -0.1f);
		
		_counter = new GameObject("Counter").AddComponent<KText>();
		_counter.FontPath = "Fonts/Rodchenko";
		_counter.FontSize = 60;
		_counter.Color = Color.white;
		// The shown count is the bundle's pack count times ten, so a bundle of 3 packs reads "30".
		_counter.Text = (GameConst.GetCardsPacksInBundle(number)*10).ToString ();
		_counter.Load();
		_counter.transform.parent = _back.transform;

		_txt = new GameObject("Text").AddComponent<KText>();
		_txt.FontPath = "Fonts/Rodchenko";
		_txt.FontSize = 36;
		_txt.Color = Color.white;
		// The localized text is formatted with an empty argument, and TrimStart drops any
		// whitespace that placeholder leaves at the front.
		_txt.Text = string.Format(LangLibrary.GetText("UnlockCardDialog.CardsMany"), string.Empty).TrimStart();
		_txt.Load();
		_txt.transform.parent = _back.transform;


		// Both texts must already be loaded so their sizes are measured. The counter shifts left
		// by half the caption width and the caption shifts right by half the counter width. With a
		// 200-wide caption the counter sits at x = -100 + 110 = 10.
		_counter.transform.localPosition = new Vector3( - _txt.Size.x * 0.5f + 110f, 41, -4);
		_txt.transform.localPosition = new Vector3(_counter.Size.x * 0.5f + 130, 35, -4);

		_button = new GameObject("Button").AddComponent<DialogButton>();
		_button.Load(string.Empty, DialogButton.Resource.Stars, GameConst.GetCardsBundleCost(number));
		_button.transform.parent = _back.transform;
		_button.transform.localPosition = new Vector3(120, -30, -1);
		_button.Size = new Vector2(260f, 76);
		_button.NotEnoughStartsAction = delegate() {
			BlackMarketDialog.Instance.SwitchTo(BlackMarketPages.Goods);
		};
		
		_button.OnPressed += delegate(object sender, EventArgs args) {
			this.BuyCards(number);
		};
		
		// A size left at zero falls back to the shared default offer size.
		if(this._size == Vector2.zero)
		{
			this._size = GameOffer.OfferDefaultSize;
		}
		this._isLoaded = true;
	}

	protected override void LockInterface()
	{
		_button.State = KButton.States.Disabled;
		base.LockInterface();
	}
	
	protected override void UnlockInterface()
	{
		_button.State = KButton.States.Normal;
		base.UnlockInterface();
	}

	private void BuyCards(int number)
	{
		this.OnBeforeAccepting();
		// The player receives the same pack count that the counter showed divided by ten.
		Player.RealPlayer.CardPacks += GameConst.GetCardsPacksInBundle(number);
		this.OnOfferResult(GameOfferResultCode.Accepted);
	}
	#endregion

	#region Fields
	private KSlicedSprite _back;
	private KSprite _icon;
	private KText _counter;
	private KText _txt;
	private DialogButton _button;
	#endregion
}
