/*
 * Sells ad removal. A button sized to the whole card serves as the clickable background, with an
 * icon and three left-aligned text lines on top of it. Create gives the offer a fixed key name,
 * loads it without an additional product and sets a purple background. Locking and unlocking
 * switch the button's state and then defer to the base. An accepted purchase turns off
 * free-version ads through AdHelper before the base handles the result.
 */
using System;
using UnityEngine;
using Alpha;
using Hive.InAppPurchases;
using Hive.Helper;

// Предложение с покупкой отключения рекламы.
public class NoAdsOffer : InAppOffer
{
    // UI
    private KSimpleButton _button;
    private KSprite _icon;
    private KText _txt1;
    private KText _txt2;
    private KText _txt3;

    public NoAdsOffer()
    {
    }

    public static NoAdsOffer Create(InAppProduct product, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.None)
    {
        NoAdsOffer offer = new GameObject("NoAdsOffer").AddComponent<NoAdsOffer>();
        offer.KeyName = "No Ads";
        // No additional product is passed, so there is no old price for this offer.
        offer.Load(product, null, size, flags);
        offer.BackColor = new Color32(188, 59, 255, 255);
        return offer;
    }

    protected override void Awake()
    {
        base.Awake();

        // UI
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.Load(OfferAtlas, "noAdsCard");

        // Заголовок
        _txt1 = new GameObject("Text").AddComponent<KText>();
        _txt1.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _txt1.FontPath = "Fonts/Rodchenko";
        _txt1.FontSize = 36;
        _txt1.Color = Color.black;
        _txt1.Text = LangLibrary.GetText("Offer.RemoveAds").ToUpper();
        _txt1.Load();
        _txt1.transform.parent = transform;

        // Текст
        _txt2 = new GameObject("Text").AddComponent<KText>();
        _txt2.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _txt2.FontPath = "Fonts/Rodchenko";
        _txt2.FontSize = 26;
        _txt2.Color = Color.white;
        _txt2.Text = LangLibrary.GetText("Offer.RemoveAdsBonus");
        _txt2.Load();
        _txt2.transform.parent = transform;

        _txt3 = new GameObject("Text").AddComponent<KText>();
        _txt3.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _txt3.FontPath = "Fonts/Rodchenko";
        _txt3.FontSize = 26;
        _txt3.Color = Color.yellow;
        // Shows a fixed money amount, formatted by Help.FormatMoney and prefixed with a plus.
        _txt3.Text = "+" + Help.FormatMoney(500000);
        _txt3.Load();
        _txt3.transform.parent = transform;

        // The button is the card's background and its only press target, and its size is set in
        // Load.
        _button = new GameObject("Back").AddComponent<KSimpleButton>();
        _button.Load();
        _button.transform.parent = transform;
        _button.transform.localPosition = Vector3.zero;
        _button.OnPressed += (sender, args) =>
        {
            // Unlike the token offer, this purchases directly without first checking for product
            // info.
            Purchase();
        };
    }

    public override void Load(InAppProduct product, InAppProduct additionalProduct,
        Vector2 size, InAppOfferFlags flags)
    {
        base.Load(product, additionalProduct, size, flags);
        _button.Size = _size;
        UpdateView();
    }

    /// <summary>
    /// The icon is anchored at the top-left corner of the card, for example (-300, h/2) for a width
    /// of 600. The text column always starts at x = -65, whatever the width, with lines at y 25,
    /// -10 and -40.
    /// </summary>
    protected override void UpdateView()
    {
        float pos = _size.x * 0.5f;
        float posOrigin = -pos;
        float posY = _size.y * 0.5f;

        // Позиция элементов
        _icon.transform.localPosition = new Vector3(posOrigin, posY, -0.2f);
        posOrigin = -65;

        _txt1.transform.localPosition = new Vector3(posOrigin, 25, -0.1f);
        _txt2.transform.localPosition = new Vector3(posOrigin, -10, -0.1f);
        _txt3.transform.localPosition = new Vector3(posOrigin, -40, -0.1f);
    }

    public Color BackColor
    {
        get { return _button.NormalColor; }
        set
        {
            // The background colour lives on the button; the alpha comes from the offer's own
            // Color.
            _button.NormalColor = value.SetOpacity(Color.a);
            _button.State = _button.State;
        }
    }

    protected override void LockInterface()
    {
        // Disables the button before the base lock runs.
        _button.State = KButton.States.Disabled;
        base.LockInterface();
    }

    protected override void UnlockInterface()
    {
        _button.State = KButton.States.Normal;
        base.UnlockInterface();
    }

    protected override void OnOfferResult(GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
            AdHelper.DisableFreeVersionAds(true);

        base.OnOfferResult(result);
    }
}
