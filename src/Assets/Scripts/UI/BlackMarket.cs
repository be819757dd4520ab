/*
 * Shows a localized please-wait text above a waiting indicator, both parented to the page and
 * drawn on the Dialog1 layer. Show and Hide fade the page's opacity to 1 or 0 over 0.5 with an
 * elastic ease, or set it at once when animate is false, and then run the optional callback. The
 * Color setter applies each fade step: it passes the alpha to both children and turns the game
 * object off at zero alpha and back on otherwise. Load must run before Color is set, because the
 * setter uses both child fields.
 */
using System;
using UnityEngine;

internal class BlackMarketWaitingPage : KGUI, IBlackMarketPage
{
	public BlackMarketWaitingPage() : base()
	{
	}
	public override void Load()
	{
		base.Load();
		this._text = new GameObject("Test").AddComponent<KText>();
		this._text.gameObject.layer = Layers.Dialog1;
		this._text.FontPath = "Fonts/MyriadPro";
		this._text.FontSize = 30;
		this._text.MaxWidth = this.Size.x * 0.9f;
		this._text.Color = Color.white;
		this._text.Text = LangLibrary.GetText("IAP.PleaseWait");
		this._text.Load();
		this._text.transform.parent = this.transform;
		this._text.transform.localPosition = new Vector3(0f, 50f, -0.1f);
		this._indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
		this._indicator.transform.parent = this.transform;
		this._indicator.transform.localPosition = new Vector3(0f, -60f, -0.1f);
		this._indicator.transform.localScale = new Vector3(1f, 1f, 1f);
		this._indicator.LayerId = Layers.Dialog1;
		this._indicator.Color = Color.white;
	}
	public void Show(bool animate = true, Action callback = null)
	{
		// Touch on the market dialog is switched off as soon as showing starts; Hide leaves this
		// flag as it is.
		BlackMarketDialog.TouchEnabled = false;
		if (!animate)
		{
			this.Color = Help.SetOpacity(this.Color, 1f);
			if (callback != null)
			{
				callback();
			}
		}
		else
		{
			this.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[]
			{
				new Alpha.ActionEaseElasticOut(new Alpha.ActionOpacityTo(1f, 0.5f), Mathf.PI / 4f),
				new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget target)
				{
					if (callback != null)
					{
						callback();
					}
				})
			}));
		}
	}
	public void Hide(bool animate = true, Action callback = null)
	{
		if (!animate)
		{
			this.Color = Help.SetOpacity(this.Color, 0f);
			if (callback != null)
			{
				callback();
			}
		}
		else
		{
			this.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[]
			{
				new Alpha.ActionEaseElasticIn(new Alpha.ActionOpacityTo(0f, 0.5f), -Mathf.PI / 4f),
				new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget target)
				{
					if (callback != null)
					{
						callback();
					}
				})
			}));
		}
	}
	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
			this._text.Color = Help.SetOpacity(this._text.Color, value.a);
			this._indicator.Color = Help.SetOpacity(this._indicator.Color, value.a);
			// Only an exact zero deactivates the object, which is where a fade to 0 ends. Any
			// alpha above zero, including the first steps of a fade-in from hidden, turns it back
			// on so the children render again.
			if (value.a == 0f)
			{
				base.gameObject.SetActive(false);
			}
			else if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
		}
	}
	private KText _text;
	private UIWaitingIndicator _indicator;
}
