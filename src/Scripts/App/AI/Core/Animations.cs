/*
 * Animates any Alpha.IActionTarget by building action trees from delays, eased scale, position,
 * rotation and color tweens, and callback steps, then handing each tree to the target's RunAction.
 * Many methods share one shape: an optional delay, an optional action invoked at a fixed point,
 * the tween, then a callBack invoked after the tween. Target colors and positions are computed
 * when the method is called, not when its delay ends, so a fade keeps the RGB the target had at
 * call time. Some methods write a starting state (alpha 0, a scale, an offset position)
 * immediately, so the target shows that state during the delay. VerticalFlip, HorizontalFlip and
 * ShadeVoid chain a second animation from the first one's callback.
 */
using UnityEngine;

public static class Animations
{
	/// <summary>
	/// Starts two sequences on the target with the same delay. The first fades alpha to 0 while
	/// moving to Help.ScreenCenter over 0.7s. The second squashes X to 0, runs action, then grows
	/// to 1.6. Both take 0.7s after the delay, so callBack fires as the fade and move end.
	/// </summary>
	public static void Flip(Alpha.IActionTarget target, float delay = 0f, System.Action callBack = null, System.Action action = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionUnion(
					new Alpha.ActionEaseExponentialIn(
						new Alpha.ActionColorTo(
							new Color(target.Color.r, target.Color.g, target.Color.b, 0f),
							0.7f)),
					new Alpha.ActionEaseExponentialInOut(
						new Alpha.ActionPositionTo(
							Help.ScreenCenter + new Vector3(0f, 0f, 0f), 0.7f)))));

		// 0.35s + 0.35s equals the 0.7s of the fade and move above, so action fires halfway, when
		// the X scale is 0.
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionScaleTo(new Vector3(0f, 1.3f, 1.3f), 0.35f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (action != null)
						action();
				}),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionScaleTo(new Vector3(1.6f, 1.6f, 1.6f), 0.35f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Collapses the target with Audio.FlipSfx, runs action at zero width, then reopens it at the
	/// given scale. A float is always passed to VerticalFlipOut and VerticalFlipIn, so neither uses
	/// its random delay here.
	/// </summary>
	public static void VerticalFlip(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action action = null,
		System.Action callback = null,
		float scale = 1.0f)
	{
		VerticalFlipOut(target, delay, Audio.FlipSfx, () =>
		{
			if (action != null)
				action();

			VerticalFlipIn(target, 0f, callback, scale);
		});
	}

	/// <summary>
	/// Resets the scale to (0, scale, scale) at once and grows X back to scale over 0.3s. A null
	/// delay becomes a random 0 to 0.3s, which staggers several targets. An explicit 0 is not null,
	/// so it gives no delay.
	/// </summary>
	public static void VerticalFlipIn(
		Alpha.IActionTarget target,
		float? delay = null,
		System.Action callBack = null,
		float scale = 1.0f)
	{
		target.Scale = new Vector3(0f, scale, scale);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay ?? Random.Range(0f, 0.3f)),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionScaleTo(new Vector3(scale, scale, scale), 0.3f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// A null delay becomes a random 0 to 0.5s. The sound plays after the delay, just before the
	/// 0.3s collapse. callBack runs once X reaches 0.
	/// </summary>
	public static void VerticalFlipOut(
		Alpha.IActionTarget target,
		float? delay = null,
		string sound = null,
		System.Action callBack = null)
	{
		// The Y scale is read at call time and written to both Y and Z. A target with Y scale 1.2
		// ends at (0, 1.2, 1.2), even if its scale changes during the delay.
		var yScale = target.Scale.y;

		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay ?? Random.Range(0f, 0.5f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (sound != null)
						SoundManager.Instance.PlaySfx(sound);
				}),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionScaleTo(new Vector3(0f, yScale, yScale), 0.3f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Flattens Y to 0 immediately and grows it back. With scale 1.5 the target goes from (1.5, 0,
	/// 1.5) to (1.5, 1.5, 1.5) over 0.3s after the delay.
	/// </summary>
	public static void HorizontalFlipIn(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action callBack = null,
		float scale = 1.0f)
	{
		target.Scale = new Vector3(scale, 0, scale);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionScaleTo(new Vector3(scale, scale, scale), 0.3f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Always ends at (1, 0, 1), whatever the current X and Z scale. A target at scale 2 therefore
	/// also shrinks to 1 on X and Z while it collapses.
	/// </summary>
	public static void HorizontalFlipOut(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action callBack = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionScaleTo(new Vector3(1f, 0f, 1f), 0.3f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// No scale is passed to HorizontalFlipIn, so the target always reopens at scale 1. action runs
	/// while Y is 0, and callback runs after the reopen.
	/// </summary>
	public static void HorizontalFlip(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action action = null,
		System.Action callback = null)
	{
		HorizontalFlipOut(target, delay, () =>
		{
			if (action != null)
				action();

			HorizontalFlipIn(target, 0f, callback);
		});
	}

	/// <summary>
	/// Makes the target transparent, pushes it twice as far from screen center and sets it to scale
	/// 1.5. It then eases back to its original place, scale 1 and full alpha over 0.7s, with no
	/// delay.
	/// </summary>
	public static void Stamp(Alpha.IActionTarget target, System.Action callBack = null)
	{
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);
		Vector3 targetPos = target.Position;
		// Example: with the center at (400, 300) and the target at (500, 250), the start is (600,
		// 200), and it slides back to (500, 250).
		target.Position = new Vector3(
			Help.ScreenCenter.x + (targetPos.x - Help.ScreenCenter.x) * 2f,
			Help.ScreenCenter.y + (targetPos.y - Help.ScreenCenter.y) * 2f,
			targetPos.z);
		target.Scale = new Vector3(1.5f, 1.5f, 1.5f);

		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionUnion(
						new Alpha.ActionPositionTo(targetPos, 0.7f),
						new Alpha.ActionScaleTo(new Vector3(1f, 1f, 1f), 0.7f),
						new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1f), 0.7f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// action runs right after the delay, before anything changes. The target then shrinks to scale
	/// 0 with a back-in ease and fades to alpha 0 over 0.4s, and callBack runs after that.
	/// </summary>
	public static void Void(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action action = null,
		System.Action callBack = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (action != null)
						action();
				}),
				new Alpha.ActionUnion(
					new Alpha.ActionEaseBackIn(
						new Alpha.ActionScaleTo(0f, 0.4f),
						1.70158f),
					new Alpha.ActionEaseExponentialIn(
						new Alpha.ActionColorTo(
							new Color(
								target.Color.r,
								target.Color.g,
								target.Color.b,
								0f),
							0.4f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// After Void ends, the target is restored to scale 1 and a transparent white color. It then
	/// tints to Palette.MiddleGray over 0.2s. That tint is started, not awaited, before callback
	/// runs.
	/// </summary>
	public static void ShadeVoid(Alpha.IActionTarget target, float delay = 0f, System.Action callback = null)
	{
		Void(target, delay, null, () =>
		{
			target.Scale = new Vector3(1f, 1f, 1f);
			target.Color = Palette.WhiteTransparent;
			ApplyColorFast(target, Palette.MiddleGray);

			if (callback != null)
				callback();
		});
	}

	/// <summary>
	/// Same as ApplyColor but the tween lasts 0.2s instead of 0.5s. The target color is replaced
	/// completely, alpha included.
	/// </summary>
	public static void ApplyColorFast(
		Alpha.IActionTarget target,
		Color color,
		float delay = 0f,
		System.Action callback = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionColorTo(color, 0.2f),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callback != null)
						callback();
				})));
	}

	/// <summary>
	/// action runs before the 0.2s ActionDyeHard step. No callback is given for the end of the dye.
	/// </summary>
	public static void ApplyOnlyColor(
		Alpha.IActionTarget target,
		Color color,
		float delay = 0f,
		System.Action action = null)
	{
		target.RunAction(new Alpha.ActionSequence(
			new Alpha.ActionDelay(delay),
			new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
			{
				if (action != null)
					action();
			}),
			new Alpha.ActionDyeHard(color, 0.2f)));
	}

	public static void ApplyColor(
		Alpha.IActionTarget target,
		Color color,
		float delay = 0f,
		System.Action callback = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionColorTo(color, 0.5f),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callback != null)
						callback();
				})));
	}

	/// <summary>
	/// Alpha is zeroed at once. After the delay, action runs, alpha jumps to 1 in 0.01s, and the
	/// target drifts 30 units up over 1s. A second sequence fades it out later.
	/// </summary>
	public static void FlyAway(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action action = null,
		System.Action callBack = null)
	{
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (action != null)
						action();
				}),
				new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1f), 0.01f),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionPositionBy(0f, 30f, 0f, 1f))));

		// Timeline from the delay: the rise ends near 1.01s, the target holds until 1.5s, then
		// fades to alpha 0 by 2.0s, when callBack fires.
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay + 1.5f),
				new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0f), 0.5f),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Moves the target past the right edge (Help.TargetScreenMax.x + 100) while rotating it. Y
	/// gets a random integer offset from -40 to 39, and Z is set to zOffset.
	/// </summary>
	public static void BlowRight(
		Alpha.IActionTarget target,
		float delay,
		float zOffset,
		System.Action callBack = null)
	{
		// One shared duration, from 1.0 to 1.5s, keeps the rotation and the move ending together.
		float duration = 1.0f + Random.Range(0f, 0.5f);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionUnion(
					new Alpha.ActionRotateBy(
						new Vector3(0f, 0f, Random.Range(20, 60)),
						duration),
					new Alpha.ActionPositionTo(
						new Vector3(Help.TargetScreenMax.x + 100, target.Position.y + Random.Range(-40, 40), zOffset),
						duration)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// The target turns invisible at scale 4 at once. After the delay and action, it fades in over
	/// 0.3s while bouncing down to scale 1 over 0.6s, and callBack follows.
	/// </summary>
	public static void DropDown(
		Alpha.IActionTarget target,
		float delay = 0f,
		System.Action action = null,
		System.Action callBack = null)
	{
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);
		target.Scale = new Vector3(4f, 4f, 4f);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),

				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (action != null)
						action();
				}),
				new Alpha.ActionUnion(
					new Alpha.ActionOpacityTo(1f, 0.3f),
					new Alpha.ActionEaseBounceOut(
						new Alpha.ActionScaleTo(new Vector3(1f, 1f, 1f), 0.6f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Whatever the intermediate ScaleBy step does, the second step always ends at scale 1. Each
	/// step takes 0.2s.
	/// </summary>
	public static void Bubble(Alpha.IActionTarget target)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionEaseBackIn(
					new Alpha.ActionScaleBy(0.3f, 0.2f),
					1.70158f),
				new Alpha.ActionEaseBounceOut(
					new Alpha.ActionScaleTo(1f, 0.2f))));
	}

	public static void GoTo(Alpha.IActionTarget target, Vector3 position, float delay = 0f)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseBounceOut(
					new Alpha.ActionPositionTo(position, 0.4f))));
	}

	/// <summary>
	/// Stretches X by x and squashes Y by half of x, then bounces back to 1. With x = 0.2 the peak
	/// is (1.2, 0.9, 1).
	/// </summary>
	public static void XBounce(Alpha.IActionTarget target, float x)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionEaseElasticIn(
					new Alpha.ActionScaleTo(new Vector3(1f + x, 1f - x * 0.5f, 1f), 0.3f),
					-Mathf.PI * 0.5f * 0.50f),
				new Alpha.ActionEaseBounceOut(
					new Alpha.ActionScaleTo(1f, 0.3f))));
	}

	/// <summary>
	/// Shifts the target left by half of screen width plus width, and down 60, then springs it back
	/// to its original position over 0.5s. With a screen 1024 wide and width 200, the shift is -612
	/// on X.
	/// </summary>
	public static void MMFlyIn(Alpha.IActionTarget target, float width, float delay = 0f)
	{
		Vector3 position = target.Position;
		target.Position += new Vector3((Help.TargetScreenSize.x + width) * -0.5f, -60f);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseElasticOut(
					new Alpha.ActionPositionTo(position, 0.5f),
					Mathf.PI * 0.5f * 0.50f)));
	}

	/// <summary>
	/// Scale 0 is set at once, so the target is hidden for the whole delay. It then overshoots
	/// slightly and settles at 1 over 0.5s.
	/// </summary>
	public static void MMBubble(Alpha.IActionTarget target, float delay)
	{
		target.Scale = new Vector3(0f, 0f, 0f);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseBackOut(
					new Alpha.ActionScaleTo(1f, 0.5f),
					1.70158f)));
	}

	/// <summary>
	/// Scales to scaleFactor while fading to alpha 0, eased together over 0.7s. callBack waits an
	/// extra callBackDelay after the fade.
	/// </summary>
	public static void FadeOut(Alpha.IActionTarget target, float delay, float scaleFactor = 2f, System.Action callBack = null, float callBackDelay = 0f)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseBackOut(
					new Alpha.ActionUnion(
						new Alpha.ActionScaleTo(scaleFactor, 0.7f),
						new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 0f), 0.7f)),
					1.70158f),
				new Alpha.ActionDelay(callBackDelay),
				new Alpha.ActionCallFunc((Alpha.IActionTarget fu) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Mirror of FadeOut: the target starts transparent at scaleFactor and settles to scale 1 with
	/// full alpha. With the defaults it shrinks from 2 to 1.
	/// </summary>
	public static void FadeIn(Alpha.IActionTarget target, float delay, float scaleFactor = 2f, System.Action callBack = null, float callBackDelay = 0f)
	{
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);
		target.Scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseBackOut(
					new Alpha.ActionUnion(
						new Alpha.ActionScaleTo(1f, 0.7f),
						new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, 1f), 0.7f)),
					1.70158f),
				new Alpha.ActionDelay(callBackDelay),
				new Alpha.ActionCallFunc((Alpha.IActionTarget fu) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Rotations of +5, -10 and +5 degrees sum to zero, so Z rotation returns to its start after
	/// 0.4s.
	/// </summary>
	public static void Shake(Alpha.IActionTarget target)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionRotateBy(new Vector3(0f, 0f, 5f), 0.1f)),
				new Alpha.ActionEaseExponentialInOut(
					new Alpha.ActionRotateBy(new Vector3(0f, 0f, -10f), 0.2f)),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionRotateBy(new Vector3(0f, 0f, 5f), 0.1f))));
	}

	/// <summary>
	/// Subtracting patch moves the target 400 up and right at once. PositionBy(patch) brings it
	/// back to the original spot over 0.5s while alpha rises from 0 to transparent.
	/// </summary>
	public static void Bomb(Alpha.IActionTarget target, float transparent, float delay)
	{
		Vector3 patch = new Vector3(-400f, -400f, 0f);
		target.Position -= patch;
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);

		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionUnion(
						new Alpha.ActionPositionBy(patch, 0.5f),
						new Alpha.ActionColorTo(new Color(target.Color.r, target.Color.g, target.Color.b, transparent), 0.5f)))));
	}

	/// <summary>
	/// In the first 2s the target moves 30% of the way to collapsePoint, then scatters around it
	/// for 1s. The Lerp is taken at call time: from (0, 0) with collapsePoint (100, 0), the first
	/// stop is (30, 0).
	/// </summary>
	public static void MagneticBlowUp(Alpha.IActionTarget target, Vector3 collapsePoint, System.Action callBack = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionUnion(
						new Alpha.ActionRotateBy(new Vector3(0f, 0f, Help.Random.Next(-45, 45)), 2f),
						new Alpha.ActionPositionTo(Vector3.Lerp(target.Position, collapsePoint, 0.3f), 2f))),
				new Alpha.ActionEaseExponentialOut(
					new Alpha.ActionUnion(
						new Alpha.ActionRotateBy(new Vector3(0f, 0f, Help.Random.Next(-90, 90)), 1f),
						new Alpha.ActionPositionRandom(collapsePoint, 300f, 100f, 1f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Drops the target by startOffset and hides it, then raises it back while fading in. With
	/// startOffset 50 and Y 200, it starts at 150 and ends at 200 after 0.5s.
	/// </summary>
	public static void FastShow(Alpha.IActionTarget target, float startOffset, float delay, System.Action callBack = null)
	{
		var offset = new Vector3(0f, startOffset, 0f);
		target.Color = new Color(target.Color.r, target.Color.g, target.Color.b, 0f);
		target.Position -= offset;

		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionUnion(
						new Alpha.ActionColorTo(
							new Color(target.Color.r, target.Color.g, target.Color.b, 1f),
							0.5f),
						new Alpha.ActionPositionBy(offset, 0.5f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// Sinks the target by startOffset while fading out. Its position is not restored, so it stays
	/// startOffset lower afterwards.
	/// </summary>
	public static void FastHide(Alpha.IActionTarget target, float startOffset, float delay, System.Action callBack = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionUnion(
						new Alpha.ActionColorTo(
							new Color(target.Color.r, target.Color.g, target.Color.b, 0f),
							0.5f),
						new Alpha.ActionPositionBy(new Vector3(0f, -startOffset, 0f), 0.5f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// The color target is Palette.WhiteTransparent, not the current color with alpha 0, so the RGB
	/// changes during the fade as well.
	/// </summary>
	public static void FadeOnCam(Alpha.IActionTarget target, System.Action callBack = null)
	{
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionUnion(
					new Alpha.ActionScaleTo(2f, 0.5f),
					new Alpha.ActionColorTo(Palette.WhiteTransparent, 0.5f)),
				new Alpha.ActionCallFunc((Alpha.IActionTarget fu) =>
				{
					if (callBack != null)
						callBack();
				})));
	}

	/// <summary>
	/// position is a struct copy, so raising it 25 units leaves the caller's vector unchanged.
	/// </summary>
	public static void FlyToBar(
		Alpha.IActionTarget target,
		Vector3 position,
		float delay,
		System.Action action = null,
		System.Action callBack = null)
	{
		position.y += 25f;

		// This sequence starts its 0.03s fade at delay + 0.57, so the target turns transparent at
		// delay + 0.6, just as the 0.6s drop below ends.
		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay + 0.57f),
				new Alpha.ActionColorTo(
					Palette.WhiteTransparent,
					0.03f)));

		target.RunAction(
			new Alpha.ActionSequence(
				new Alpha.ActionDelay(delay),
				new Alpha.ActionCallFunc((Alpha.IActionTarget fu) =>
				{
					if (action != null)
						action();
				}),
				new Alpha.ActionEaseExponentialIn(
					new Alpha.ActionEaseSinIn(
						new Alpha.ActionPositionDropTo(position, 0.6f, 0.95f))),
				new Alpha.ActionCallFunc((Alpha.IActionTarget arg) =>
				{
					if (callBack != null)
						callBack();
				})));
	}
}
