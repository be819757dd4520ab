/*
 * Base layout for promotion dialogs. Load builds a background sprite, a close button pinned near
 * its top-right corner, and a yellow caption sprite carrying a skewed text label, and it records
 * the usable width in _size. Subclasses call base.Load first, then fill _captionLabel.Text. They
 * use CreateSkewedButton and CreateSkewedTextLabel to add controls that share the caption's skew
 * and the Dialog1 layer.
 */
using System;
using UnityEngine;
using SmartLocalization;
using Alpha;

public class PromotionDialog : BaseAnimationDialog
{
	protected KSprite _back;
	protected KSpriteButton _close;
	protected KSprite _caption;
	protected TextLabelEx _captionLabel;

	public PromotionDialog() { }

	public override void Load()
	{
		base.Load();

		_back = new GameObject("Background").AddComponent<KSprite>();
		_back.Layer = Layers.Dialog1;
		_back.Load("Atlases/PromotionDialogs/PromotionDialogs", "back");
		_back.transform.parent = transform;
		_back.transform.position = Vector3.zero;

		// _size is the background's size narrowed by 20 units; the close-button placement and
		// CreateSkewedButton both read it, so it must be set before either runs.
		_size = _back.Size;
		_size.x -= 20f;

		_close = new GameObject("CloseButton").AddComponent<KSpriteButton>();		
		_close.transform.parent = transform;
		_close.Layer = Layers.Dialog1;
		_close.NormalColor = Color.black;
		_close.PressedColor = Color.white;
		_close.CollectionPath = "Atlases/Gameplay/Gameplay";
		_close.NormalSpritePath = "CloseButton";
		_close.Load();

		// Pressing close passes DefaultCloseAnswer to the handlers on OnCloseHandler.
		_close.OnPressed += (object sender, EventArgs e) => OnCloseHandler(DefaultCloseAnswer);

		// For a 400x300 background, _size is 380x300, so x = 190 - button width and y = 145 -
		// button height; z -0.2 draws it in front of the background.
		_close.transform.localPosition = new Vector3(_size.x * 0.5f - _close.Size.x, _size.y * 0.5f - 5f - _close.Size.y, -0.2f);
		
		_caption = new GameObject("caption").AddComponent<KSprite>();
		_caption.Layer = Layers.Dialog1;
		_caption.transform.parent = transform;
		_caption.Load("Atlases/PromotionDialogs/PromotionDialogs", "capture");
		_caption.Color = Color.yellow;
		_caption.transform.localPosition = new Vector3(0, 0, -0.2f);

		_captionLabel = new GameObject("captionText").AddComponent<TextLabelEx>();
		_captionLabel.gameObject.layer = Layers.Dialog1;
		// Parented to the caption sprite, so moving the caption moves its text with it.
		_captionLabel.transform.parent = _caption.transform;
		_captionLabel.transform.localPosition = new Vector3(0, 3, -4f);
		_captionLabel.Skew = new Vector2(0, 0.12f);
		_captionLabel.Font = Resources.Load<Font>("Fonts/Rodchenko");
		_captionLabel.FontSize = 40;
		_captionLabel.Color = Color.black;
 	}

	protected KSkewedSimpleButton CreateSkewedButton()
	{
		KSkewedSimpleButton button = new GameObject("Button").AddComponent<KSkewedSimpleButton>();
		// Width is 70% of _size.x, so Load must have run first; for _size.x 380 the button is 266
		// wide.
		button.Size = new Vector2(_size.x * 0.7f, 70f);
		button.Skew = new Vector2(0f, 0.12f);
		button.FontPath = "Fonts/MyriadPro";
		button.FontSize = 30;
		button.TextColor = Color.black;
		button.Layer = Layers.Dialog1;
		return button;
	}
	
	protected TextLabelEx CreateSkewedTextLabel()
	{
		TextLabelEx text = new GameObject("text").AddComponent<TextLabelEx>();
		text.Skew = new Vector2(0f, 0.12f);
		text.gameObject.layer = Layers.Dialog1;
		return text;
	}
}
