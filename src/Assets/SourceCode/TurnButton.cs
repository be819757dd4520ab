/*
 * A turn button with a background and an icon; it darkens the background while pressed and rotates
 * it to point left or right.
 */
using UnityEngine;
using Alpha;

public class TurnButton : KButton
{
	KSprite _back;
	KSprite _icon;

	public override KButton.States State {
		get { return base.State; }
		set { base.State = value;
			if(value == States.Pressed)
				_back.Color = new Color(0.8f,0.8f,0.8f,1f);
			else
				_back.Color = Color.white;
		}
	}

	public override void Load()
	{
		base.Load();
		_back = new GameObject("Back").AddComponent<KSprite>();
		_back.transform.parent = transform;
		_back.transform.localPosition = Vector3.zero;
		_back.Load("Atlases/Gameplay/Gameplay","TurnButton");

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		_icon.transform.localPosition = new Vector3(0f,0f,-0.1f);
		_icon.Load("Atlases/Gameplay/Gameplay","TurnIcon");


	}

	public void Switch(bool left)
	{
		// Stops any rotation still running before starting a new one, so two tweens never fight
		// over the same sprite.
		if(_rotateAction != null) _back.StopAction(_rotateAction);
		// Left rotates to 0 degrees and right to 180, easing out over 0.4 seconds.
		_rotateAction = new ActionEaseExponentialOut(new ActionRotateTo(new Vector3(0f,0f,left?0:180),0.4f));
		_back.RunAction(_rotateAction);

	}

	/// <summary>
	/// Rotation last started by Switch, kept so the next call can stop it.
	/// </summary>
	ActionInterval _rotateAction;
}
