/*
 * Shows a celebration dialog with artwork, a title, a text and a share button, stacked in a panel
 * over a background, with a close button in its corner. Load fills and sorts the panel, sizes the
 * background from the panel height, nudges parts into place and calls base.Load last. The share
 * button hides the close button and captures the screen area around the art and text. It then
 * opens a share dialog with the title and image and restores the close button. AnimateIn scales
 * the background in and then spawns confetti above the art; its layer is reset when the dialog is
 * destroyed.
 */
using System;
using Alpha;
using UnityEngine;
using Hive.NativeDialogs;

public class WorldDominationDialog : BaseAnimationDialog
{
	/// <summary>
	/// Margin between the panel's stacked children.
	/// </summary>
	public const int TOP_BOTTON_MARGIN = 20;
	public const int LEFT_RIGHT_MARGIN = 16;

	protected StackPanel _panel;
	private KSlicedSprite _back;
	private KSpriteButton _close;

	private KSprite _art;
	private KText _title;
	private KText _text;
	private SocialButton _shareButton;
	private Rect _scrRect;

	private GameObject _confetti;

	public override Vector2 Size
	{
		get
		{
			return _back.Size;
		}
	}

	public static WorldDominationDialog Show (DialogHandler onClose = null)
	{
		WorldDominationDialog dialog = new GameObject ("ShareWorldDomination").AddComponent<WorldDominationDialog> ();
		dialog.Load ();
		if (onClose != null) {
			dialog.OnCloseHandler += onClose;
		}
		return dialog;
	}

	public override void Load()
	{
		gameObject.layer = Dialog.LAYER;

		// The dialog is 90% of the screen width; the title wraps at 81% and the text at 76.5% of
		// the screen width.
		float w = Help.ScreenSize.x * 0.9f;

		_back = new GameObject ("Back").AddComponent<KSlicedSprite> ();
		_back.transform.parent = transform;
		_back.gameObject.layer = Dialog.LAYER;
		_back.Color = Palette.Rate;
		_back.Load ("Atlases/Dialogs/Dialogs", "RedBack");
		_back.SetBorder (0.5f, 0.5f, 0.5f, 0.5f);

		_panel = new GameObject ("Panel").AddComponent<StackPanel> ();
		_panel.transform.parent = _back.transform;
		_panel.transform.localPosition = new Vector3 (0, 0, -0.1f);
		_panel.Layer = Dialog.LAYER;
		_panel.Margin = TOP_BOTTON_MARGIN;
		_panel.Offset = 40;
		_panel.ZOffset = -0.02f;
		_panel.Load ();

		_art = new GameObject ("Art").AddComponent<KSprite>();
		_art.Load ("Atlases/Dialogs/Dialogs", "WorldDomination");
		_panel.AddChild (_art, -1);

		_title = new GameObject ("Title").AddComponent<KText> ();
		_title.FontPath = "Fonts/Rodchenko";
		_title.FontSize = 55;
		_title.Color = Color.white;
		_title.Text = LangLibrary.GetText ("Domination.Title").ToUpper ();
		_title.MaxWidth = w * 0.9f;
		_title.Load ();
		_panel.AddChild (_title, -1);

		_text = new GameObject ("Text").AddComponent<KText> ();
		_text.FontPath = "Fonts/MyriadPro";
		_text.FontSize = 30;
		_text.Color = Color.white;
		_text.Text = LangLibrary.GetText ("Domination.Text");
		_text.MaxWidth = w * 0.85f;
		_text.Load ();
		_panel.AddChild (_text, -1);

		_shareButton = new GameObject ("Share").AddComponent<SocialButton> ();
		_shareButton.FontPath = "Fonts/MyriadPro";
		_shareButton.FontSize = 30;
		_shareButton.Text = LangLibrary.GetText ("Result.Share");
		_shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_shareButton.NormalSpritePath = "Rect";
		_shareButton.NormalColor = Palette.Facebook;
		_shareButton.Load ();
		_shareButton.Size = DialogButton.SIZE;
		_shareButton.OnPressed += (sender, e) => 
		{
			// Hide close button!
			_close.gameObject.SetActive (false);
			// The waiting state and the hidden close button are both undone only inside the
			// screenshot callback.
			_shareButton.Waiting = true;
			// Uses world positions: x starts 10 units inside the dialog's left edge and spans the
			// dialog width minus 20, and y starts 30 below the text's bottom edge.
			_scrRect = new Rect (Help.ScreenSize.x * 0.05f + 10, _text.transform.position.y - _text.Size.y * 0.5f - 30,
			                     Help.ScreenSize.x * 0.9f - 20, (_art.transform.position.y - _text.transform.position.y) + (_art.Size.y - _text.Size.y) * 0.5f + 20f);
			SceneController.Instance.TakeScreenshot(ViewType.World, _scrRect, (tex) => { 
				ShareDialog.Show (_title.Text, tex);
				_shareButton.Waiting = false;
				_close.gameObject.SetActive(true);
			});
		};
		_panel.AddChild(_shareButton, -1);

		_panel.transform.Translate (0f, -10f, 0f);
		// Sort must come before the background is sized, because the size is read from the panel.
		_panel.Sort ();
		_title.transform.Translate (0f, 20f, 0f);
		_text.transform.Translate (0f, 20f, 0f);
		// Works out to the panel height minus 60, so a panel 700 high gives a background 640 high.
		_back.Size = new Vector2 (w, _panel.Size.y + 40f + 50f - 150f);
		_art.transform.Translate (0f, -35f, -1f);
		_panel.transform.Translate (0f, 60f, 0f);
		_shareButton.transform.Translate (0f, 5f, 0f);

		_close = new GameObject ("CloseButton").AddComponent<KSpriteButton> ();
		_close.transform.parent = _back.transform;
		_close.gameObject.layer = Dialog.LAYER;
		_close.CollectionPath = "Atlases/Gameplay/Gameplay";
		_close.NormalSpritePath = "CloseButton";
		_close.Load ();
		_close.OnPressed += ((object sender, System.EventArgs e) => 
		                     {
			OnCloseHandler (DefaultCloseAnswer);
		});
		// Reads the final background size, so it must follow the sizing above: 10 units in from
		// the right edge and 5 down from the top.
		_close.transform.localPosition = new Vector3 (w * 0.5f - 10 - _close.Size.x, _back.Size.y * 0.5f - 5 - _close.Size.y, -0.1f);

		
		base.Load ();
	}

	public override void AnimateIn ()
	{
		// After the background scales in over 0.7 seconds, confetti appears 100 units below the
		// art's top edge at z +3. Half a second later it moves 25 units toward negative z.
		_back.RunAction (new ActionSequence (new ActionEaseExponentialOut(new ActionScaleTo (1, 0.7f, Axes.All)), new ActionCallFunc(delegate(IActionTarget target) { 
			_confetti = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Particles/Confetti")); 
			_confetti.transform.position = _art.transform.position + new Vector3(0, _art.Size.y * 0.5f - 100, 3); 
			RuntimeTools.SetLayer(_confetti, Dialog.LAYER, true); 
		}), new ActionDelay(0.5f), new ActionCallFunc(delegate(IActionTarget target) { _confetti.transform.Translate(0,0,-25); }) ));

		base.AnimateIn ();
	}

	protected override void OnDestroy ()
	{
		if (_confetti != null)
		{
			// Only the confetti's layer is reset to 0, including its children; the object is not
			// destroyed here.
			RuntimeTools.SetLayer(_confetti, 0, true);
		}
		base.OnDestroy ();
	}
}
