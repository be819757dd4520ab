// Stand-in for 2D Toolkit's tk2dSystem (platform name of the atlases to load) and tk2dCamera (camera component).
using UnityEngine;

public class tk2dSystem
{
    public static string CurrentPlatform { get; set; }
}

public class tk2dCamera : MonoBehaviour
{
}
