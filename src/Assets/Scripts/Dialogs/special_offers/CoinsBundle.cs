/*
 * Builds a coin-bundle offer dialog sized to 90% of the screen width and 450 units tall, then runs
 * one of two purchase paths. Without an intention, LoadInApp adds an in-app offer button with a
 * countdown. It switches to a sale product with a corner mark when the session reports remaining
 * sale time. With an intention from CreateWithIntention, LoadIntention hides the close button,
 * shows a waiting indicator and processes that pending purchase. Both paths end in OfferResult,
 * which credits the coins and closes with Positive, or closes with Cancel. The back button stays
 * disabled while a purchase is pending.
 */
using System;
using Alpha;
using Hive.InAppPurchases;
using UnityEngine;
using Facebook.Unity;


public class CoinsBundleOfferDialog : BaseAnimationDialog
{
    private KSlicedSprite         _back;
    private KSpriteButton         _close;
    private InAppOfferButton      _iap;
    private KText                 _timerText;

    private bool                  _isSale;

    private InAppPurchaseIntention _intention;
    private UIWaitingIndicator _indicator;

    private KSprite[] _coinsPuff;


    public static CoinsBundleOfferDialog Create()
    {
        var dialog = new GameObject("CoinsBundleOfferDialog").AddComponent<CoinsBundleOfferDialog>();
        dialog.Load();
        return dialog;
    }

    public static CoinsBundleOfferDialog CreateWithIntention(InAppPurchaseIntention intention)
    {
        var dialog = new GameObject("CoinsBundleOfferDialog").AddComponent<CoinsBundleOfferDialog>();
        // Set before Load, because Load picks the intention path by checking whether this field is
        // null.
        dialog._intention = intention;
        dialog.Load();
        return dialog;
    }

    public override void Load()
    {
        _size = new Vector2(Help.ScreenSize.x * 0.9f, 450.0f);
        gameObject.layer = Dialog.LAYER;

        // Фон
        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.gameObject.layer = Dialog.LAYER;
        _back.Load("Atlases/Dialogs/Dialogs", "BlueBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _back.Size = _size;

        // Кнопка закрытия
        _close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _close.transform.parent = transform;
        _close.Layer = Dialog.LAYER;
        _close.NormalColor = Color.black;
        _close.PressedColor = Color.white;
        _close.CollectionPath = "Atlases/Gameplay/Gameplay";
        _close.NormalSpritePath = "CloseButton";
        _close.Load();
        _close.OnPressed += delegate { OnCloseHandler(DefaultCloseAnswer); };
        // Places the button in the top-right corner, inset by 10 units. For a 900-wide dialog and
        // a 60-wide button, x = (900 - 60) * 0.5 - 10 = 410. The z of -0.2 puts it in front of the
        // back sprite.
        _close.transform.localPosition = new Vector3((_size.x - _close.Size.x) * 0.5f - 10.0f,
                                                     (_size.y - _close.Size.y) * 0.5f - 10.0f,
                                                     -0.2f);

        RectMesh rm = new GameObject("rect").AddComponent<RectMesh>();
        rm.gameObject.layer = Dialog.LAYER;
        rm.Build(new Vector2(_size.x, 100.0f), new Color32(28, 108, 176, 255));
        rm.transform.parent = transform;
        rm.transform.localPosition = new Vector3(0.0f, 105.0f, -0.1f);

                KSprite icon = new GameObject("icon").AddComponent<KSprite>();
                icon.gameObject.layer = Dialog.LAYER;
                icon.Load("Atlases/Dialogs/Dialogs", "CoinsBigIcon");
                icon.transform.parent = transform;
                // With the 450 height, y = 225 - 110 = 115, inside the band drawn above at y 105.
                icon.transform.localPosition = new Vector3(70.0f, _size.y * 0.5f - 110.0f, -0.2f);


        KText txt = new GameObject("txt1").AddComponent<KText>();
        txt.gameObject.layer = Dialog.LAYER;
        txt.FontPath = "Fonts/Rodchenko";
        txt.FontSize = 60;
        txt.Color = Color.white;
        // Matches the 700 coins that OfferResult adds on a successful purchase.
        txt.Text = 700.ToString();
        txt.Load();
        txt.transform.parent = transform;
        txt.transform.localPosition = new Vector3(-185.0f, icon.transform.localPosition.y, -0.2f);

        txt = new GameObject("txt2").AddComponent<KText>();
        txt.gameObject.layer = Dialog.LAYER;
        txt.FontPath = "Fonts/Rodchenko";
        txt.FontSize = 26;
        txt.Color = Color.yellow;
        // The localized format string receives 200 as its single argument.
        txt.Text = string.Format(LangLibrary.GetText("Market.Free"),200.ToString());
        txt.Load();
        txt.transform.parent = transform;
        txt.transform.localPosition = new Vector3(-185.0f, icon.transform.localPosition.y - 40.0f, -0.2f);

        if (_intention == null)
        {
            LoadInApp();
        }
        else
        {
            LoadIntention();
        }

        // Called after all child objects exist, so the base setup sees the finished layout.
        base.Load();
    }

    private void LoadInApp()
    {
        _timerText = new GameObject("timer").AddComponent<KText>();
        _timerText.gameObject.layer = Dialog.LAYER;
        _timerText.FontPath = "Fonts/Rodchenko";
        _timerText.FontSize = 22;
        _timerText.Color = Color.white;
        _timerText.Text = string.Empty;
        _timerText.Load();
        _timerText.transform.parent = transform;
        _timerText.transform.localPosition = new Vector3(0.0f, -_size.y * 0.5f + 50.0f, -0.1f);

        // Sale?
        float saleTime = GameSession.Current != null ? GameSession.Current.GetCoinsBundleSaleTime() : 0.0f;
        if (saleTime > 0.0f)
        {
            _isSale = true;

            KSprite mark = new GameObject("mark").AddComponent<KSprite>();
            mark.gameObject.layer = Dialog.LAYER;
            mark.Load("Atlases/Dialogs/Dialogs", "offerRightMarkRed");
            mark.transform.parent = transform;

            KText markText = new GameObject("markText").AddComponent<KText>();
            markText.gameObject.layer = Dialog.LAYER;
            markText.FontPath = "Fonts/Rodchenko";
            markText.FontSize = 26;
            markText.Color = Color.white;
            markText.Text = LangLibrary.GetText("Market.Save50").ToUpper();
            markText.Load();
            markText.transform.parent = mark.transform;
            // Parented to the mark and rotated by -45 degrees, so the label moves with the mark
            // and follows its diagonal.
            markText.transform.localPosition = new Vector3(24.0f, 28.0f, -0.1f);
            markText.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -45.0f);

            // Pushes the mark 11 and 14 units past the dialog's top-right corner so it overhangs
            // the edge.
            mark.transform.localPosition = new Vector3((_size.x - mark.Size.x) * 0.5f + 11.0f,
                                                       (_size.y - mark.Size.y) * 0.5f + 14.0f, -0.3f);

            // Sale product first and regular product second, flagged Save50. OfferTime is then set
            // to the session's remaining sale time.
            _iap = InAppOfferButton.Create(InAppProducts.StarCoins3Sale, InAppProducts.StarCoins3, new Vector2(_size.x * 0.5f, 80.0f), InAppOfferFlags.Autoload | InAppOfferFlags.Save50);
            _iap.OfferTime = saleTime;
        }
        else
        {
            _iap = InAppOfferButton.Create(InAppProducts.StarCoins3, null, new Vector2(_size.x * 0.5f, 80.0f), InAppOfferFlags.Autoload);
        }
        _iap.Layer = Dialog.LAYER;
        _iap.transform.parent = transform;
        // With the 450 height this is y = -225 + 135 = -90, above the timer text at -225 + 50 =
        // -175.
        _iap.transform.localPosition = new Vector3(0.0f, -_size.y * 0.5f + 135.0f, -0.1f);
        _iap.OfferResult += OfferResult;
        _iap.Timer += delegate(GameOffer offer,float seconds)
        {
            // Seconds are truncated to whole seconds. For example, 3725.9 gives 1:02:05. Hours
            // come from TotalHours, so 90000 seconds shows 25 hours rather than wrapping at a day.
            TimeSpan ts = new TimeSpan(0, 0, (int)seconds);
            _timerText.Text = string.Format(GameOffer.TimeLeftFormat, (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        };
    }

    private void LoadIntention()
    {
        _isSale = true; // Чтобы после покупки RefreshCoinsBundleBuy() осуществлялся гарантированно

        // With the close button hidden, and the back button returning null while _intention is
        // set, the dialog can only be closed by the purchase callback.
        _close.gameObject.SetActive(false);

        _indicator = UIWaitingIndicator.Create();
        _indicator.transform.parent = transform;
        _indicator.transform.localPosition = new Vector3(0.0f, - _size.y * 0.5f + 135.0f, -0.1f);
        _indicator.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _indicator.LayerId = Dialog.LAYER;
        _indicator.Color = Color.white;

        InAppPurchases.ProcessPurchaseIntention(_intention,
            delegate(object sender, InAppEventArgs args)
            {
                // Clearing the intention first lets OnBackButtonPressed fall back to the base
                // behaviour once processing has finished.
                _intention = null;
                if (args.Succeeded)
                {
                    // Success reuses the normal grant path, with no offer as the sender.
                    OfferResult(null, GameOfferResultCode.Accepted);
                }
                else
                {
                    InvokeClosing(DialogResult.Cancel);
                }
            });
    }

    private void OfferResult(GameOffer sender,GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            // 7. Выдаем покупку
            Player.RealPlayer.StarCoins += 700;
            // Flies 10 coin sprites on the dialog layer from the dialog toward the gameplay coin
            // counter. Without Gameplay, they fly to a point 50 units above the top edge at screen
            // centre.
            _coinsPuff = MoneyPuff.Show(MoneyPuff.Types.Coins, 10, Help.Translate(transform.position, 0.0f, 0.0f, -10.0f), Gameplay.Instance == null ? new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y + 50.0f, -10.0f) : Gameplay.Instance.CoinsPosition,0.0f, null, Dialog.LAYER);

            // 8. Выбираем следующий special offer
            if (_isSale && Gameplay.Instance != null)
                GameSession.Current.ResetCoinsBundleSaleTime();

            InvokeClosing(DialogResult.Positive);
        }
        else if (result == GameOfferResultCode.Timeout)
        {
            // Result codes other than Accepted and Timeout leave the dialog open.
            InvokeClosing(DialogResult.Cancel);
        }
    }

    protected override void OnDestroy()
    {
        if (_coinsPuff != null)
        {
            for (int i = 0; i < _coinsPuff.Length; i++)
            {
                // Moves any coin sprites still alive from the dialog layer to layer 0 before the
                // base teardown runs Callback.
                if (_coinsPuff[i] != null) _coinsPuff[i].gameObject.layer = 0;
            }
        }
        base.OnDestroy();
    }

    public override System.Action OnBackButtonPressed
    {
        get
        {
            // Blocks back-button closing while the store purchase runs or a purchase intention is
            // still being processed.
            if (_iap != null && _iap.PurchasingInProgress) return null;
            if (_intention != null) return null;

            return base.OnBackButtonPressed;
        }
    }
}
