/*
 * Turn number in the top panel. IncreaseEffect refreshes the number at once and pops the text to
 * 1.5 scale, then bounces it back over half a second.
 */
using Alpha;
using UnityEngine;

// Top-panel turn number.
public class TurnsCounter : Counter
{
    public override void Load()
    {
        Load<TurnsUpdater>(Palette.AlmostBlack, "TurnsIcon", -45f);
    }

    public void IncreaseEffect()
    {
        Refresh();
        _text.StopAllActions();
        _text.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        _text.RunAction(new ActionEaseBounceOut(new ActionScaleTo(1f, 0.5f)));
    }
}
