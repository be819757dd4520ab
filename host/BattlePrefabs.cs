// Prefabs of the battle and its effects: the objects and components the code takes from them, blank art.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builders for the battle prefabs. Each returns a root object carrying the components and
    /// child references that the battle code reads. The art is left blank.
    /// </summary>
    public static class BattlePrefabs
    {
        /// <summary>"Prefabs/BattleSplash": two rays (polygon meshes) and two swords under a common parent</summary>
        public static GameObject BuildBattleSplash()
        {
            GameObject root = new GameObject("BattleSplash");
            BattleSplashController splash = root.AddComponent<BattleSplashController>();
            splash.LeftRay = Ray(root, "LeftRay");
            splash.RightRay = Ray(root, "RightRay");
            // The swords' parent sits at z -0.5, in front of the rays at z 0.2, so the swords draw
            // over the rays.
            GameObject swords = Child(root, "Swords", new Vector3(0, 0, -0.5f));
            splash.LeftSword = Sword(swords, "LeftSword", 20f);
            splash.RightSword = Sword(swords, "RightSword", -20f);
            return root;
        }

        /// <summary>"Prefabs/CardPointer": the arrow and the dots of the curve to it</summary>
        public static GameObject BuildCardPointer()
        {
            GameObject root = new GameObject("CardPointer");
            CardPointer pointer = root.AddComponent<CardPointer>();
            pointer.Arrow = Child(root, "Arrow", Vector3.zero);
            // The pointer always gets exactly six dots, all starting at the root's origin.
            pointer.Dots = new Transform[6];
            for (int i = 0; i < pointer.Dots.Length; i++)
            {
                pointer.Dots[i] = Child(root, "Dot" + i, Vector3.zero).transform;
            }
            return root;
        }

        /// <summary>"Particles/Rain": the rain component with its sound and particles</summary>
        public static GameObject BuildRain()
        {
            GameObject root = new GameObject("Rain");
            // Sound and particles are added before Rain, so both already exist when Rain is
            // attached.
            root.AddComponent<AudioSource>();
            Particles(root);
            root.AddComponent<Rain>();
            return root;
        }

        /// <summary>"Particles/Clouds": the plague clouds</summary>
        public static GameObject BuildClouds()
        {
            GameObject root = new GameObject("Clouds");
            Particles(root);
            root.AddComponent<Clouds>();
            return root;
        }

        /// <summary>"Particles/CardFlames": flames behind an opened card</summary>
        public static GameObject BuildCardFlames()
        {
            // Unlike Rain and Clouds, these effects carry the particle system on the root itself,
            // not on a child.
            GameObject root = Particles(null);
            root.name = "CardFlames";
            root.AddComponent<CardFlames>();
            return root;
        }

        /// <summary>"Particles/Confetti", "Particles/Charge", "Particles/Release", "Particles/Heal": a one-shot particle system;
        /// Confetti and Heal end themselves (ParticleAutodestroy), Charge and Release get it from the code</summary>
        public static GameObject BuildParticles(string name)
        {
            GameObject root = Particles(null);
            root.name = name;
            // Writes through this module struct reach the particle system, so no assignment back
            // is needed.
            ParticleSystem.MainModule main = root.GetComponent<ParticleSystem>().main;
            main.loop = false;
            main.duration = 3f;
            // Only these two names get ParticleAutodestroy. Any other name yields a system that
            // stays until the caller removes it.
            if (name == "Confetti" || name == "Heal")
            {
                root.AddComponent<ParticleAutodestroy>();
            }
            return root;
        }

        /// <summary>
        /// With a null parent the object becomes a root named "Particles", and callers that use it
        /// as a root rename it.
        /// </summary>
        static GameObject Particles(GameObject parent)
        {
            GameObject go = new GameObject("Particles");
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            go.AddComponent<ParticleSystem>();
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = position;
            return go;
        }

        static MeshRenderer Ray(GameObject parent, string name)
        {
            // Each ray is a 640 by 120 quad, centred 240 below the parent and 0.2 behind it.
            GameObject go = Child(parent, name, new Vector3(0, -240, 0.2f));
            PolygonMesh mesh = go.AddComponent<PolygonMesh>();
            mesh.Vertices = new[] { new Vector3(-320, -60, 0), new Vector3(-320, 60, 0), new Vector3(320, 60, 0), new Vector3(320, -60, 0) };
            // No MeshRenderer is added here, so the one returned has to come with PolygonMesh.
            return go.GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// y is the offset under Swords: +20 for the left sword, -20 for the right.
        /// </summary>
        static MeshRenderer Sword(GameObject parent, string name, float y)
        {
            GameObject go = Child(parent, name, new Vector3(0, y, 0));
            go.AddComponent<MeshFilter>();
            return go.AddComponent<MeshRenderer>();
        }
    }
}
