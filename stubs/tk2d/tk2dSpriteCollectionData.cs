// Stand-in for 2D Toolkit's sprite collection (a blank atlas: every sprite name asked for gets a stable id).
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
    private readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

    // Id 0 stays free: callers read 0 as "no such sprite" (KSpriteButton.DisabledSpritePath).
    public int GetSpriteIdByName(string name)
    {
        int id;
        if (string.IsNullOrEmpty(name))
            return 0;
        if (!_ids.TryGetValue(name, out id))
        {
            id = _ids.Count + 1;
            _ids.Add(name, id);
        }
        return id;
    }
}

public class tk2dSpriteDefinition
{
    // Blank art: every sprite measures the same.
    internal static readonly Vector2 BlankSize = new Vector2(64f, 64f);
}
