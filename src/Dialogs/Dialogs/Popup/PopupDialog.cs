/*
 * Builds a generic popup with a title, an optional icon, body text and one or two answer buttons,
 * each reporting a DialogResult through OnCloseHandler. Show creates the object, calls Load to
 * make the pieces, and then records the style flag, the sounds and the button arrangement. Nothing
 * is laid out until the caller invokes Sort. Sort stacks the pieces and any extra content in the
 * panel, sets their depths, places the buttons and close button, and sizes the background to fit.
 * Coloured popups get no close button and take their width from the art.
 */
using System;

using UnityEngine;
using Alpha;

public class PopupDialog : BaseAnimationDialog
{
	/// <summary>
	/// Panel margin in the white style; Sort also adds it four times to the background height.
	/// </summary>
	public const int TOP_BOTTON_MARGIN = 20;
	public const int LEFT_RIGHT_MARGIN = 16;
	
	public StackPanel 	Panel;
	public KSlicedSprite Back;
	public KText		Title;
	public KSprite		Art;
	public KText		Text;
	public KSpriteButton CloseButton;
	public DialogButton	YesButton;
	public DialogButton	NoButton;

	bool	_isWhite;
	bool 	_rowButtons;
	
	public PopupDialog()
	{
	}

	/// <summary>
	/// Reports the background's size, which Sort sets to fit the content.
	/// </summary>
	public override Vector2 Size { get { return Back.Size; } }

	public static PopupDialog Show(string title, string text, string icon, DialogHandler onClose, bool bothButtons = true, Color? backColour = null, string openSFX = null, bool rowButtons = false)
	{
		var instance = new GameObject(title).AddComponent<PopupDialog>();
		instance.Load(title, icon, text, backColour, bothButtons);
		
		// Set after Load, which tests backColour directly; Sort reads this flag and _rowButtons,
		// so Sort must run after Show returns.
		instance._isWhite = backColour == null;
		
		if (onClose != null) instance.OnCloseHandler += onClose;

		// A null openSFX falls back to the standard window-open clip; the close clip is always the
		// standard one.
		if (openSFX != null)
			instance.openSfx = SoundManager.Instance.GetClip(openSFX);
		else
			instance.openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");

		instance.closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");

		instance._rowButtons = rowButtons;

		return instance;
	}
	
	void Load(string title, string icon, string text, Color? backColour, bool bothButtons)
	{
		gameObject.layer = Layers.Dialog1;
		
		Back = new GameObject("Back").AddComponent<KSlicedSprite>();
		Back.transform.parent = this.transform;
		Back.gameObject.layer = Layers.Dialog1;
		Back.SortingOrder = 1;
		Back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
		Back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
		
		Panel = new GameObject("Panel").AddComponent<StackPanel>();
		Panel.transform.parent = Back.transform;
		Panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		Panel.Layer = Layers.Dialog1;
		Panel.SortingOrder = 1;
		Panel.Offset = 40;
		Panel.ZOffset = -0.02f;
		Panel.Load();
		
		Title = new GameObject("Title").AddComponent<KText>();
		Title.FontPath = "Fonts/Rodchenko";
		Title.FontSize = 36;
		Title.Color = Palette.AlmostBlack;
		Title.Text = title.ToLower();
		Title.Load();
		
		// A null or empty icon leaves Art null, and Sort checks Art before each use.
		if (!string.IsNullOrEmpty(icon))
		{
			Art = new GameObject("Art").AddComponent<KSprite>();
			Art.Load("Atlases/Dialogs/Dialogs", icon);
		}
		
		Text = new GameObject("Text").AddComponent<KText>();
		Text.FontPath = "Fonts/MyriadPro";
		Text.FontSize = 30;
		Text.Color = Palette.AlmostBlack;
		Text.Text = text;
		Text.Load();

		// Coloured style: white text on the tinted back, the panel shifted 21 units up, and no
		// margin or close button; the white style gets the margin and a close button instead.
		if (backColour != null)
		{
			Title.Color = Color.white;
			Text.Color = Color.white;
			Back.Color = backColour.Value;
			Panel.transform.Translate(0f, 21f, 0f);
		}
        else
        {
			Panel.Margin = TOP_BOTTON_MARGIN;
			LoadCloseButton();
		}
		
		YesButton = new GameObject("Yes").AddComponent<DialogButton>();
		// Yes always closes with Positive; No exists only when bothButtons is true and closes with
		// Negative, so code touching NoButton must null-check it.
		YesButton.OnPressed += (object sender, EventArgs e) => OnCloseHandler(DialogResult.Positive);

		if (bothButtons)
		{
			NoButton = new GameObject("No").AddComponent<DialogButton>();
			NoButton.OnPressed += (object sender, EventArgs e) => OnCloseHandler(DialogResult.Negative);
		}
	}
	
	public void LoadCloseButton()
	{
		// Guarded so a second call adds neither a second button nor a second handler.
		if (CloseButton != null) return;

		CloseButton = new GameObject ("CloseButton").AddComponent<KSpriteButton>();
		CloseButton.transform.parent = Back.transform;
		CloseButton.gameObject.layer = Layers.Dialog1;
		CloseButton.SortingOrder = 1;
		
		CloseButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		CloseButton.NormalSpritePath = "CloseButton";
		CloseButton.NormalColor = Palette.Gray;
		CloseButton.Load();
		
		CloseButton.OnPressed += (object sender, EventArgs e) => OnCloseHandler(DefaultCloseAnswer);
	}
	
	public void Sort(params KGUI[] content)
	{
		// Sort starts from an empty panel and re-adds every piece in display order.
		Panel.Clear();
		
		float width;
		
		// White style puts the title above the art and uses 90% of the screen width (972 on a
		// 1080-wide screen); coloured style puts the art first and uses the art width plus 32, or
		// just 32 with no art.
		if (_isWhite)
		{
			Panel.AddChild(Title);
			if (Art != null) 
                Panel.AddChild(Art);
            width = Help.ScreenSize.x * 0.9f;
		}
        else
        {
			if (Art != null) Panel.AddChild(Art);
			Panel.AddChild(Title);
			width = (Art != null ? Art.Size.x : 0f) + 2 * LEFT_RIGHT_MARGIN; 
		}
		
		// The title wraps at 80% of the width and the body text at 85%: with width 972 that is
		// 777.6 and 826.2.
		Title.MaxWidth = width * 0.8f;
		Panel.AddChild(Text);

		if (content != null) 
            foreach (var c in content) 
                Panel.AddChild(c);

        // In row mode No stays out of the stack and is placed beside Yes after sorting.
        if (NoButton != null && !_rowButtons) 
            Panel.AddChild(NoButton);

		Panel.AddChild(YesButton);
		Text.MaxWidth = width * 0.85f;
		Panel.Sort();
		
		// Depths are forced after Panel.Sort: the title at -4 is nearest, then the text at -2,
		// then the art at -1.
		Vector3 pos = Title.transform.localPosition;
		pos.z = -4f;
		Title.transform.localPosition = pos;
		
		pos = Text.transform.localPosition;
		pos.z = -2f;
		Text.transform.localPosition = pos;
		
		if (Art != null)
		{
			pos = Art.transform.localPosition;
			pos.z = -1f;
			Art.transform.localPosition = pos;
		}

		if (this._rowButtons && this.NoButton != null)
		{
            // No takes Yes's parent, layer and order; with both 200 wide, No lands 110 left of
            // Yes's old spot and Yes moves 110 right.
            NoButton.transform.parent = YesButton.transform.parent;
			NoButton.Layer = YesButton.Layer;
			NoButton.SortingOrder = YesButton.SortingOrder;
            NoButton.transform.position = YesButton.transform.position + new Vector3(YesButton.Size.x * -0.5f - 10f, 0f, 0f);
            YesButton.transform.Translate(NoButton.Size.x * 0.5f + 10f, 0f, 0f);
        }
		else if (NoButton != null)
			NoButton.transform.Translate(0f, -20f, 0f);
		
		if (CloseButton != null)
			CloseButton.transform.localPosition = new Vector3(width * 0.5f - 25f - CloseButton.Size.x, Panel.Size.y * 0.5f + 10f - CloseButton.Size.y, -0.1f);
		
		// Height is the panel height plus four margins, 80 units in all; width is the value chosen
		// above.
		Back.Size = new Vector2(width, Panel.Size.y + 2 * TOP_BOTTON_MARGIN + 2 * TOP_BOTTON_MARGIN);
	}
}
