/*
 * Sliced button that shrinks to 95% scale while pressed and returns to full scale otherwise.
 */
using UnityEngine;

public class KSlicedButtonEx : KSlicedButton {

	public override KButton.States State {
		get {
			return base.State;
		}
		set {
			base.State = value;
			if (_state == States.Pressed)
				transform.localScale = new Vector3 (0.95f, 0.95f, 0.95f);
			else
				transform.localScale = new Vector3 (1f, 1f, 1f);
		}
	}
}
