/*
 * Offers the no-ads in-app purchase on top of the promotion layout. Create builds and loads the
 * dialog, then attaches an optional close handler. Load adds a card back, a star, two bonus text
 * lines, a purchase button and a coins sprite, and wires an InAppOffer for the no-ads product.
 * Pressing the button disables it and starts the purchase; BeforeAccepting locks the interface
 * behind a waiting indicator and OfferResult unlocks it. On acceptance ads are disabled, the card
 * back flips into a card view and confetti appears; otherwise the button is re-enabled.
 */
using UnityEngine;
using System;
using SmartLocalization;

public class RemoveAdsDialog : PromotionDialog
{
    protected KSkewedSimpleButton _button;
    private UIWaitingIndicator _indicator;
    private InAppOffer _iap;

    public RemoveAdsDialog() { }

    public static RemoveAdsDialog Create(DialogHandler onClose = null)
    {
        RemoveAdsDialog dialog = (new GameObject("RemoveAdsDialog")).AddComponent<RemoveAdsDialog>();
        // Loaded before returning so the caller gets a fully built dialog; onClose is subscribed
        // only when non-null.
        dialog.Load();

        // add custom close handler
        if (onClose != null)
            dialog.OnCloseHandler += onClose;

        return dialog;
    }

    public override void Load()
    {
        base.Load();

        // card sprite
        KSprite cardSprite = new GameObject("card").AddComponent<KSprite>();
        cardSprite.gameObject.layer = Layers.Dialog1;
        cardSprite.Load("Atlases/Cards/Cards", "Back");
        cardSprite.transform.parent = transform;
        // Sits a quarter of the height above centre; kept as a local so the accept callback can
        // flip it out and put the card view in its place.
        cardSprite.transform.localPosition = new Vector3(0, _size.y * 0.25f, -0.1f);

        _iap = InAppOffer.Create(InAppProducts.NoAds, null, InAppOfferFlags.None);
        _iap.transform.parent = transform;

        // LockInterface ignores repeated calls while its indicator exists, so one waiting
        // indicator is shown however often this fires.
        _iap.BeforeAccepting += delegate
        {
            this.LockInterface();
        };

        _iap.OfferResult += delegate(GameOffer offer, GameOfferResultCode result)
        {
            // Unlocking comes first on every outcome, so the close button, the purchase button and
            // its label are restored before the result is handled.
            UnlockInterface();

            if (result == GameOfferResultCode.Accepted)
            {
                AdHelper.DisableFreeVersionAds(true);

                // send tigrido card
                Card tigridoCard = new Card(CardsLibrary.Cards[25]);
                // The card view is made only once the flip-out finishes, and takes the back's
                // parent and local position so it appears exactly where the back was.
                Animations.VerticalFlipOut(cardSprite, 0.5f, null, () =>
                {
                    CardView cardView = tigridoCard.CreateView(false, true, Layers.Dialog1);
                    cardView.transform.parent = cardSprite.transform.parent;
                    cardView.transform.localPosition = cardSprite.transform.localPosition;
                    Animations.VerticalFlipIn(cardView);
                });

                //animation
                GameObject particle = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Particles/Confetti"));
                // Placed in world space 400 units above screen centre at z -10 and not parented to
                // the dialog.
                particle.transform.position = Help.ScreenCenter + new Vector3(0, 400, -10f);
                particle.SetLayer(Layers.Dialog1);
            }
            else
            {
                // Any result other than Accepted re-enables the button; only an explicit rejection
                // also shows the popup message.
                _button.State = KButton.States.Normal;

                if (result == GameOfferResultCode.Rejected)
                {
                    InAppOfferButton.ShowPopupMessage(null);
                }
            }
        };

        _captionLabel.Text = LangLibrary.GetText("Offer.RemoveAds").ToUpper();

        KSprite star = new GameObject("star").AddComponent<KSprite>();
        star.gameObject.layer = Layers.Dialog1;
        star.Load("Atlases/PromotionDialogs/PromotionDialogs", "star");
        star.transform.parent = transform;
        star.transform.localPosition = new Vector3(-_size.x * 0.4f, 0, -0.3f);

        TextLabelEx text = CreateSkewedTextLabel();
        text.transform.parent = transform;
        // The two text lines stack 40 units apart, at -90 and -130 below centre.
        text.transform.localPosition = new Vector3(0, -90, -4f);
        text.Font = Resources.Load<Font>("Fonts/Rodchenko");
        text.FontSize = 30;
        text.Color = Color.white;
        text.Text = LangLibrary.GetText("Offer.RemoveAdsBonus");

        text = CreateSkewedTextLabel();
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(0, -130, -4f);
        text.Font = Resources.Load<Font>("Fonts/Rodchenko");
        text.FontSize = 30;
        text.Color = Color.yellow;
        text.Text = "+" + Help.FormatMoney(500000);

        _button = CreateSkewedButton();
        _button.transform.parent = transform;
        // Sits 30% of the height below centre (y -90 for a 300-high dialog); the coins sprite is
        // later placed from this final position and size.
        _button.transform.localPosition = new Vector3(0, -_size.y * 0.3f, -0.1f);
        _button.NormalColor = Palette.ButtonsBlue;
        _button.Load();
        _button.Text = LangLibrary.GetText("Offer.RemoveAdsButton");

        _button.OnPressed += delegate(System.Object target, System.EventArgs args)
        {
            // Disabling before Purchase keeps repeated presses from starting a second purchase
            // while the offer runs.
            _button.State = KButton.States.Disabled;

            _iap.Purchase();
        };

        KSprite coins = new GameObject("Coins").AddComponent<KSprite>();
        coins.Load("Atlases/PromotionDialogs/PromotionDialogs", "coins");
        coins.Layer = Layers.Dialog1;
        coins.transform.parent = _back.transform;
        // Centred on the button's right edge: a 266-wide button at (0, -90) puts the coins at x
        // 133, y -90.
        coins.transform.localPosition = new Vector3(_button.transform.localPosition.x + _button.Size.x * 0.5f, _button.transform.localPosition.y, -0.2f);
    }

    protected void LockInterface()
    {
        // The indicator doubles as the lock flag: non-null means locked, so repeated calls build
        // only one indicator.
        if (_indicator != null) return;

        _close.State = KButton.States.Disabled;
        _button.State = KButton.States.Disabled;
        // The label is hidden so the indicator, parented to the button, shows in its place.
        _button.Label.gameObject.SetActive(false);

        _indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = this.Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = new Vector3(0f, -8f, -0.1f);
        _indicator.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicator.Color = new Color(0f, 0f, 0f, 1f);
    }

    protected void UnlockInterface()
    {
        // Does nothing unless locked; clearing _indicator afterwards returns the dialog to the
        // unlocked state that LockInterface checks for.
        if (_indicator == null) return;

        _close.State = KButton.States.Normal;
        _button.State = KButton.States.Normal;
        GameObject.Destroy(_indicator.gameObject);
        _indicator = null;
        _button.Label.gameObject.SetActive(true);
    }

    public override Action OnBackButtonPressed
    {
        get
        {
            // While a purchase is in progress there is no back-button action to run.
            return _iap.PurchasingInProgress ? null : base.OnBackButtonPressed;
        }
    }
}
