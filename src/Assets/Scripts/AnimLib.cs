/*
 * Loads the Animations tk2d sprite animation from Resources once and shares it statically.
 */
using UnityEngine;

public static class AnimLib
{
    public static tk2dSpriteAnimation CardEffects = Resources.Load<tk2dSpriteAnimation> ("Animations");
}
