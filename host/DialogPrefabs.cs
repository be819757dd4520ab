// Prefabs of the dialogs and the scene switch: the objects and components the code takes from them, blank art.
using TouchScript.Layers;
using UnityEngine;

namespace Host
{
    public static class DialogPrefabs
    {
        /// <summary>"Prefabs/modalCamera": the dialogs' camera (renders layer 8 over the scene) and its touch layer</summary>
        public static GameObject BuildModalCamera()
        {
            GameObject root = new GameObject("modalCamera");
            root.layer = Layers.Dialog1;
            Camera camera = root.AddComponent<Camera>();
            camera.orthographic = true;
            // An orthographic size of half the screen height makes one world unit equal one unit
            // of Help.ScreenSize vertically.
            camera.orthographicSize = Help.ScreenSize.y * 0.5f;
            camera.cullingMask = 1 << Layers.Dialog1;
            // Only depth is cleared, so the scene drawn by earlier cameras stays visible under the
            // dialogs.
            camera.clearFlags = CameraClearFlags.Depth;
            camera.depth = 1f;
            // A negative near plane keeps dialog objects visible even when they lie behind the
            // camera's own z.
            camera.nearClipPlane = -100f;
            // Lets TouchScript hit-test touches through this camera.
            root.AddComponent<CameraLayer2D>();
            return root;
        }

        /// <summary>"SceneShadow": the shadow strip above a scene that slides away</summary>
        public static GameObject BuildSceneShadow()
        {
            GameObject root = new GameObject("SceneShadow");
            root.AddComponent<SpriteRenderer>();
            return root;
        }
    }
}
