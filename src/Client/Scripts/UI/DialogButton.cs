/// <summary>
/// A sliced dialog button that can carry a price in a resource. Load styles it, picks a tint and
/// click sound from the resource, and adds an icon sprite and an optional counter label as child
/// objects. UpdateCost lays out the label, icon and counter and widens the button past the default
/// size when the content needs it. A press goes through CheckResources, which deducts star coins or
/// session money before the base press fires; for rewarded video it defers the press until the ad
/// reports success. The overridden SortingOrder, Layer and Color setters pass those values on to
/// the icon and counter.
/// </summary>
public class DialogButton : KSlicedButton
{
	public enum Resource
	{
		None,
		Money,
		Stars,
		RewardedVideo
	}

	public static readonly UnityEngine.Vector2 SIZE = new UnityEngine.Vector2(350f, 76f);

	public static readonly UnityEngine.Vector2 BIG_SIZE = new UnityEngine.Vector2(400f, 100f);

	public static readonly UnityEngine.Vector2 SMALL_SIZE = new UnityEngine.Vector2(228f, 100f);

	/// <summary>
	/// Set by Load; selects which branch CheckResources takes on each press.
	/// </summary>
	private DialogButton.Resource _currentResource;

	private KSprite _icon;

	private KText _count;

	/// <summary>
	/// Amount checked and deducted on press; also the number shown by the counter.
	/// </summary>
	private int _cost;

	public System.Action NotEnoughStartsAction;

	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		set
		{
			base.SortingOrder = value;
			if (this._icon != null)
			{
				this._icon.SortingOrder = value;
			}
			if (this._count != null)
			{
				this._count.SortingOrder = value;
			}
		}
	}

	public override int Layer
	{
		get
		{
			return base.Layer;
		}
		set
		{
			base.Layer = value;
			if (this._icon != null)
			{
				this._icon.gameObject.layer = value;
			}
			if (this._count != null)
			{
				this._count.gameObject.layer = value;
			}
		}
	}

	public override UnityEngine.Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
			if (this._icon != null)
			{
				// Only the button's alpha reaches the children, so fading the button fades them
				// while the icon keeps its own RGB tint.
				this._icon.Color = new UnityEngine.Color(this._icon.Color.r, this._icon.Color.g, this._icon.Color.b, value.a);
			}
			if (this._count != null)
			{
				this._count.Color = new UnityEngine.Color(this._count.Color.r, this._count.Color.g, this._count.Color.b, value.a);
			}
		}
	}

	protected override void Awake()
	{
		this._isLoaded = true;
		base.Awake();
	}

	public override void Load()
	{
		// Callers must use the overload with text, which sets the paths and fonts base.Load needs.
		throw new System.NotSupportedException("Loading DialogButton without parameters doesn't supported!");
	}

	public void Load(string text, DialogButton.Resource type = DialogButton.Resource.None, int count = -1, System.Nullable<UnityEngine.Color> color = null)
	{
		this._currentResource = type;
		this.CollectionPath = "Atlases/Gameplay/Gameplay";
		this.NormalSpritePath = "Rect";
		this.FontPath = "Fonts/MyriadPro";
		this.FontSize = 30;
		this.Text = text;
		this.TextOffsetY = 3f;
		this.TextColor = UnityEngine.Color.black;
		// An explicit color wins over the resource tint, so a Stars button with a color passed in
		// is not blue.
		if (color != null)
		{
			this.NormalColor = color.Value;
		}
		else if (type == DialogButton.Resource.Stars)
		{
			this.NormalColor = Palette.ButtonsBlue;
		}
		else if (type == DialogButton.Resource.Money || type == DialogButton.Resource.RewardedVideo)
		{
			this.NormalColor = Palette.MoneyGreen;
		}
		else
		{
			this.NormalColor = Palette.ButtonsGray;
		}
		// A disabled button keeps its normal tint.
		this.DisabledColor = this.NormalColor;
		UnityEngine.Color iconColor = UnityEngine.Color.white;
		string iconName = string.Empty;
		switch (type)
		{
		case DialogButton.Resource.Money:
			iconName = "MoneyIcon";
			this.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy");
			break;
		case DialogButton.Resource.Stars:
			iconName = "CoinsIcon";
			this.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_buy_star");
			break;
		case DialogButton.Resource.RewardedVideo:
			iconName = "AdsIcon";
			iconColor = Palette.VungleGreen;
			break;
		}
		// The label exists once base.Load returns, which UpdateCost relies on. The icon and
		// counter are created afterwards, so the property setters skipped them and their order and
		// layer are copied here.
		base.Load();
		if (!string.IsNullOrEmpty(iconName))
		{
			this._icon = new UnityEngine.GameObject("Icon").AddComponent<KSprite>();
			this._icon.transform.parent = this.transform;
			this._icon.SortingOrder = this.SortingOrder;
			this._icon.gameObject.layer = this.Layer;
			this._icon.Load("Atlases/Gameplay/Gameplay", iconName);
			this._icon.Color = iconColor;
			// A counter is only made when there is an icon and a non-negative count.
			if (count >= 0)
			{
				this._count = new UnityEngine.GameObject("Counter").AddComponent<KText>();
				this._count.transform.parent = this.transform;
				this._count.SortingOrder = this.SortingOrder;
				this._count.Layer = this.Layer;
				this._count.FontPath = "Fonts/Rodchenko";
				this._count.FontSize = 45;
				this._count.Color = UnityEngine.Color.black;
				this._count.Load();
			}
		}
		this.UpdateCost(count);
	}

	public void UpdateCost(int cost)
	{
		this._cost = cost;
		this.Label.transform.localPosition = new UnityEngine.Vector3(0f, this.TextOffsetY, -2f);
		// With a 100-wide label, a 40-wide icon and a 60-wide counter, width is 140, then 190,
		// then 260. That is under 350, so SIZE is kept.
		float width = (this.Label.Text == string.Empty) ? 20f : (this.Label.Size.x + 40f);
		if (this._icon != null)
		{
			width += this._icon.Size.x + 10f;
			this._icon.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
			if (this._count != null)
			{
				this._count.Text = Help.FormatMoney(this._cost);
				this._count.transform.localPosition = new UnityEngine.Vector3((this._icon.Size.x - this.Label.Size.x) * 0.5f, -4f, -4f);
				width += this._count.Size.x + 10f;
			}
			// The icon moves left by half the width of the label plus counter, less 5, and the
			// label moves right by half the width of the icon plus counter, plus 5. This centres
			// the group around the button.
			this._icon.transform.Translate((this.Label.Size.x + ((this._count != null) ? this._count.Size.x : 0f)) * -0.5f - 5f, 0f, 0f);
			this.Label.transform.Translate((this._icon.Size.x + ((this._count != null) ? this._count.Size.x : 0f)) * 0.5f + 5f, 0f, 0f);
		}
		this.Size = ((width > DialogButton.SIZE.x) ? new UnityEngine.Vector2(width, DialogButton.SIZE.y) : DialogButton.SIZE);
	}

	private bool CheckResources()
	{
		DialogButton.Resource currentResource = this._currentResource;
		if (currentResource == DialogButton.Resource.Stars)
		{
			bool enoughCoins = Alpha.Player.RealPlayer.StarCoins >= this._cost;
			if (!enoughCoins)
			{
				if (this.NotEnoughStartsAction != null)
				{
					this.NotEnoughStartsAction();
				}
				else
				{
					// Fallback when no handler for missing star coins is assigned.
					Alpha.SceneController.Instance.DialogsPool.ShowDialogImmediate(BlackMarketDialog.Create(BlackMarketTab.Tyrants));
				}
			}
			else
			{
				Alpha.Player.RealPlayer.StarCoins -= this._cost;
				if (GameSession.Current != null)
				{
					GameSession.Current.CoinsSpend += this._cost;
				}
			}
			return enoughCoins;
		}
		if (currentResource != DialogButton.Resource.Money)
		{
			if (currentResource == DialogButton.Resource.RewardedVideo)
			{
				if (AdHelper.HasRewardedVideo)
				{
					AdHelper.ShowRewardedVideo(delegate(bool result)
					{
						if (result)
						{
							this.InvokeBasePress();
						}
					});
				}
				// Returns false so the press does not fire now. On success the callback calls the
				// base press directly, skipping this check. With no video available, the press
				// does nothing.
				return false;
			}
			// Resource.None charges nothing and lets the press through.
			return true;
		}
		bool enoughMoney = GameSession.Current.Money >= this._cost;
		if (!enoughMoney)
		{
			// Number of packs offered, using integer division. If MONEY_IN_PACK were 100, with
			// money 30 and cost 250: -220 / -100 = 2, plus 1 gives 3 packs. The press still
			// returns false, so the player must press again after buying.
			int multiplier = (GameSession.Current.Money - this._cost) / -GameConst.MONEY_IN_PACK + 1;
			Alpha.SceneController.Instance.DialogsPool.ShowDialogImmediate(Dialogs.NoMoney(multiplier, delegate(DialogResult res)
			{
				if (res == DialogResult.OK)
				{
					GameSession.Current.Money += GameConst.MONEY_IN_PACK * multiplier;
				}
			}));
		}
		else
		{
			GameSession.Current.Money -= this._cost;
			GameSession.Current.MoneySpend += this._cost;
		}
		return enoughMoney;
	}

	private void InvokeBasePress()
	{
		// Reaches the base press without going through CheckResources; the ad callback uses it.
		base.InvokePress();
	}

	public override void InvokePress()
	{
		if (this.CheckResources())
		{
			base.InvokePress();
		}
	}
}
