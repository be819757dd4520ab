/*
 * Shows a scenario's comic one page at a time, each page being a full-screen button in the centre.
 * Load shows the first page; a tap on a page disables and flips out that page, then either flips
 * in the next page or calls onDone after the last one.
 */
using UnityEngine;

// The comic told before a scenario starts: its ComixLength pages one after another, a tap on a page turns it; after the last
// page the scenario starts (onDone).
public class ScenarioComix : KGUI
{
    private Scenario _scenario;
    private System.Action _onDone;
    /// <summary>
    /// The index starts at -1 so that the first NextPage call shows page 0.
    /// </summary>
    private int _page = -1;
    private KSpriteButton _current;

    public static KGUI Show(Scenario scenario, System.Action onDone)
    {
        ScenarioComix comix = new GameObject("ScenarioComix").AddComponent<ScenarioComix>();
        comix._scenario = scenario;
        comix._onDone = onDone;
        comix.Load();
        return comix;
    }

    public override void Load()
    {
        base.Load();
        NextPage();
    }

    private void NextPage()
    {
        if (_current != null)
        {
            KSpriteButton old = _current;
            // The old page is disabled first so that further taps during its flip-out do not turn
            // more pages.
            old.State = KButton.States.Disabled;
            Animations.HorizontalFlipOut(old, 0f, () => Destroy(old.gameObject));
            _current = null;
        }

        _page++;
        // With a ComixLength of 0, onDone runs straight from Load and no page is ever shown.
        if (_page >= _scenario.ComixLength)
        {
            if (_onDone != null)
                _onDone();
            return;
        }

        _current = new GameObject("ComixPage" + (_page + 1)).AddComponent<KSpriteButton>();
        _current.transform.parent = transform;
        // The z of -10 minus the index places each later page in front of the ones before it.
        _current.transform.position = Help.ScreenCenter + new Vector3(0f, 0f, -10f - _page);
        _current.CollectionPath = "Atlases/Comix/Comix";
        // Sprite names count from 1: page index 0 of art "A" uses "A_1".
        _current.NormalSpritePath = _scenario.Art + "_" + (_page + 1);
        _current.Load();
        _current.OnPressed += (sender, e) => NextPage();
        Animations.HorizontalFlipIn(_current, 0.3f);
    }
}
