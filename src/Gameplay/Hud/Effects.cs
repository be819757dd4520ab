using Alpha;
using UnityEngine;

// Plague clouds over the map (prefab "Particles/Clouds").
public class Clouds : MonoBehaviour
{
    public void StartEffect()
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            system.Play();
        }
    }

    public void Destroy()
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            system.Stop();
        }
        Object.Destroy(gameObject, 2f);
    }
}

// Shadows of bombs falling over the screen while a faction is at war.
public class FallingBombsEffect : MonoBehaviour
{
    public float EmissionWidth = 640f;
    public Vector2 BombSize = new Vector2(60f, 120f);
    public bool EmissionEnabled;
}

// Flames behind a card that was just unlocked or levelled up (prefab "Particles/CardFlames").
public class CardFlames : MonoBehaviour
{
    private Color _color = Color.white;

    public Color Color
    {
        get { return _color; }
        set { _color = value; }
    }
}
