/*
 * Offers a rewarded video ad in exchange for money. Pressing the button calls OnBeforeAccepting
 * and then AdHelper.ShowRewardedVideo, whose true or false callback becomes Accepted or Failed. An
 * accepted result adds 100000 to the current game session's Money, the same amount the card shows.
 */
using UnityEngine;
using Alpha;
using Hive.InAppPurchases;
using Hive.Helper;

// Предложение посмотреть рекламу за вознаграждение
public class RewardedVideoOffer : GameOffer
{
    // UI
    private KSimpleButton _button;
    private KSprite _adIcon;
    private KSprite _moneyIcon;
    private KText _txt;

    public RewardedVideoOffer()
    {
    }

    public static RewardedVideoOffer Create(Vector2 size)
    {
        RewardedVideoOffer offer = new GameObject("RewardedVideoOffer").AddComponent<RewardedVideoOffer>();
        offer.name = "Rewarded Video";
        // The size is set before Load, because Load replaces a zero size with OfferDefaultSize.
        offer.Size = size;
        offer.Load();
        return offer;
    }

    public override int Layer
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            // The layer is applied through RuntimeTools.SetLayer rather than stored on this object
            // alone.
            RuntimeTools.SetLayer(gameObject, value, true);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // UI
        _adIcon = new GameObject("Icon").AddComponent<KSprite>();
        _adIcon.transform.parent = transform;
        _adIcon.Load("Atlases/Gameplay/Gameplay", "AdIconBig");
        _adIcon.Color = Palette.VungleGreen;
        
        _moneyIcon = new GameObject("Icon").AddComponent<KSprite>();
        _moneyIcon.transform.parent = transform;
        _moneyIcon.Load("Atlases/Gameplay/Gameplay", "MoneyToBuy");

        _txt = new GameObject("Text").AddComponent<KText>();
        _txt.FontPath = "Fonts/Rodchenko";
        _txt.FontSize = 44;
        _txt.Color = Color.black;
        _txt.Load();
        _txt.transform.parent = transform;

        _button = new GameObject("Back").AddComponent<KSimpleButton>();
        _button.NormalColor = Palette.MoneyGreen;
        _button.Load();
        _button.transform.parent = transform;
        _button.transform.localPosition = Vector3.zero;
        _button.OnPressed += (sender, args) =>
        {
            ShowAd();
        };
    }

    public override void Load()
    {
        if (_size == Vector2.zero)
            _size = OfferDefaultSize;
        _button.Size = _size;
        // This Load does not call a base Load, so it marks the offer as loaded itself.
        _isLoaded = true;
        UpdateView();
    }

    protected override void UpdateView()
    {
        // The text is set before it is measured. The icons are placed 80 beyond each half of the
        // text's width, so a text 200 wide puts them at -180 and 180.
        _txt.Text = "+" + Help.FormatMoney(100000);
        float pos = _txt.Size.x * 0.5f + 80;
        
        _txt.transform.localPosition = new Vector3(-10f, 0f, -0.1f);
        _adIcon.transform.localPosition = new Vector3(-pos, 0, -0.1f);
        _moneyIcon.transform.localPosition = new Vector3(pos, 0, -0.1f);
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

    private void ShowAd()
    {
        // Runs the base pre-accept step before the ad starts; the ad's callback later decides the
        // result.
        OnBeforeAccepting();
        AdHelper.ShowRewardedVideo(result => OnOfferResult(result ? GameOfferResultCode.Accepted : GameOfferResultCode.Failed));
    }

    protected override void OnOfferResult(GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            // Credits the same 100000 shown on the card, to the current game session rather than
            // to the player.
            GameSession.Current.Money += 100000;
        }

        base.OnOfferResult(result);
    }
}
