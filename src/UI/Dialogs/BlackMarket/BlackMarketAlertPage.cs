/*
 * A black market page that reports a canceled transaction, with an OK button that switches the
 * black market dialog back to its offers page. Show and Hide fade the page's opacity. The Color
 * setter carries that opacity to the text and button, turns the object off at zero alpha and back
 * on otherwise. The button and touch on the dialog are enabled only once Show finishes.
 */
using System;
using Alpha;
using UnityEngine;

internal class BlackMarketAlertPage : KGUI, IBlackMarketPage
{
    private KText _text;

    public KSlicedButton Button;

    public override void Load()
    {
        base.Load();
        _text = new GameObject("Test").AddComponent<KText>();
        _text.gameObject.layer = Layers.Dialog1;
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 30;
        _text.Color = Color.white;
        // Wraps to 90% of the width the page has when Load runs; a later Size change does not
        // rewrap it.
        _text.MaxWidth = Size.x * 0.9f;
        _text.Text = LangLibrary.GetText("IAP.TransactionCanceled");
        _text.Load();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0, 50, -0.1f);

        Button = new GameObject("BackButton").AddComponent<KSlicedButton>();
        // Disabled and normal colors match, so the button looks the same while Hide keeps it
        // disabled.
        Button.DisabledColor = Color.green;
        Button.NormalColor = Color.green;
        Button.TextColor = Color.black;
        Button.FontPath = "Fonts/Rodchenko";
        Button.Text = "OK";
        Button.CollectionPath = "Atlases/Gameplay/Gameplay";
        Button.NormalSpritePath = "Rect";
        Button.Load();
        Button.Size = new Vector2(300, 80);
        Button.transform.parent = transform;
        Button.transform.localScale = new Vector3(1, 1, 1f);
        Button.Layer = Layers.Dialog1;
        Button.OnPressed += delegate(object sender, EventArgs args)
        {
            BlackMarketDialog.Instance.SwitchToOffersPage();
        };
    }
    
    public override Vector2 Size
    {
        get
        {
            return base.Size;
        }
        set
        {
            base.Size = value;
            // Keeps the button 30 units above the bottom edge: with a page 600 tall and a button
            // 80 tall, y = (-600 + 80) * 0.5 + 30 = -230. Button must already exist, so Size can
            // only be set after Load.
            Button.transform.localPosition = new Vector3(0, (-Size.y + Button.Size.y)*0.5f + 30, -0.1f);
        }
    }

    public void Show(bool animate=true, Action callback=null)
    {
        if(!animate)
        {
            Color = Help.SetOpacity(Color, 1);
            Button.State = KButton.States.Normal;
            BlackMarketDialog.TouchEnabled = true;
            if (callback != null) callback();
        }else
        {
            RunAction(new ActionSequence(new ActionEaseElasticOut(new ActionOpacityTo(1, 0.5f)), new ActionCallFunc(delegate(IActionTarget target)
            {
                Button.State = KButton.States.Normal;
                BlackMarketDialog.TouchEnabled = true;
                if (callback != null) callback();
            })));
        }
    }

    public void Hide(bool animate = true, Action callback=null)
    {
        // Disabled before any fade starts, so it cannot be pressed while the page fades out.
        Button.State = KButton.States.Disabled;
        if(!animate)
        {
            Color = Help.SetOpacity(Color, 0);
            if (callback != null) callback();
        }else
        {
            RunAction(new ActionSequence(new ActionEaseElasticIn(new ActionOpacityTo(0, 0.5f)),new ActionCallFunc(delegate(IActionTarget target)
            {
                if (callback != null) callback();
            })));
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
            _text.Color = Help.SetOpacity(_text.Color, value.a);
            Button.Color = Help.SetOpacity(Button.Color, value.a);
            // Alpha 0 deactivates the whole page, which is why any nonzero alpha has to reactivate
            // it.
            if (value.a == 0) gameObject.SetActive(false);
            else if (!gameObject.activeSelf) gameObject.SetActive(true);
        }
    }
}
