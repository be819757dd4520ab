/*
 * Round sprite button with an optional red badge. Load<T> attaches a CounterUpdater, and Load
 * builds the button, then the badge with its count text, and fills it once. Update polls the
 * updater every frame, as Counter does. Show and Hide scale the button in and out horizontally,
 * and DisableCounter drops the updater and hides the badge.
 */
using System;
using Alpha;
using UnityEngine;

// Round bottom-bar button with a number badge (consul count) or none (avatar).
public class CounterButton : KSpriteButton
{
    private KSprite _badge;
    private KText _count;
    private CounterUpdater _updater;
    private int _shown = int.MinValue;
    private bool _counterVisible = true;

    public bool CounterVisible
    {
        get { return _counterVisible; }
        set
        {
            // The flag can be true only when a badge exists to show.
            _counterVisible = value && _badge != null;
            if (_badge != null)
            {
                _badge.gameObject.SetActive(_counterVisible);
            }
        }
    }

    public void Load<T>(string sprite) where T : CounterUpdater
    {
        _updater = gameObject.AddComponent<T>();
        Load(sprite);
    }

    public void Load(string sprite)
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = sprite;
        Load();
        _badge = new GameObject("Counter").AddComponent<KSprite>();
        _badge.transform.parent = transform;
        _badge.transform.localPosition = new Vector3(40f, 40f, -0.2f);
        _badge.Color = Palette.Red;
        _badge.Load("Atlases/Gameplay/Gameplay", "ButtonCounter");
        _count = new GameObject("Value").AddComponent<KText>();
        _count.transform.parent = _badge.transform;
        _count.transform.localPosition = new Vector3(0f, -3f, -0.1f);
        _count.FontPath = "Fonts/Rodchenko";
        _count.FontSize = 30;
        _count.Color = Color.white;
        _count.Load();
        Refresh();
    }

    public void DisableCounter()
    {
        // With the updater cleared, Update stops polling and Refresh returns at its null guard.
        _updater = null;
        CounterVisible = false;
    }

    public void Show()
    {
        // Stopping running actions first cancels a pending Hide, so its done callback never runs.
        StopAllActions();
        gameObject.SetActive(true);
        RunAction(new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1f, 1f, 1f), 0.3f)));
    }

    public void Hide(Action done = null)
    {
        StopAllActions();
        // The button shrinks to zero width but stays active, because the sequence never
        // deactivates its GameObject.
        RunAction(new ActionSequence(
            new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0f, 1f, 1f), 0.3f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                if (done != null)
                {
                    done();
                }
            })));
    }

    private void Refresh()
    {
        if (_updater == null || _count == null)
        {
            return;
        }
        _shown = _updater.Value;
        _count.Text = _updater.Format(_shown);
    }

    private void Update()
    {
        if (_updater != null && _updater.Value != _shown)
        {
            Refresh();
        }
    }
}
