// Prefabs of the world map and the audience splash: the objects and components the code takes from them, blank art.
using UnityEngine;

namespace Host
{
    public static class MapPrefabs
    {
        /// <summary>
        /// Each region gets one cell of CELL_X by CELL_Y design units, and COLUMNS cells make one
        /// row of the grid.
        /// </summary>
        const float CELL_X = 200f, CELL_Y = 160f;
        const int COLUMNS = 5;

        /// <summary>"Prefabs/Maps/Default": the 13 regions of World.Regions in order on a plain grid</summary>
        public static GameObject BuildMap()
        {
            GameObject root = new GameObject("Map");
            MapController controller = root.AddComponent<MapController>();

            GameObject background = new GameObject("Background");
            background.transform.parent = root.transform;
            background.transform.localPosition = new Vector3(0, 0, 11);
            background.AddComponent<RadialGradient>();

            GameObject environment = new GameObject("Environment");
            environment.transform.parent = root.transform;

            GameObject content = new GameObject("Content");
            content.transform.parent = root.transform;
            MapContent mapContent = content.AddComponent<MapContent>();
            // Three rows of COLUMNS cells give 1000 by 480; they hold at most 15 names, and a
            // sixteenth would sit at y -160, below this size.
            mapContent.Size = new Vector2(COLUMNS * CELL_X, 3 * CELL_Y);
            content.AddComponent<MapGesture>();

            // Enum.GetNames lists the names in the order of their values, so the index i below
            // follows that order.
            string[] names = System.Enum.GetNames(typeof(Region.Names));
            for (int i = 0; i < names.Length; i++)
            {
                GameObject go = new GameObject(names[i]);
                go.transform.parent = content.transform;
                // Rows fill left to right from the top: for i = 7, the column is 7 % 5 = 2 and the
                // row is 7 / 5 = 1, so the cell sits at (400, 160); row 0 is at y 320.
                go.transform.localPosition = new Vector3((i % COLUMNS) * CELL_X, (2 - i / COLUMNS) * CELL_Y, 0);
                go.AddComponent<BoxCollider2D>().size = new Vector2(CELL_X, CELL_Y);

                MapRegion region = go.AddComponent<MapRegion>();
                region.ContentSize = new Vector2(CELL_X, CELL_Y);
                // These points are local to the region: the zoom centre is the cell's middle (100,
                // 80), and the zoom size is one cell height, 160.
                region.ZoomInCenter = new Vector2(CELL_X * 0.5f, CELL_Y * 0.5f);
                region.ZoomInSize = CELL_Y;
                // The rocket stands at (100, 64), below the middle of the cell.
                region.RocketPlace = new Vector2(CELL_X * 0.5f, CELL_Y * 0.4f);

                // Of the region's parts, the view has the largest z (0.1), and the pin, icons and
                // name have falling z (-0.5 to -0.3). So, for a camera looking along +z, the view
                // lies furthest back and the pin is nearest.
                region.RegionView = Child(go, "View", new Vector3(0, 0, 0.1f)).AddComponent<MapRegionView>();
                // The pin is a sibling of its region, so that a tap on it doesn't reach the region's tap
                region.PinObject = Child(content, names[i] + "Pin", go.transform.localPosition + new Vector3(CELL_X * 0.5f, CELL_Y * 0.75f, -0.5f)).AddComponent<MapPin>();
                // The pin takes taps only inside its own 60 by 60 box.
                region.PinObject.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
                // The icons sit at a fifth of the cell from its corner, at (40, 32).
                region.IconsObject = Child(go, "Icons", new Vector3(CELL_X * 0.2f, CELL_Y * 0.2f, -0.4f)).AddComponent<MapIcons>();
                region.Name = Child(go, "Name", new Vector3(CELL_X * 0.5f, CELL_Y * 0.5f, -0.3f)).AddComponent<TextLabel>();
            }

            return root;
        }

        /// <summary>"Prefabs/Splash": the four coloured stripes of the audience splash</summary>
        public static GameObject BuildSplash()
        {
            GameObject root = new GameObject("Splash");
            SplashController splash = root.AddComponent<SplashController>();
            // The back stripes sit at z 0.2, behind the front pair at z 0.1.
            splash.BackLeft = Stripe(root, "BackLeft", 0.2f);
            splash.BackRight = Stripe(root, "BackRight", 0.2f);
            splash.FrontLeft = Stripe(root, "FrontLeft", 0.1f);
            splash.FrontRight = Stripe(root, "FrontRight", 0.1f);
            return root;
        }

        /// <summary>
        /// Creates an empty object under the parent and places it at a local position.
        /// </summary>
        static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// Each stripe is a 640 by 120 quad centred on its object. The method returns the
        /// MeshRenderer that the object carries once PolygonMesh is added.
        /// </summary>
        static MeshRenderer Stripe(GameObject parent, string name, float z)
        {
            GameObject go = Child(parent, name, new Vector3(0, 0, z));
            PolygonMesh mesh = go.AddComponent<PolygonMesh>();
            mesh.Vertices = new[] { new Vector3(-320, -60, 0), new Vector3(-320, 60, 0), new Vector3(320, 60, 0), new Vector3(320, -60, 0) };
            return go.GetComponent<MeshRenderer>();
        }
    }
}
