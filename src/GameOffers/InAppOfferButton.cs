/*
 * Shows an in-app offer as a single buy button whose label is the fetched price. Awake builds the
 * button while AddComponent runs, so the button exists before Create calls Load, and Load can
 * attach an old-price label to it. A press buys when price info exists and otherwise retries the
 * fetch. Locking swaps the label for a waiting indicator, and the indicator's presence keeps
 * repeated lock or unlock calls from stacking. An accepted result plays a money sound; a rejected
 * one shows a popup message that slides in and then out.
 */
using System;
using UnityEngine;
using Alpha;
using Hive.InAppPurchases;
using Hive.Utils;

public class InAppOfferButton: InAppOffer
{

	public InAppOfferButton() : base()
	{
	}

	/// <summary>
	/// The setter only has an effect once Awake has created the button; assignments before that are
	/// dropped.
	/// </summary>
	public AudioClip ClickSfx
	{
		set
		{
			if (_button != null)
			{
				_button.ClickSfx = value;
			}
		}
	}

	#region Fields
	private KSlicedButton _button;
	private OldPriceLabel _oldPriceLabel;
	private UIWaitingIndicator _indicator;
	#endregion

	public static InAppOfferButton Create(InAppProduct product, InAppProduct additionalProduct, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.Autoload)
	{
		InAppOfferButton offer = new GameObject("InAppOfferButton").AddComponent<InAppOfferButton>();
		offer.Load(product, additionalProduct, size, flags);
		return offer;
	}

	#region Overrides

	protected override void Awake()
	{
		base.Awake();
		
		this._button = new GameObject("Buy").AddComponent<KSlicedButton>();
		this._button.CollectionPath = "Atlases/Gameplay/Gameplay";
		this._button.NormalSpritePath = "Rect";
		this._button.FontPath = "Fonts/Rodchenko";
		this._button.FontSize = 34;
		this._button.NormalColor = Palette.MoneyGreen;
		this._button.DisabledColor = Palette.MoneyGreen;
		this._button.TextColor = Color.black;
		this._button.Text = string.Empty;
		this._button.Load();
		this._button.transform.parent = this.transform;
		this._button.transform.localPosition = Vector3.zero;
		this._button.OnPressed += delegate(object sender, EventArgs args)
		{
			// Without price info a press only re-requests prices, so a failed fetch can be retried
			// from the button.
			if(this.HasProductInfo)
			{
				this.Purchase();
			}
			else
			{
				this.RequestProductsData();
			}
		};
	}

	public override void Load(InAppProduct product, InAppProduct additionalProduct, Vector2 size,
	                          InAppOfferFlags flags)
	{
		// The old-price label is created before base.Load because an autoloaded response, which
		// can arrive immediately in free mode, writes into it.
		if((flags & InAppOfferFlags.Save50) != 0)
		{
			this._oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
			this._oldPriceLabel.FontPath = "Fonts/Rodchenko";
			this._oldPriceLabel.FontSize = 26;
			this._oldPriceLabel.Color = Color.black;
			this._oldPriceLabel.Text = string.Empty;
			this._oldPriceLabel.Load();
			this._oldPriceLabel.transform.parent = this._button.transform;
			this._oldPriceLabel.transform.localRotation = Quaternion.Euler(0, 0, 10);
		}
		base.Load(product, additionalProduct, size, flags);
		// base.Load settles _size, so the button layout is applied afterwards.
		UpdateView();
	}

	public KButton Button
	{
		get
		{
			return this._button;
		}
	}

	protected override void UpdateView()
	{
		this._button.Size = this._size;
		if (this._oldPriceLabel != null)
		{
			// The old-price label sits a quarter of the width left of centre on the top edge, so a
			// 260x76 button places it at (-65, 38).
			this._oldPriceLabel.transform.localPosition = new Vector3( - this._button.Size.x * 0.25f, this._button.Size.y * 0.5f, -0.1f);
		}
	}
	/// <summary>
	/// the size
	/// </summary>
	public override Vector2 Size
	{
		get { return base.Size; }
		// Changing the size re-applies the button and label layout.
		set { base.Size = value; UpdateView(); }
	}

	protected override void LockInterface()
	{
		// An existing indicator means the button is already locked, so nothing more is created.
		if(_indicator != null)
		{
			return;
		}
		_button.State = KButton.States.Disabled;
		// The price label is hidden so the indicator appears in its place on the disabled button.
		_button.Label.gameObject.SetActive(false);
		this._indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
		_indicator.LayerId = Layer;
		_indicator.transform.parent = this._button.transform;
		_indicator.transform.localPosition = new Vector3(0, -8, -0.1f);
		_indicator.transform.localScale = new Vector3(1, 1, 1);
		_indicator.Color = new Color(0,0,0,1);
	}
	
	protected override void UnlockInterface()
	{
		if(_indicator == null)
		{
			return;
		}
		_button.State = KButton.States.Normal;
		Destroy(_indicator.gameObject);
		_indicator = null;
		
		_button.Label.gameObject.SetActive(true);
	}
	
	protected override void OnProductsDataResponse(object sender, InAppEventArgs args)
	{
	
		base.OnProductsDataResponse(sender, args);

		// After base handling, FormattedPrice holds the fetched price, "Free", or "N/A" on
		// failure.
		_button.Text = this._product.FormattedPrice;
		if (_oldPriceLabel != null)
		{
			if(this.AdditionalProduct != null)
			{    // для "Save 50"
				// The second product's price is shown as the old price next to the main one.
				_oldPriceLabel.Text = _additionalProduct.FormattedPrice;
			}
			else
			{
				_oldPriceLabel.Text = string.Empty;
			}
		}
	}

	protected override void OnOfferResult(GameOfferResultCode result)
	{
		if(result == GameOfferResultCode.Accepted)
		{
			SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase");
		}
		else if(result == GameOfferResultCode.Rejected)
		{
			InAppOfferButton.ShowPopupMessage();
		}
		// Sound and popup are handled first, then the base class reports the result.
		base.OnOfferResult(result);
	}

	public static void ShowPopupMessage(string message = null)
	{
		if(message == null)
		{
			// Without an explicit message, the localized canceled-transaction text is used.
			message = LangLibrary.GetText("IAP.TransactionCanceled");
		}

		KGUI msgContainer = new GameObject("Message").AddComponent<KGUI>();
		msgContainer.gameObject.layer = 9;
		// The banner is 2 units wider and 8 units shorter than the top panel size.
		msgContainer.Size = new Vector2(GameConst.GUI_TOP_PANEL_SIZE.x + 2, GameConst.GUI_TOP_PANEL_SIZE.y - 8);
				RectMesh rm = new GameObject("Message").AddComponent<RectMesh>();
				rm.gameObject.layer = 9;
				rm.Build(msgContainer.Size, new Color32(73,16,67, 255));
				rm.transform.parent = msgContainer.transform;
				rm.transform.localPosition = Vector3.zero;

				KText lbl = new GameObject("Text").AddComponent<KText>();
				lbl.gameObject.layer = 9;
				lbl.transform.parent = msgContainer.transform;
				lbl.transform.localPosition = new Vector3(0,0,-0.1f);
				lbl.FontPath = "Fonts/Rodchenko";
				lbl.FontSize = 22;
				lbl.Color = Color.white;
				lbl.Text = message;

		Vector3 msgPosition = Help.ScreenCenter;
		// The banner starts with its centre half its height above the top edge, so it begins off
		// screen. It slides down by its full height, stays 3 seconds, slides back up, and then
		// destroys itself.
		msgPosition.y = Help.TargetScreenMax.y + msgContainer.Size.y * 0.5f;
		msgPosition.z = -20;
		msgContainer.transform.localPosition = msgPosition;
		
		float animTime = 0.5f;
		msgContainer.RunAction(new ActionSequence(
			new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(0, -msgContainer.Size.y), animTime)),
			new ActionDelay(3),
			new ActionEaseExponentialIn(new ActionPositionBy(new Vector3(0, msgContainer.Size.y), animTime)),
			new ActionDestroy(msgContainer.gameObject)));
	}
	#endregion
}
