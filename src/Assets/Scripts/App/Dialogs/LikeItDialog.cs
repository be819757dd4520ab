/*
 * Builds a promotion dialog whose button marks the real player as having liked the app and unlocks
 * a card from CardsLibrary. Pressing it flips the card-back sprite into a view of that card,
 * spawns confetti, disables the button and opens an external page through Help. It then closes the
 * dialog with a positive result after four seconds. Create builds the GameObject, runs Load and
 * attaches an optional close handler, and OnDestroy moves any spawned confetti off the dialog
 * layer.
 */
using UnityEngine;
using System;
using SmartLocalization;
using Alpha;

public class LikeItDialog : PromotionDialog
{
    private GameObject _confetti;

    public LikeItDialog() { }

    public static LikeItDialog Create(DialogHandler onClose = null)
    {
        // Load is run straight after AddComponent, so the dialog is fully built before the caller
        // gets it.
        LikeItDialog dialog = (new GameObject("LikeItDialog")).AddComponent<LikeItDialog>();
        dialog.Load();

        // add custom close handler
        if (onClose != null)
            dialog.OnCloseHandler += onClose;

        return dialog;
    }

    public override void Load()
    {
        base.Load();

        _caption.Color = Palette.ButtonsBlue;
        _captionLabel.Text = LangLibrary.GetText("LikeIt.Caption").ToUpper();

        // card sprite
        KSprite cardSprite = new GameObject("card").AddComponent<KSprite>();
        cardSprite.gameObject.layer = Layers.Dialog1;
        cardSprite.Load("Atlases/Cards/Cards", "Back");
        cardSprite.transform.parent = transform;
        // The card back sits a quarter of the dialog height above centre and is later replaced in
        // place by the unlocked card view.
        cardSprite.transform.localPosition = new Vector3(0, _size.y * 0.25f, -0.1f);

        // dog sprite
        KSprite dog = new GameObject("dog").AddComponent<KSprite>();
        dog.gameObject.layer = Layers.Dialog1;
        dog.Load("Atlases/PromotionDialogs/PromotionDialogs", "dog");
        dog.transform.parent = transform;
        dog.transform.localPosition = new Vector3(-160, 28, -0.1f);

        // get reward text
        TextLabelEx text = CreateSkewedTextLabel();
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(0, -105, -4f);
        text.Font = Resources.Load<Font>("Fonts/Rodchenko");
        text.FontSize = 30;
        text.Color = Color.white;
        text.Text = LangLibrary.GetText("Offer.RemoveAdsBonus");

        KSkewedSimpleButton button = CreateSkewedButton();
        // The button is 70% of the dialog width and 85 units tall, placed 30% of the dialog height
        // below centre.
        button.Size = new Vector2(_size.x * 0.7f, 85f);
        button.transform.parent = transform;
        button.transform.localPosition = new Vector3(0, -_size.y * 0.3f, -0.1f);
        button.NormalColor = Palette.Facebook;
        button.Load();

        // All reward effects happen here, only after the player presses the button.
        button.OnPressed += delegate
        {
            Player.RealPlayer.IsApplicationLiked = true;

            // send tigrido card
            Card tigridoCard = new Card(CardsLibrary.Cards[39]);
            tigridoCard.Unlock();
            // The card back flips out over 0.5 seconds, and only then is the real card view
            // created and flipped in.
            Animations.VerticalFlipOut(cardSprite, 0.5f, null, () =>
            {
                CardView cardView = tigridoCard.CreateView(false, true, Layers.Dialog1);
                // Taking the card back's parent and local position makes the new view appear
                // exactly where the back was.
                cardView.transform.parent = cardSprite.transform.parent;
                cardView.transform.localPosition = cardSprite.transform.localPosition;
                Animations.VerticalFlipIn(cardView);
            });

            _confetti = GameObject.Instantiate(Resources.Load<GameObject>("Particles/Confetti"));
            // Confetti starts 400 units above the screen centre and 10 units toward the camera.
            _confetti.transform.position = Help.ScreenCenter + new Vector3(0f, 400f, -10f);
            _confetti.SetLayer(Layers.Dialog1);

            // The button is disabled right after the first press.
            button.State = KButton.States.Disabled;
            Help.OpenTigridoFbPage();

            // Closes that use the default answer now report Positive rather than the base value.
            this.DefaultCloseAnswer = DialogResult.Positive;

            // The dialog stays open for 4 seconds so the flip and confetti can play, then closes
            // itself as Positive.
            this.RunAction(new ActionSequence(
                new ActionDelay(4f),
                new ActionCallFunc(t => InvokeClosing(DialogResult.Positive))
                ));
        };

        KSprite fb = new GameObject("fb").AddComponent<KSprite>();
        fb.gameObject.layer = Layers.Dialog1;
        fb.Load("Atlases/PromotionDialogs/PromotionDialogs", "fbLogo");
        // The logo is parented to the button so it moves with it, offset by (26, -7.5).
        fb.transform.parent = button.transform;
        fb.transform.localPosition = new Vector3(26, -7.5f, -0.1f);
    }

    protected override void OnDestroy()
    {
        // Confetti exists only if the button was pressed; it is moved to layer 0 so it no longer
        // stays on Layers.Dialog1 after the dialog goes.
        if (_confetti != null)
        {
            _confetti.SetLayer(0);
        }

        base.OnDestroy();
    }
}
