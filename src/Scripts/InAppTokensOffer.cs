/*
 * Builds a store card that sells a pack of star coins, with an optional bonus line, optional
 * "save" and "popular" corner marks, an offer countdown and a buy button that shows the store
 * price. Create adds the component, which runs Awake and builds the shared widgets, then fills the
 * quantity and bonus texts. After that, Load adds the widgets that depend on the flags, runs the
 * base load and lays the card out through UpdateView. When product data arrives, the price texts
 * are filled in. An accepted purchase credits the coins and plays an icon pulse and a coin puff.
 */
using System;
using UnityEngine;
using Alpha;
using Hive.InAppPurchases;
using Hive.Helper;

// Предложение с покупкой пачки жетонов
public class InAppTokensOffer : InAppOffer
{
    /// <summary>
    /// Number of coins added to the player's StarCoins when the purchase is accepted, and the
    /// number shown in the big text.
    /// </summary>
    private int _quantity = 0;
    /// <summary>
    /// Bonus count shown in the gold label; when it is zero, UpdateView hides the label and centres
    /// the quantity text vertically.
    /// </summary>
    private int _includedBonus = 0;

    // UI
    private KSlicedSprite _back;
    private KSlicedButton _button;
    private KSprite _icon;
    private KSprite _rightMark;
    private KSprite _leftMark;
    private OldPriceLabel _oldPriceLabel;
    private KText _quantityText;
    private KText _bonusText;
    private KText _timerText;
    /// <summary>
    /// Set only while the interface is locked; Lock and Unlock use it as their guard.
    /// </summary>
    private UIWaitingIndicator _indicator;
    /// <summary>
    /// Sprites returned by MoneyPuff.Show, kept so OnDestroy can reset their layer.
    /// </summary>
    private KSprite[] _coinsPuff;

    public InAppTokensOffer()
    {
    }

    public static InAppTokensOffer Create(string keyName, InAppProduct product, InAppProduct additionalProduct,
        Vector2 size, string iconName, int quantity, int bonus, Color backColor, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        // AddComponent runs Awake straight away, so _quantityText and _bonusText already exist
        // when the Quantity and IncludedBonus setters write to them.
        InAppTokensOffer offer = new GameObject("TokensOffer").AddComponent<InAppTokensOffer>();
        offer.KeyName = keyName;
        offer.Quantity = quantity;
        offer.IncludedBonus = bonus;

        // BackColor must be set after Load, because Load sets the background to Palette.Red and
        // would overwrite it.
        offer.Load(product, additionalProduct, size, flags);
        offer.BackColor = backColor;
        offer.Icon.Load(GameOffer.OfferAtlas, iconName);
        return offer;
    }

    protected override void Awake()
    {
        base.Awake();

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;

        // UI
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;

        _quantityText = new GameObject("Quantity").AddComponent<KText>();
        _quantityText.FontPath = "Fonts/Rodchenko";
        _quantityText.FontSize = 56;
        _quantityText.Color = Color.white;
        _quantityText.Text = string.Empty;
        _quantityText.Load();
        _quantityText.transform.parent = transform;

        _bonusText = new GameObject("Label").AddComponent<KText>();
        _bonusText.FontPath = "Fonts/Rodchenko";
        _bonusText.FontSize = 22;
        _bonusText.Color = Palette.Gold;
        _bonusText.Text = string.Empty;
        _bonusText.Load();
        _bonusText.transform.parent = transform;

        _timerText = new GameObject("Timer").AddComponent<KText>();
        _timerText.FontPath = "Fonts/Rodchenko";
        _timerText.FontSize = 18;
        _timerText.Color = Color.white;
        _timerText.Text = string.Empty;
        _timerText.Load();
        _timerText.transform.parent = transform;

        _button = new GameObject("Buy").AddComponent<KSlicedButton>();
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "Rect";
        _button.FontPath = "Fonts/Rodchenko";
        _button.FontSize = 34;
        _button.NormalColor = Palette.MoneyGreen;
        _button.DisabledColor = Palette.MoneyGreen;
        _button.TextColor = Color.black;
        _button.TextOffsetY = -3;
        _button.Text = string.Empty;
        _button.Load();
        _button.transform.parent = transform;
        // If the product info has not arrived yet, a press asks for it again instead of starting a
        // purchase.
        _button.OnPressed += (sender, args) =>
        {
            if (HasProductInfo)
                Purchase();
            else 
                RequestProductsData();
        };
    }

    /// <summary>
    /// These widgets are built here rather than in Awake, so without Save50 or Popular the fields
    /// _leftMark, _rightMark and _oldPriceLabel stay null, and UpdateView and
    /// OnProductsDataResponse check for that.
    /// </summary>
    public override void Load(InAppProduct product, InAppProduct additionalProduct,
        Vector2 size, InAppOfferFlags flags)
    {
        if ((flags & InAppOfferFlags.Save50) != 0)
        {
            _leftMark = new GameObject("leftMark").AddComponent<KSprite>();
            _leftMark.Load(OfferAtlas, "offerLeftMark");
            _leftMark.transform.parent = transform;

            KText saveText = new GameObject("Text").AddComponent<KText>();
            saveText.FontPath = "Fonts/Rodchenko";
            saveText.FontSize = 26;
            saveText.Color = Color.black;
            saveText.Text = LangLibrary.GetText("Market.Save50");
            saveText.Load();
            saveText.transform.parent = _leftMark.transform;
            // The text is turned 45 degrees so it runs along the diagonal corner mark it is
            // parented to.
            saveText.transform.localRotation = Quaternion.Euler(0, 0, 45);
            saveText.transform.localPosition = new Vector3(46, -52, -3);

            _oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
            _oldPriceLabel.FontPath = "Fonts/Rodchenko";
            _oldPriceLabel.FontSize = 26;
            _oldPriceLabel.Color = Color.black;
            _oldPriceLabel.Text = string.Empty;
            _oldPriceLabel.Load();
            // The label is parented to the button, so the position UpdateView gives it is relative
            // to the button's centre.
            _oldPriceLabel.transform.parent = _button.transform;
            _oldPriceLabel.transform.localRotation = Quaternion.Euler(0, 0, 10);
        }

        if ((flags & InAppOfferFlags.Popular) != 0)
        {
            _rightMark = new GameObject("rightMark").AddComponent<KSprite>();
            _rightMark.Load(OfferAtlas, "offerRightMark");
            _rightMark.transform.parent = transform;

            KText popularText = new GameObject("Text").AddComponent<KText>();
            popularText.FontPath = "Fonts/Rodchenko";
            popularText.FontSize = 24;
            popularText.Color = Color.black;
            popularText.Text = LangLibrary.GetText("Market.Popular");
            popularText.Load();
            popularText.transform.parent = _rightMark.transform;
            popularText.transform.localRotation = Quaternion.Euler(0, 0, -45);
            popularText.transform.localPosition = new Vector3(-47, -57, -4);
        }

        // The background is sized and the layout runs only after the base load.
        base.Load(product, additionalProduct, size, flags);

        _back.Color = Palette.Red;
        _back.Load("Atlases/Gameplay/Gameplay", "Rect");
        _back.Size = _size;
        UpdateView();
    }

    /// <summary>
    /// Lays the elements out from left to right, starting at the left edge. For example, with a
    /// width of 600: the icon sits at -210 and the texts at -60. The button then starts at 40, is
    /// 300 - 40 - 25 = 235 wide and is centred at 157.5.
    /// </summary>
    protected override void UpdateView()
    {
        float pos = _size.x * 0.5f;
        float posOrigin = -pos;
        float posY = _size.y * 0.5f;

        if (_leftMark != null)
            _leftMark.transform.localPosition = new Vector3(posOrigin, posY, -1.1f);
        if (_rightMark != null)
            _rightMark.transform.localPosition = new Vector3(pos, posY, -0.3f);

        // Позиция элементов
        posOrigin += 90;
        _icon.transform.localPosition = new Vector3(posOrigin, 0, -1);
        posOrigin += 150;

        _quantityText.transform.localPosition = new Vector3(posOrigin, 8, -4);

        // With a bonus, the bonus text goes under the quantity at y -26. Without one, the label is
        // hidden and the quantity moves down to y -3.
        if (_includedBonus > 0)
        {
            _bonusText.gameObject.SetActive(true);
            _bonusText.transform.localPosition = new Vector3(posOrigin, -26, -4);
        }
        else
        {
            _bonusText.gameObject.SetActive(false);
            Vector3 quantityPosition = _quantityText.transform.localPosition;
            quantityPosition.y = -3;
            _quantityText.transform.localPosition = quantityPosition;
        }

        posOrigin += 100;

        // While the offer timer runs, the button is 70 high and raised by 10, leaving room for the
        // timer below it. Otherwise the button is 80 high and centred, and the timer is only moved
        // in depth.
        if (OfferTime > 0)
        {
            _button.Size = new Vector2(_size.x * 0.5f - posOrigin - 25, 70);
            _button.transform.localPosition = new Vector3(posOrigin + _button.Size.x * 0.5f, 10, -0.1f);
            _timerText.transform.localPosition = new Vector3(posOrigin + _button.Size.x * 0.5f, -45f, -4f);
        }
        else
        {
            _button.Size = new Vector2(_size.x * 0.5f - posOrigin - 25, 80);
            _button.transform.localPosition = new Vector3(posOrigin + _button.Size.x * 0.5f, 0f, -0.1f);
            _timerText.transform.Translate(0, 0, -2.5f);
        }

        if (_oldPriceLabel != null)
            _oldPriceLabel.transform.localPosition = new Vector3(-_button.Size.x * 0.25f, _button.Size.y * 0.5f, -0.1f);
    }

    public Color BackColor
    {
        get { return _back.Color; }
        set 
        {
            // The incoming colour's alpha is replaced with the alpha of the offer's own Color.
            _back.Color = value.SetOpacity(Color.a);
        }
    }

    public Color ButtonColor
    {
        get { return _button.NormalColor; }
        set
        {
            _button.NormalColor = value;
            _button.DisabledColor = value;
            _button.State = _button.State;
        }
    }

    public int Quantity
    {
        get { return _quantity; }
        set
        {
            _quantity = value;
            _quantityText.Text = _quantity.ToString();
        }
    }

    public int IncludedBonus
    {
        get { return _includedBonus; }
        set
        {
            _includedBonus = value;
            // The count is put into the localized Market.Free template.
            _bonusText.Text = string.Format(LangLibrary.GetText("Market.Free"), _includedBonus.ToString());
        }
    }
    
    public KSprite Icon
    {
        get { return _icon; }
    }

    protected override void LockInterface()
    {
        // A second lock while the spinner is showing does nothing.
        if (_indicator != null)
            return;

        // Hides the price label and puts a black waiting spinner on the button, slightly below its
        // centre.
        _button.State = KButton.States.Disabled;
        _button.Label.gameObject.SetActive(false);
        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = new Vector3(0f, -8f, -.1f);
        _indicator.transform.localScale = Vector3.one;
        _indicator.Color = new Color(0f, 0f, 0f, 1);
    }

    protected override void UnlockInterface()
    {
        // Does nothing unless a spinner exists, so Unlock without a matching Lock has no effect.
        if (_indicator == null)
            return;

        _button.State = KButton.States.Normal;
        UnityEngine.Object.Destroy(_indicator.gameObject);
        _indicator = null;
        _button.Label.gameObject.SetActive(true);
    }

    protected override void OnOfferTimer(float seconds)
    {
        // The seconds are cut to whole seconds. TotalHours keeps counts of 24 hours or more from
        // wrapping: 97265 seconds shows as 27 hours, 1 minute and 5 seconds.
        TimeSpan time = new TimeSpan(0, 0, (int)seconds);
        _timerText.Text = string.Format(_timeLeftFormat, (int)time.TotalHours, time.Minutes, time.Seconds);

        base.OnOfferTimer(seconds);
    }

    protected override void OnProductsDataResponse(object sender, InAppEventArgs args)
    {
        base.OnProductsDataResponse(sender, args);
        // Runs after the base handler, then shows the main product's formatted price on the
        // button. The old price comes from the additional product, or is blank when there is none.
        _button.Text = _product.FormattedPrice;
        if (_oldPriceLabel != null)
        {
            if (AdditionalProduct != null)
                _oldPriceLabel.Text = _additionalProduct.FormattedPrice;
            else
                _oldPriceLabel.Text = string.Empty;
        }
    }

    protected override void OnOfferResult(GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            // Credits the coins before playing the effects and before the base result handling.
            Player.RealPlayer.StarCoins += Quantity;
            
            _icon.RunAction(new ActionSequence(
                new ActionEaseElasticOut(new ActionScaleTo(1.3f, 0.3f, Axes.All), 45 * Mathf.Deg2Rad),
                new ActionDelay(0.2f),
                new ActionEaseBounceOut(new ActionScaleTo(1f, 0.5f, Axes.All))));

            // One puff coin for every 20 purchased, capped at 30. For example, 250 gives 12, 1000
            // gives 30, and fewer than 20 gives none.
            int count = Quantity / 20;
            if (count > 30)
                count = 30;
            // The coins fly from the icon to the gameplay coin counter. Outside gameplay, they fly
            // to a point 50 above the top centre of the screen.
            _coinsPuff = MoneyPuff.Show(MoneyPuff.Types.Coins, count, Help.Translate(_icon.transform.position, 0f, 0f, -1f), Gameplay.Instance == null ? new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y + 50, -10) : Gameplay.Instance.CoinsPosition);
        }

        base.OnOfferResult(result);
    }

    protected override void OnDestroy()
    {
        // Puff может не обработаться, если оффер закроется слишком быстро
        if (_coinsPuff != null)
        {
            for (int i = 0; i < _coinsPuff.Length; i++)
            {
                // Entries can already be gone, so each one is checked before its layer is reset to
                // 0.
                if (_coinsPuff[i] != null)
                    _coinsPuff[i].gameObject.layer = 0;
            }
        }

        base.OnDestroy();
    }

}
