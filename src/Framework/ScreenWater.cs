using UnityEngine;

// The rain-drops-on-the-lens effect of the main camera; Intens is its strength (nothing is drawn here).
public class ScreenWater : MonoBehaviour
{
    public float Intens;
}
