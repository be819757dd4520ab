/*
 * Keeps up to three icon sprites, one per flag in the fixed order disaster, epidemic, war. Each
 * sprite is created the first time its flag is set and only toggled afterwards. Setting Icons lays
 * out the visible sprites left to right, STEP apart. Both layout and colour changes copy only the
 * displayed alpha onto the sprites, leaving them untinted.
 */
using UnityEngine;

/// <summary>
/// Event icons (disaster, epidemic, war) over a region of the map
/// </summary>
public class MapIcons : MapObject
{
    private const float STEP = 40.0f;

    private RegionIcons _icons = RegionIcons.None;
    private KSprite[] _sprites = new KSprite[3];

    public RegionIcons Icons
    {
        get { return _icons; }
        set
        {
            _icons = value;
            UpdateView();
        }
    }

    void UpdateView()
    {
        // This order matches the indices of _sprites.
        RegionIcons[] flags = { RegionIcons.Disaster, RegionIcons.Epidemic, RegionIcons.War };
        int shown = 0;

        for (int i = 0; i < flags.Length; ++i)
        {
            bool on = (_icons & flags[i]) > 0;
            if (on && _sprites[i] == null)
            {
                _sprites[i] = new GameObject(flags[i].ToString()).AddComponent<KSprite>();
                _sprites[i].transform.parent = transform;
                _sprites[i].Load("Atlases/Gameplay/Gameplay", "Icon" + flags[i]);
            }

            if (_sprites[i] == null)
                continue;

            _sprites[i].gameObject.SetActive(on);
            if (on)
            {
                // Only shown icons advance the slot. With Disaster and War set, the disaster
                // sprite sits at x 0 and the war sprite at x 40.
                _sprites[i].transform.localPosition = new Vector3(shown * STEP, 0, -0.1f);
                _sprites[i].Color = new Color(1, 1, 1, _displayedColor.a);
                shown++;
            }
        }
    }

    protected override void OnColorChanged()
    {
        for (int i = 0; i < _sprites.Length; ++i)
        {
            if (_sprites[i] != null)
                _sprites[i].Color = new Color(1, 1, 1, _displayedColor.a);
        }
    }
}
