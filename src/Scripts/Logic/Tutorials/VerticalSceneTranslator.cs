/*
 * Drops the old scene downward off the screen to reveal the new scene beneath it, with a shadow
 * strip along its top edge. After an optional delay the slide runs, and then the base cleanup
 * destroys the old scene.
 */
using System;
using UnityEngine;
using Alpha;

public class VerticalSceneTranslator : SceneTranslator
{
	private const float Z_OFFSET = -50;
	private float _delay;

	public VerticalSceneTranslator(float delay = 0)
	{
		_delay = delay;
	}

	public override void AnimateTranslation()
	{
        Vector2 shadowScale = new Vector2(Help.TargetScreenSize.x, 1);
        // Moving the old scene 50 units along z keeps it at a different depth from the new scene,
        // which is not moved.
        OldScene.transform.Translate(0, 0, Z_OFFSET);
        GameObject shadow = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SceneShadow"));
        shadow.transform.parent = OldScene.transform;
        // The shadow sits at the horizontal centre on the top edge, one unit beyond the old scene
        // in z. As a child of the old scene, it moves and is destroyed along with it.
        shadow.transform.position = new Vector3(Help.ScreenSize.x * 0.5f, Help.TargetScreenMax.y, OldScene.transform.position.z + 1f);
        shadow.transform.localScale = shadowScale;

        // The slide covers the target screen height plus 62 units over 0.7 seconds, so the old
        // scene's top edge and shadow leave the screen fully.
        new ActionTransformTarget(OldScene.transform)
            .RunAction(new ActionSequence(new ActionDelay(_delay),
                                          new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(0, -Help.TargetScreenSize.y - 62, 0), 0.7f)),
                                          new ActionCallFunc(fu => base.AnimateTranslation())
                                          ));
	}
}
