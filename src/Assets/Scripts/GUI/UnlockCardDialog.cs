/*
 * Shows an UnlockCardControl page inside a card dialog and turns the page's result into the
 * dialog's close. Create sets the opening sound and calls Load, which runs the base Load, stores
 * the faction and switches to a new page without animation. A Positive result records one card to
 * unlock and the page's card view, then calls BeforeClose and closes. Negative opens the black
 * market's cards tab and leaves this dialog open. Any other result closes with DefaultCloseAnswer.
 * Touch input is off while a page switch runs, and the back button does nothing during that time.
 */
using System;
using UnityEngine;
using Alpha;

public class UnlockCardDialog : CardFlippableDialog
{
	/// <summary>
	/// The page on screen; SwitchTo replaces it and the back button forwards to it.
	/// </summary>
	private DialogPage _currentPage;

	public System.Action<DialogResult> BeforeClose;

	// parameters
	public int CardsToUnlock { get; private set; }
	public Faction Faction { get; private set; }
	/// <summary>
	/// Assigned only on a Positive result, so it stays null after a cancel on a new dialog.
	/// </summary>
	public CardView CachedCardView { get; private set; }

	public static UnlockCardDialog Create (Faction faction, CardView cardView = null, CarrouselMenu menu = null)
	{
		var dialog = new GameObject ("UnlockCardDialog").AddComponent<UnlockCardDialog> ();
		dialog.OpenSfx = Resources.Load<AudioClip> ("Audio/SFX/card_dialog_open");
		dialog.Load (faction, cardView, menu);
		return dialog;
	}

	private DialogPage CreateUnlockCard ()
	{
		var page = new GameObject ("UnlockCard").AddComponent<UnlockCardControl> ();
		page.Layer = Dialog.LAYER;
		page.transform.parent = transform;
		page.transform.localPosition = Vector3.zero;
		page.Load (Faction);
		page.ClosePressed += new Action<DialogResult> ((res) => {
			switch (res) {
			case DialogResult.Positive:
				AnalyticsHelper.Instance.LogCardsDialogEvent(1);
				CardsToUnlock = 1;
				CachedCardView = page.CardView;
				if (BeforeClose != null) {
					BeforeClose(DialogResult.Positive);
				}
				InvokeClosing (DialogResult.Positive);
				break;
			case DialogResult.Negative:
				// Calls neither BeforeClose nor InvokeClosing, so this dialog stays open under the
				// black market.
				SceneController.Instance.DialogsPool.ShowDialogImmediate(BlackMarketDialog.Create(BlackMarketTab.Cards));
				break;
			default:
				AnalyticsHelper.Instance.LogCardsDialogEvent(0);
				if (BeforeClose != null) {
					BeforeClose(DefaultCloseAnswer);
				}
				InvokeClosing(DefaultCloseAnswer);
				break;
			}
		});

		return page;
	}

	public override void Load ()
	{
		throw new System.Exception ("This MonoBehaviour does not support calling Load method without parameters");
	}

	public void Load (Faction faction, CardView cardView = null, CarrouselMenu menu = null)
	{
		// Faction must be set before CreateUnlockCard runs, because the page's Load reads it.
		Load (cardView, menu);
		Faction = faction;
		SwitchTo (CreateUnlockCard (), 0);
	}

	private void SwitchTo (DialogPage page, int direction)
	{
		// Touch comes back in the incoming page's Show callback, or in the outgoing page's Close
		// callback when the new page is null.
		SceneController.Instance.TouchEnabled = false;
		if (_currentPage != null) {
			Close (_currentPage, direction,
                   () => {
				if (page == null) {
					SceneController.Instance.TouchEnabled = true;
				}
			});
		}
		_currentPage = page;
		if (_currentPage != null) {
			_currentPage.transform.parent = transform;
			_currentPage.ActionsLocalMode = true;
			Show (_currentPage, direction, () => {
				SceneController.Instance.TouchEnabled = true;
			});
		}
	}

	private void Show (DialogPage page, int direction, System.Action callback = null)
	{
		// Direction 0 places the page at once and calls the callback synchronously, so during Load
		// touch is on again before SwitchTo returns.
		if (direction == 0) {
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = new Vector3 (1, 1, 1);
			page.Show (false);
			if (callback != null) {
				callback ();
			}
		} else {
			AudioClip clip = SoundManager.Instance.GetClip ("Audio/SFX/10_cards_select");
			SoundManager.Instance.PlaySfx (clip, true);
			page.transform.localScale = new Vector3 (0, 1, 1);
			// A positive direction starts the page 0.6 screen widths to the left and a negative
			// one to the right, with an x scale of 0. The page then grows and slides to the centre
			// in 0.5 seconds.
			page.transform.localPosition = direction > 0 ?
				new Vector3 (-Help.TargetScreenSize.x * 0.6f, 0, 0) :
					new Vector3 (Help.TargetScreenSize.x * 0.6f, 0, 0);
			page.RunAction (new ActionSequence (
                new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo (1, 0.5f, Axes.All), new ActionPositionTo (Vector3.zero, 0.5f))),
				new ActionCallFunc (arg => {
					page.Show (true);
					if (callback != null) {
						callback ();
					}
				})
			));
		}
	}

	private void Close (DialogPage page, int direction, System.Action callback = null)
	{
		if (direction == 0) {
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = new Vector3 (0, 1, 1);
			if (callback != null) {
				callback ();
			}
			// The page is destroyed only after the callback has run.
			Destroy (page.gameObject);
		} else {
			// The outgoing page moves opposite to the incoming page's start side, so for a
			// positive direction both pages travel right.
			Vector3 offset = direction > 0 ?
				new Vector3 (Help.TargetScreenSize.x * 0.6f, 0, 0) :
					new Vector3 (-Help.TargetScreenSize.x * 0.6f, 0, 0);
			page.RunAction (new ActionSequence (
                new ActionEaseExponentialInOut(new ActionUnion(new ActionScaleTo (0, 1, 0.5f, Axes.All), new ActionPositionBy (offset, 0.5f))),
				new ActionCallFunc (arg => {
					if (callback != null) {
						callback ();
					}
				}),
				new ActionDestroy (page.gameObject)
			));
		}
	}

	public override	System.Action OnBackButtonPressed {
		get
		{
			// Null while touch is off, so back presses are ignored during a page switch.
			if (!SceneController.Instance.TouchEnabled)
			{
				return null;
			}

			if (_currentPage != null) {
				return () => _currentPage.OnBackButtonPressed ();
			}
			return base.OnBackButtonPressed;
		}
	}


}
