/*
 * Builds a promotion dialog that sends the player to the full version. Create makes the component
 * on a new GameObject, loads it and attaches an optional close handler. Load adds a title, logo,
 * star, text and button on top of the base dialog. Pressing the button flags the player, opens the
 * full-version page and closes with a positive result.
 */
using Alpha;
using UnityEngine;

public class FullVersionDialog : PromotionDialog
{
  public FullVersionDialog()
  {
  }

  public static FullVersionDialog Create(DialogHandler onClose = null)
  {
    FullVersionDialog d = new GameObject("FullVersionDialog").AddComponent<FullVersionDialog>();
    d.Load();
    if (onClose != null)
    {
      d.OnCloseHandler += onClose;
    }
    return d;
  }

  public override void Load()
  {
    // The base load comes first; the caption label and size used below belong to the base class.
    base.Load();

    _captionLabel.Text = LangLibrary.GetText("FullVersion.Title");

    KSprite logo = new GameObject("logo").AddComponent<KSprite>();
    logo.gameObject.layer = 8;
    logo.Load("Atlases/PromotionDialogs/PromotionDialogs", "logo");
    logo.transform.parent = transform;
    logo.transform.localPosition = new Vector3(0,240,-0.1f);

    KSprite star = new GameObject("star").AddComponent<KSprite>();
    star.gameObject.layer = 8;
    star.Load("Atlases/PromotionDialogs/PromotionDialogs","star");
    star.transform.parent = transform;
    // Placed by dialog width, so a width of 800 puts the star at x = -320.
    star.transform.localPosition = new Vector3(-_size.x*0.4f,0,-0.3f);

    TextLabelEx label = CreateSkewedTextLabel();
    label.transform.parent = transform;
    label.transform.localPosition = new Vector3(0,-105,-4f);
    label.Font = Resources.Load<Font>("Fonts/Rodchenko");
    label.FontSize = 40;
    label.Color = Color.white;
    label.Text = LangLibrary.GetText("FullVersion.Text");

    KSkewedSimpleButton button = CreateSkewedButton();
    button.transform.parent = transform;
    // With a height of 600, the button sits at y = -180.
    button.transform.localPosition = new Vector3(0,-_size.y*0.3f,-0.1f);
    button.NormalColor = Palette.ButtonsBlue;
    button.Load();
    button.Text = LangLibrary.GetText("FullVersion.Button");
    button.OnPressed += (sender, args) =>
    {
      // The flag is set before the page opens and the dialog closes.
      Player.RealPlayer.IsMovedToFullVersion = true;
      Help.OpenFullVersionPage();
      InvokeClosing(DialogResult.Positive);
    };
  }
}
