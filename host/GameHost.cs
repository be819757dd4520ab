/*
 * Runs the game from typed commands. Boot resets and seeds the engine, points both storage paths
 * at one folder, registers three scene builders and the prefabs, loads the boot scene and runs
 * frames until the screen settles. Execute splits a command line into words and resolves object
 * paths against the tree of active objects. It then calls the touch simulator or presses a key,
 * and runs SettleSeconds of game time so the game can react. Paths and the screen dump name each
 * object the same way: a name repeated among active siblings gets its index. Boot must come first,
 * since it sets the engine state and registries that every later call reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>Does Unity's part for the game: the boot scene, the scene and prefab registries, the frame loop and the typed
    /// commands of a player (tap, drag, wait, screen, back, pause, resume, quit).</summary>
    public class GameHost
    {
        /// <summary>
        /// One fixed step of 1/60 s; RunSeconds turns any duration into a whole number of these
        /// steps, so 0.5 s is 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Game time run after each command so that the game reacts.</summary>
        public float SettleSeconds = 0.5f;

        /// <summary>
        /// Absolute form of the folder given to Boot, created if it does not exist.
        /// </summary>
        public string DataDir { get; private set; }
        public bool HasQuit { get { return Engine.HasQuit; } }

        /// <summary>
        /// Private, so the only way to get an instance is Boot.
        /// </summary>
        GameHost() { }

        /// <summary>Fresh engine, data folder, seed and screen; builds the boot scene and runs frames until the game is idle-ish.</summary>
        public static GameHost Boot(string dataDir, int seed, int width, int height)
        {
            GameHost host = new GameHost();
            // Made absolute so a relative folder keeps meaning the same place.
            host.DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(host.DataDir);
            Engine.Reset("Boot");
            Engine.Seed(seed);
            Help.Random = null;
            // Set before the boot scene is built, because its camera reads Screen.height for its
            // size.
            UnityEngine.Screen.SetResolution(width, height, true);
            // Both storage paths get the same folder, so everything the game saves ends up under
            // DataDir.
            Application.persistentDataPath = host.DataDir;
            Hive.HiveFoundation.Instance.InternalStoragePath = host.DataDir;
            RegisterScenes();
            Prefabs.Register();
            Engine.LoadScene("Boot");
            // At least 3 s of game time, then up to about 20 s while the screen is still changing.
            host.RunUntilIdle(3f, 20f);
            return host;
        }

        static void RegisterScenes()
        {
            // The boot camera is orthographic with a size of half the screen height, which gives
            // one world unit per pixel vertically: a 1080-pixel-high screen gives size 540. At z =
            // -10 it looks toward objects placed at z = 0.
            SceneManager.RegisterScene("Boot", () =>
            {
                GameObject cam = new GameObject("Main Camera");
                cam.tag = "MainCamera";
                Camera camera = cam.AddComponent<Camera>();
                camera.orthographic = true;
                camera.orthographicSize = UnityEngine.Screen.height / 2f;
                cam.transform.position = new Vector3(0f, 0f, -10f);
                // Components are added in the order named; any name that cannot be resolved is
                // left out with a message, and the object is still created.
                AddByName(cam, "tk2dCamera", "ScreenWater", "TouchScript.TouchManager", "Alpha.SceneController");
                AddByName(new GameObject("AppDelegate"), "AppDelegate");
                new GameObject("SceneRoot");
            });
            // The other two scenes each hold a single SceneRoot carrying one controller.
            SceneManager.RegisterScene("MainMenu", () => AddByName(new GameObject("SceneRoot"), "MainMenuController"));
            SceneManager.RegisterScene("Gameplay", () => AddByName(new GameObject("SceneRoot"), "Gameplay"));
        }

        /// <summary>Adds the components named (resolved from the game's and the stand-ins' assemblies, like Unity's serialized
        /// type names); names that are not compiled yet are skipped.</summary>
        static void AddByName(GameObject go, params string[] typeNames)
        {
            foreach (string name in typeNames)
            {
                Type t = FindType(name);
                if (t != null) go.AddComponent(t);
                else Console.Error.WriteLine("[Host] component type " + name + " not found, " + go.name + " goes without it");
            }
        }

        /// <summary>
        /// Names must be full type names, namespace included. The host assembly is searched first,
        /// then Unity's, then the one named Game. A type of that name that is not a Component is
        /// passed over and the search goes on, so the first Component match wins.
        /// </summary>
        static Type FindType(string name)
        {
            foreach (Assembly a in new[] { typeof(GameHost).Assembly, typeof(GameObject).Assembly }.Concat(GameAssembly()))
            {
                Type t = a.GetType(name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        static IEnumerable<Assembly> GameAssembly()
        {
            Assembly game = null;
            // If loading fails the sequence is simply empty. The load is tried again on every
            // FindType call, because the iterator runs lazily.
            try { game = Assembly.Load("Game"); } catch (Exception) { }
            if (game != null) yield return game;
        }

        // ---------------------------------------------------------------- frames

        public void RunFrames(int frames)
        {
            // Stops early once the engine has quit. A quit request noticed after a step becomes a
            // real quit, which ends the loop on its next test.
            for (int i = 0; i < frames && !Engine.HasQuit; i++)
            {
                Engine.Step(FrameTime);
                if (Engine.QuitRequested) Engine.Quit();
            }
        }

        /// <summary>
        /// Rounds to the nearest frame count but never below one frame, so "wait 0" still runs one
        /// frame and 0.01 s (0.6 frames) runs one.
        /// </summary>
        public void RunSeconds(float seconds) { RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        /// <summary>Runs at least <paramref name="minSeconds"/>, then until what the screen shows stays the same for half a second
        /// (at most <paramref name="maxSeconds"/>).</summary>
        public void RunUntilIdle(float minSeconds, float maxSeconds)
        {
            // Compares screen snapshots taken every half second and returns at the first pair that
            // match. With 3 and 20 this runs 3 s, then at most 34 more half-second steps.
            RunSeconds(minSeconds);
            string last = ScreenText();
            for (float t = minSeconds; t < maxSeconds && !Engine.HasQuit; t += 0.5f)
            {
                RunSeconds(0.5f);
                string now = ScreenText();
                if (now == last) return;
                last = now;
            }
        }

        // ---------------------------------------------------------------- commands

        /// <summary>Runs one typed command and returns what it printed.</summary>
        public string Execute(string commandLine)
        {
            // A null line counts as empty. Empty lines and lines starting with # produce no output
            // and run no frames, even after a quit.
            string[] words = Words(commandLine ?? "");
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            if (Engine.HasQuit) return "the game has quit";
            // Only the command word is case-insensitive; paths are kept exactly as typed.
            string cmd = words[0].ToLowerInvariant();
            switch (cmd)
            {
                case "tap":
                case "drag":
                {
                    // tap takes exactly one path and drag takes exactly two; extra words are a
                    // usage error, not ignored.
                    if (words.Length != (cmd == "tap" ? 2 : 3)) return "usage: " + (cmd == "tap" ? "tap PATH" : "drag PATH PATH");
                    string error;
                    GameObject a = Resolve(words[1], out error);
                    if (a == null) return error;
                    GameObject b = null;
                    // The second path is resolved only for drag; the assignment inside the
                    // condition fills b.
                    if (cmd == "drag" && (b = Resolve(words[2], out error)) == null) return error;
                    bool ok = cmd == "tap" ? Simulate("Tap", a) : Simulate("Drag", a, b);
                    // Game time runs after every resolved tap or drag, even when the simulator
                    // found nothing to act on.
                    RunSeconds(SettleSeconds);
                    return ok ? "" : "nothing to " + cmd + " on " + PathOf(a);
                }
                case "wait":
                {
                    float s;
                    // Invariant culture makes "0.5" parse the same in every locale; negative and
                    // non-numeric values give the usage text.
                    if (words.Length != 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s) || s < 0f)
                        return "usage: wait SECONDS";
                    RunSeconds(s);
                    return "";
                }
                case "screen":
                    return ScreenText();
                case "back":
                    // back is the Escape key.
                    Input.PressKey(KeyCode.Escape);
                    RunSeconds(SettleSeconds);
                    return "";
                case "pause":
                    // pause runs no frames. resume runs SettleSeconds so the resumed game can
                    // redraw.
                    Engine.Pause(true);
                    return "";
                case "resume":
                    Engine.Pause(false);
                    RunSeconds(SettleSeconds);
                    return "";
                case "quit":
                    // After this, every later non-blank command answers that the game has quit.
                    Engine.Quit();
                    return "";
                default:
                    return "unknown command '" + words[0] + "' (tap PATH, drag PATH PATH, wait SECONDS, screen, back, pause, resume, quit)";
            }
        }

        /// <summary>Splits a command line at blanks; "double quotes" keep a name with blanks together.</summary>
        static string[] Words(string line)
        {
            // Quote characters are dropped and only toggle whether blanks split. So tap "Play
            // Button" gives tap and Play Button, and a"b c" gives one word, ab c.
            List<string> words = new List<string>();
            StringBuilder w = null;
            bool quoted = false;
            foreach (char ch in line.Trim())
            {
                // Starting a builder at a quote makes "" produce an empty word. An unclosed quote
                // runs to the end of the line.
                if (ch == '"') { quoted = !quoted; w = w ?? new StringBuilder(); }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (w != null) words.Add(w.ToString()); w = null; }
                else (w = w ?? new StringBuilder()).Append(ch);
            }
            // Flushes the word still being built when the line ends.
            if (w != null) words.Add(w.ToString());
            return words.ToArray();
        }

        /// <summary>Calls TouchScript.InputSimulator.Tap/Drag (the touch screen stand-in).</summary>
        static bool Simulate(string method, params GameObject[] targets)
        {
            // The simulator's overload is chosen by how many GameObjects are passed: one for Tap,
            // two for Drag. Its bool result says whether there was something to act on.
            Type sim = typeof(GameObject).Assembly.GetType("TouchScript.InputSimulator", false);
            MethodInfo m = sim == null ? null : sim.GetMethod(method, targets.Select(t => typeof(GameObject)).ToArray());
            // Returning false makes Execute report "nothing to ..." for that target.
            if (m == null) { Console.Error.WriteLine("[Host] TouchScript.InputSimulator." + method + " is missing"); return false; }
            // Like Unity, an exception in a touch handler is logged and the game goes on
            try { return (bool)m.Invoke(null, targets); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return true; }
        }

        // ---------------------------------------------------------------- paths

        /// <summary>Active objects with their unique paths (a name repeated among siblings gets [index]).</summary>
        static List<KeyValuePair<string, GameObject>> ActiveObjects()
        {
            // Depth-first, parents before their children, with paths joined by "/". Inactive roots
            // and inactive children are left out along with everything under them.
            var list = new List<KeyValuePair<string, GameObject>>();
            Walk(Engine.AllRootObjects().Where(g => g.activeInHierarchy).ToList(), "", list);
            return list;
        }

        static void Walk(List<GameObject> siblings, string prefix, List<KeyValuePair<string, GameObject>> list)
        {
            foreach (GameObject go in siblings)
            {
                string path = prefix + SegmentName(go, siblings);
                list.Add(new KeyValuePair<string, GameObject>(path, go));
                Walk(Children(go), path + "/", list);
            }
        }

        static List<GameObject> Children(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform c in go.transform)
                if (c.gameObject.activeInHierarchy) list.Add(c.gameObject);
            return list;
        }

        /// <summary>
        /// The index counts only the active siblings passed in. Three active siblings named Star
        /// become Star[0], Star[1] and Star[2]; a single one stays plain Star.
        /// </summary>
        static string SegmentName(GameObject go, List<GameObject> siblings)
        {
            var same = siblings.Where(s => s.name == go.name).ToList();
            return same.Count > 1 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
        }

        static string PathOf(GameObject go)
        {
            // Rebuilds the whole path list. An object that is no longer active gets a default
            // entry with a null key, so its bare name is used.
            var entry = ActiveObjects().FirstOrDefault(p => p.Value == go);
            return entry.Key ?? go.name;
        }

        /// <summary>The one active object whose path is PATH or ends with "/PATH"; null with the reason and candidates otherwise.</summary>
        public GameObject Resolve(string path, out string error)
        {
            error = null;
            var all = ActiveObjects();
            // A suffix must start right after a slash, so "Play" matches "Root/Menu/Play" but not
            // "Root/Menu/Replay". Indexed segments such as "Star[1]" match because paths contain
            // them.
            var hits = all.Where(p => p.Key == path || p.Key.EndsWith("/" + path, StringComparison.Ordinal)).ToList();
            if (hits.Count == 1) return hits[0].Value;
            StringBuilder sb = new StringBuilder();
            // Up to 30 matching paths are listed so the user can type a longer, unique suffix.
            if (hits.Count > 1)
            {
                sb.Append("ambiguous '" + path + "', candidates:");
                foreach (var h in hits.Take(30)) sb.Append("\n  " + h.Key);
            }
            else
            {
                // For an unknown path only its last segment, without any [index], is searched for:
                // "Menu/Star[2]" looks for names containing "Star", ignoring case. A segment that
                // starts with '[' is kept whole.
                string last = path.Substring(path.LastIndexOf('/') + 1);
                int b = last.IndexOf('[');
                if (b > 0) last = last.Substring(0, b);
                var near = all.Where(p => p.Value.name.IndexOf(last, StringComparison.OrdinalIgnoreCase) >= 0).Take(30).ToList();
                sb.Append("unknown '" + path + "'");
                if (near.Count > 0) sb.Append(", candidates:");
                foreach (var h in near) sb.Append("\n  " + h.Key);
            }
            error = sb.ToString();
            return null;
        }

        // ---------------------------------------------------------------- screen

        static readonly string[] TextNames = { "text", "Text", "Caption", "caption" };
        /// <summary>
        /// Together these lists set which public properties or fields Describe reads and the order
        /// they print in: texts, then sprites, then states. Text and sprite names count only when
        /// they are strings.
        /// </summary>
        static readonly string[] SpriteNames = { "spriteName", "SpriteName" };
        static readonly string[] StateNames = { "State", "Visible", "IsLocked", "RegionColor1", "RegionColor2" };

        /// <summary>The active objects as an indented tree: name, then for each component what a player would see
        /// (texts, sprite names, button state, visibility, lock, map region colours).</summary>
        public string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            // Each active root is printed at depth 0 against the full list of active roots, so
            // repeated root names get the same index as in paths.
            foreach (GameObject root in Engine.AllRootObjects().Where(g => g.activeInHierarchy).ToList())
                Print(root, Engine.AllRootObjects().Where(g => g.activeInHierarchy).ToList(), 0, sb);
            // Only the final newline is trimmed; an empty scene gives "".
            return sb.ToString().TrimEnd('\n');
        }

        static void Print(GameObject go, List<GameObject> siblings, int depth, StringBuilder sb)
        {
            // Two spaces of indent per depth, then the segment name. A component that has
            // something to show follows as two spaces and TypeName{values}. Transforms, and
            // components with nothing to show, are left out.
            sb.Append(' ', depth * 2).Append(SegmentName(go, siblings));
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                string values = Describe(c);
                if (values.Length > 0) sb.Append("  ").Append(c.GetType().Name).Append('{').Append(values).Append('}');
            }
            sb.Append('\n');
            List<GameObject> children = Children(go);
            foreach (GameObject child in children) Print(child, children, depth + 1, sb);
        }

        static string Describe(Component c)
        {
            // Values keep the order of the name lists. Empty strings are skipped, and other values
            // print with ToString only when they are not null.
            List<string> parts = new List<string>();
            Type t = c.GetType();
            foreach (string n in TextNames.Concat(SpriteNames).Concat(StateNames))
            {
                object v;
                if (!TryRead(c, t, n, out v)) continue;
                if (TextNames.Contains(n) || SpriteNames.Contains(n))
                {
                    string s = v as string;
                    // The prefix test ignores case, so once text= is printed a Text property on
                    // the same component is skipped. The same holds for caption/Caption and
                    // spriteName/SpriteName.
                    if (string.IsNullOrEmpty(s) || parts.Any(p => p.StartsWith(n.ToLowerInvariant() + "=", StringComparison.OrdinalIgnoreCase))) continue;
                    // Newlines are escaped so each object stays on one line of the dump.
                    parts.Add(n + "=\"" + s.Replace("\n", "\\n") + "\"");
                }
                else if (v != null) parts.Add(n + "=" + v);
            }
            return string.Join(", ", parts);
        }

        /// <summary>
        /// A public readable, non-indexed property is tried first, then a public field. Any
        /// exception, including one thrown by a getter, counts as the value not being there.
        /// </summary>
        static bool TryRead(object target, Type t, string name, out object value)
        {
            value = null;
            try
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.GetIndexParameters().Length == 0 && p.CanRead)
                {
                    // A text or sprite property that is not a string returns false at once,
                    // without falling back to a field of the same name.
                    if (TextNames.Contains(name) || SpriteNames.Contains(name)) { if (p.PropertyType != typeof(string)) return false; }
                    value = p.GetValue(target);
                    return true;
                }
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public);
                if (f != null)
                {
                    if ((TextNames.Contains(name) || SpriteNames.Contains(name)) && f.FieldType != typeof(string)) return false;
                    value = f.GetValue(target);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }
    }
}
