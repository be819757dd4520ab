// Stand-in for 2D Toolkit's sprite animation library and animator (no frames: playing shows nothing).
using UnityEngine;

public class tk2dSpriteAnimation : ScriptableObject
{
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;

    public void Play(string name)
    {
    }
}
