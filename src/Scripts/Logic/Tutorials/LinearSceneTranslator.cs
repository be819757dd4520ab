/*
 * Slides the old and the new scene horizontally together by one target screen width over half a
 * second, then hands off to the base cleanup.
 */
using System;
using UnityEngine;
using Alpha;

public class LinearSceneTranslator : SceneTranslator
{
	public enum Type
	{
		Left,
		Right
	}

	private Type _type;

	public LinearSceneTranslator(Type type)
	{
		_type = type;
	}

	public override void AnimateTranslation()
	{
		// For Left, x is minus the width, so the new scene starts one width to the right and both
		// scenes slide left until the new scene reaches its own spot.
		float x = _type == Type.Left ? -Help.TargetScreenSize.x : Help.TargetScreenSize.x;
		NewScene.transform.Translate(-x, 0, 0);
		new ActionTransformTarget (OldScene.transform).RunAction (new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(x, 0, 0), 0.5f)));
		// Chaining the base call after the new scene's move delays the old scene's destruction and
		// the completion flag until the slide ends.
		new ActionTransformTarget(NewScene.transform)
            .RunAction(new ActionSequence(new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(x, 0, 0), 0.5f)), new ActionCallFunc(fu => base.AnimateTranslation())));
	}

}
