// Prefabs of the main menu and the avatar editor: the objects and components the code takes from them, blank art.
using UnityEngine;

namespace Host
{
    public static class MenuPrefabs
    {
        /// <summary>"Prefabs/MainMenuLogo": the title sprite (its size gives the menu buttons' width) with the "Fist" and
        /// "Version" sprites that the logo animation moves</summary>
        public static GameObject BuildMainMenuLogo()
        {
            GameObject root = new GameObject("MainMenuLogo");
            tk2dSprite title = Sprite(root, "Logo");
            title.scale = new Vector3(9f, 3f, 1f);
            // Fist and Version stay at the root's origin, and the logo animation moves them from
            // there.
            Sprite(Child(root, "Fist"), "Fist");
            Sprite(Child(root, "Version"), "Version");
            // MainMenuLogo is added only after its Fist and Version children exist.
            root.AddComponent<MainMenuLogo>();
            return root;
        }

        /// <summary>"Prefabs/Mask": a unit quad that hides what lies behind it (the avatar carousel's edges)</summary>
        public static GameObject BuildMask()
        {
            GameObject root = new GameObject("Mask");
            // No mesh is assigned here, so the filter and renderer are only slots.
            root.AddComponent<MeshFilter>();
            root.AddComponent<MeshRenderer>();
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static tk2dSprite Sprite(GameObject go, string spriteName)
        {
            tk2dSprite sprite = go.AddComponent<tk2dSprite>();
            // The atlas is loaded on every call. If the asset is missing or of another type, the
            // as-cast passes null to SetSprite.
            sprite.SetSprite(Resources.Load("Atlases/MainMenu/MainMenu", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData, spriteName);
            return sprite;
        }
    }
}
