using UnityEngine;
using Alpha;
using Hive.InAppPurchases;
using Hive.Helper;

// Предложение посмотреть рекламу за вознаграждение
public class RewardedVideoOffer : GameOffer
{
    // UI
    private KSimpleButton _button;
    private KSprite _icon1;
    private KSprite _icon2;
    private KText _txt;

    public RewardedVideoOffer()
    {
    }

    public static RewardedVideoOffer Create(Vector2 size)
    {
        RewardedVideoOffer o = new GameObject("RewardedVideoOffer").AddComponent<RewardedVideoOffer>();
        o.name = "Rewarded Video";
        o.Size = size;
        o.Load();
        return o;
    }

    public override int Layer
    {
        get
        {
            return gameObject.layer;
        }
        set
        {
            RuntimeTools.SetLayer(gameObject, value, true);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // UI
        _icon1 = new GameObject("Icon").AddComponent<KSprite>();
        _icon1.transform.parent = transform;
        _icon1.Load("Atlases/Gameplay/Gameplay", "AdIconBig");
        _icon1.Color = Palette.VungleGreen;
        
        _icon2 = new GameObject("Icon").AddComponent<KSprite>();
        _icon2.transform.parent = transform;
        _icon2.Load("Atlases/Gameplay/Gameplay", "MoneyToBuy");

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
        _isLoaded = true;
        UpdateView();
    }

    protected override void UpdateView()
    {
        _txt.Text = "+" + Help.FormatMoney(100000);
        float pos = _txt.Size.x * 0.5f + 80;
        
        _txt.transform.localPosition = new Vector3(-10f, 0f, -0.1f);
        _icon1.transform.localPosition = new Vector3(-pos, 0, -0.1f);
        _icon2.transform.localPosition = new Vector3(pos, 0, -0.1f);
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
        OnBeforeAccepting();
        AdHelper.ShowRewardedVideo(result => OnOfferResult(result ? GameOfferResultCode.Accepted : GameOfferResultCode.Failed));
    }

    protected override void OnOfferResult(GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            GameSession.Current.Money += 100000;
        }

        base.OnOfferResult(result);
    }
}
