/*
 * Base for dialog pages; subclasses supply showing, optionally animated, and back-button handling.
 */
using UnityEngine;

public abstract class DialogPage : KGUI
{
	protected internal abstract void Show (bool animate = true);
	protected internal abstract void OnBackButtonPressed ();
}
