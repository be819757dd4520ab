/*
 * After the base button loads, adds an icon sprite from CollectionPath and IconName, centred and
 * drawn just in front. Both fields must be set before Load.
 */
using UnityEngine;

/// <summary>
/// Coloured button with an icon in its middle
/// </summary>
public class KIconButton : KSimpleButton
{
    public string CollectionPath = "Atlases/Gameplay/Gameplay";
    public string IconName = string.Empty;

    private KSprite _icon;

    public override void Load()
    {
        base.Load();

        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(0, 0, -0.1f);
        _icon.transform.localScale = Vector3.one;
        _icon.Load(CollectionPath, IconName);
    }
}
