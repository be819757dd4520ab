/*
 * Holds three small battle widgets: a dotted aiming curve, a self-destroying hint and the army
 * rest panel. The hint counts its time down in Update and destroys itself, and Refresh can reuse
 * it only while it is still shown. The rest panel reads the session's ArmyRest once at load, so
 * its texts and button reflect the value at that moment.
 */
using System;
using Alpha;
using UnityEngine;

// Aiming arrow of an attack drag (prefab "Prefabs/CardPointer"): a curve of dots from the card to the Arrow.
public class CardPointer : MonoBehaviour
{
    private const int DOTS = 6;

    public GameObject Arrow;
    public Transform[] Dots;

    public void UpdateCurve()
    {
        if (Dots == null)
        {
            return;
        }
        Vector3 from = transform.position;
        Vector3 to = Arrow.transform.position;
        for (int i = 0; i < Dots.Length; i++)
        {
            // t runs from 1/(n+1) to n/(n+1), leaving both ends free: with 6 dots, from 1/7 to
            // 6/7.
            float t = (i + 1f) / (Dots.Length + 1f);
            Vector3 p = Vector3.Lerp(from, to, t);
            // The sideways bulge is zero at the ends and largest midway, scaled by a tenth of the
            // height difference; every dot takes the arrow's z.
            p.x += Mathf.Sin(t * Mathf.PI) * (to.y - from.y) * 0.1f;
            Dots[i].position = new Vector3(p.x, p.y, to.z);
        }
    }
}

// A short hint at the bottom of the battle ("can't attack a hidden unit"...), gone after a few seconds.
public class BattleHint : KGUI
{
    private const float SHOW_TIME = 3f;

    private KText _text;
    private float _left;

    public void Load(string text, Vector3 position)
    {
        transform.position = position;
        _text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = Vector3.zero;
        _text.FontPath = "Fonts/MyriadPro";
        _text.FontSize = 30;
        _text.Color = Color.white;
        _text.MaxWidth = Help.TargetScreenSize.x * 0.9f;
        _text.Text = text;
        _text.Load();
        _left = SHOW_TIME;
        base.Load();
    }

    public bool Refresh(string text)
    {
        // An expired hint reports false so that the caller makes a new one; otherwise the text is
        // replaced and the full time starts again.
        if (_left <= 0f)
        {
            return false;
        }
        _text.Text = text;
        _left = SHOW_TIME;
        return true;
    }

    private void Update()
    {
        if (_left <= 0f)
        {
            return;
        }
        // The timer counts down each frame and destroys the object on the frame the time runs out;
        // after that nothing more happens.
        _left -= Time.deltaTime;
        if (_left <= 0f)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}

// The army's rest after a battle: turns left before it can fight again; stars restore it at once.
public class ArmyRest : KGUI
{
    private KText _title;
    private KText _turns;
    private DialogButton _restore;

    public Action OnClose;

    public override void Load()
    {
        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0f, 40f, -0.1f);
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Palette.AlmostBlack;
        _title.MaxWidth = Help.TargetScreenSize.x * 0.8f;
        _title.Text = LangLibrary.GetText(GameSession.Current.ArmyRest > 0 ? "Army.Rest" : "Army.Ready");
        _title.Load();
        _turns = new GameObject("Turns").AddComponent<KText>();
        _turns.transform.parent = transform;
        _turns.transform.localPosition = new Vector3(0f, -20f, -0.1f);
        _turns.FontPath = "Fonts/Rodchenko";
        _turns.FontSize = 48;
        _turns.Color = Palette.Red;
        // A negative rest shows as 0.
        _turns.Text = Mathf.Max(0, GameSession.Current.ArmyRest).ToString();
        _turns.Load();
        if (GameSession.Current.ArmyRest > 0)
        {
            _restore = new GameObject("Restore").AddComponent<DialogButton>();
            _restore.transform.parent = transform;
            _restore.transform.localPosition = new Vector3(0f, -100f, -0.1f);
            // The price scales with the turns left, the per-turn cost times ArmyRest; the button
            // exists only while rest is above 0.
            _restore.Load(LangLibrary.GetText("Army.Restore"), DialogButton.Resource.Stars, GameConst.ARMY_RESTORE_FOR_TURN_STARS_COST * GameSession.Current.ArmyRest, Palette.MoneyGreen);
            _restore.OnPressed += OnRestore;
        }
        base.Load();
    }

    // Paid by the button: the army is ready now and the hall goes on (OnClose).
    private void OnRestore(object sender, EventArgs e)
    {
        // Rest is cleared before OnClose, so whatever the hall does next sees a ready army.
        GameSession.Current.ArmyRest = 0;
        SoundManager.Instance.PlaySfx(Audio.ArmyRestoreSfx);
        AnimateOut(0f);
        // The object is destroyed after 0.5 s so the flip-out started above can run.
        UnityEngine.Object.Destroy(gameObject, 0.5f);
        if (OnClose != null)
        {
            OnClose();
        }
    }

    public void AnimateIn(float delay)
    {
        Animations.HorizontalFlipIn(_title, delay);
        // Each part starts 0.1 s after the one above it.
        Animations.HorizontalFlipIn(_turns, delay + 0.1f);
        if (_restore != null)
        {
            Animations.HorizontalFlipIn(_restore, delay + 0.2f);
        }
    }

    public void AnimateOut(float delay)
    {
        Animations.HorizontalFlipOut(_title, delay);
        Animations.HorizontalFlipOut(_turns, delay + 0.1f);
        if (_restore != null)
        {
            Animations.HorizontalFlipOut(_restore, delay + 0.2f);
        }
    }
}
