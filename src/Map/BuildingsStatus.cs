/*
 * Lays out one slot per building of a region, side by side, with a level label below each slot. A
 * slot is a button when the row is interactive and a plain sprite otherwise. UpdateValues writes
 * the levels and greys out unbuilt buildings. It is also what the build and upgrade dialogs call
 * back, so the row shows the new level once they close. AnimateIn and AnimateOut stagger flips
 * across the slots. _items and _levels are created in Load and sized to the region passed there,
 * so Load must run before any other method.
 */
using UnityEngine;

/// <summary>
/// Row of the four buildings of a region with their levels; interactive, a building opens its build or upgrade dialog
/// </summary>
public class BuildingsStatus : KGUI
{
    private const float ITEM_WIDTH = 140.0f;
    private const float HEIGHT = 90.0f;

    private Region _region;
    private bool _interactive;
    private KGUI[] _items;
    private KText[] _levels;

    /// <summary>
    /// Build the row for a region
    /// </summary>
    /// <param name="interactive">tapping a building builds or upgrades it</param>
    public void Load(Region region, bool interactive)
    {
        _region = region;
        _interactive = interactive;

        Building[] buildings = region.Buildings;
        _items = new KGUI[buildings.Length];
        _levels = new KText[buildings.Length];
        // Width grows with the building count: four buildings give a 560 by 90 row.
        _size = new Vector2(ITEM_WIDTH * buildings.Length, HEIGHT);

        for (int i = 0; i < buildings.Length; i++)
        {
            KGUI item;
            if (interactive)
            {
                KSpriteButton button = new GameObject(buildings[i].KeyName).AddComponent<KSpriteButton>();
                button.CollectionPath = "Atlases/Gameplay/Gameplay";
                button.NormalSpritePath = buildings[i].KeyName + "Upgrade";
                button.Load();
                // A copy of the loop variable, so each button's handler keeps its own index
                // instead of the final value of i.
                int index = i;
                button.OnPressed += (sender, e) => OnBuildingPressed(index);
                item = button;
            }
            else
            {
                KSprite sprite = new GameObject(buildings[i].KeyName).AddComponent<KSprite>();
                sprite.Load("Atlases/Gameplay/Gameplay", buildings[i].KeyName + "Upgrade");
                item = sprite;
            }

            item.transform.parent = transform;
            // Slots are centred on the row. With four buildings, x runs -210, -70, 70 and 210.
            item.transform.localPosition = new Vector3(ITEM_WIDTH * (i + 0.5f) - _size.x * 0.5f, 10, -0.1f);
            item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            _items[i] = item;

            _levels[i] = new GameObject("Level").AddComponent<KText>();
            _levels[i].transform.parent = transform;
            _levels[i].transform.localPosition = new Vector3(ITEM_WIDTH * (i + 0.5f) - _size.x * 0.5f, -HEIGHT * 0.5f + 10, -0.2f);
            _levels[i].FontPath = "Fonts/Rodchenko";
            _levels[i].FontSize = 26;
            _levels[i].Color = Palette.AlmostBlack;
            _levels[i].Load();
        }

        UpdateValues(region);
        base.Load();
    }

    /// <summary>
    /// Show the buildings of a region
    /// </summary>
    public void UpdateValues(Region region)
    {
        _region = region;
        Building[] buildings = region.Buildings;

        // Bounded by both lengths, so a region with a different building count from the one given
        // to Load neither overruns the arrays nor throws.
        for (int i = 0; i < _levels.Length && i < buildings.Length; i++)
        {
            // A level of zero or less shows as a dash, and the grey tint marks the building as not
            // yet built.
            _levels[i].Text = buildings[i].Level > 0 ? buildings[i].Level.ToString() : "-";
            _items[i].Color = buildings[i].Level > 0 ? Color.white : Palette.Gray;
        }
    }

    void OnBuildingPressed(int index)
    {
        if (IsLocked)
            return;

        // Captured locally, so the dialog callback updates the tapped region even if _region
        // changes before the dialog closes.
        Region region = _region;
        Building building = region.Buildings[index];

        if (building.Level <= 0)
        {
            Alpha.SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Build(building, res =>
            {
                // Any result other than Positive leaves the building at level zero and the row
                // unchanged.
                if (res != DialogResult.Positive)
                    return;

                building.Level = 1;
                // Building in any region other than the session's home region counts toward the
                // Manowner achievement.
                if (region != GameSession.Current.World.Home)
                    AchievementProgress.IncreaseBy("Manowner", 1);
                UpdateValues(region);
            }));
        }
        else
        {
            // The second argument tells the dialog whether another level is possible. The row
            // refreshes whatever result the dialog returns.
            Alpha.SceneController.Instance.DialogsPool.ShowDialog(BuildingUpgradeDialog.Show(building, building.Level < Building.MAX_LEVEL, res => UpdateValues(region)));
        }
    }

    public void AnimateIn(float delay)
    {
        for (int i = 0; i < _items.Length; i++)
        {
            // Each slot starts 0.05 s after the previous one, so the fourth begins 0.15 s after
            // delay.
            Animations.HorizontalFlipIn(_items[i], delay + i * 0.05f, null, 0.5f);
            Animations.HorizontalFlipIn(_levels[i], delay + i * 0.05f);
        }
    }

    public void AnimateOut(float delay)
    {
        for (int i = 0; i < _items.Length; i++)
        {
            Animations.HorizontalFlipOut(_items[i], delay + i * 0.05f);
            Animations.HorizontalFlipOut(_levels[i], delay + i * 0.05f);
        }
    }
}
