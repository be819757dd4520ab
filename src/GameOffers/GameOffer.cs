/*
 * Base class for timed offer dialogs: a countdown in seconds runs down each frame, raising Timer
 * whenever the whole-second value changes and OfferResult with Timeout when it reaches zero.
 * OnBeforeAccepting disables touch, locks the interface and pauses the countdown. OnOfferResult
 * re-enables touch, resumes the timer and unlocks the interface except on timeout. Subclasses fill
 * in LockInterface, UnlockInterface and UpdateView.
 */
using System;
using UnityEngine;
using Alpha;

public abstract class GameOffer: KGUI
{

	public static string OfferAtlas = "Atlases/Dialogs/Dialogs";

	protected static string _timeLeftFormat;

	private float _offerTime;
	private int _offerITime;
	protected bool _offerTimerPaused;

	public string KeyName;

	protected GameOffer()
	{
	}

	#region Properties
	public static bool IsAllForFree
	{
		get
		{
			return false;
		}
	}

	protected static Vector2 OfferDefaultSize
	{
		get
		{
			return new Vector2(GameConst.GUI_TOP_PANEL_SIZE.x - 23f, 145f);
		}
	}

	public static string TimeLeftFormat
	{
		get
		{
			return _timeLeftFormat;
		}
	}
	#endregion

	#region Events
	public event EventHandler BeforeAccepting;
	public event GameOfferResultDelegate OfferResult;
	public event GameOfferTimerDelegate Timer;
	#endregion

	#region Interface

	/// <summary>
	/// Gets or sets the time left for the offer
	/// </summary>
	public float OfferTime
	{
		get
		{
			return _offerTime;
		}
		set
		{
			_offerTime = value;
			if (_offerTime < 0)
			{
				_offerTime = 0;
			}
			// Starting one above the truncated value makes the first Update fire Timer at once:
			// setting 10.0 stores 11, and the next frame at 9.98 truncates to 9 and reports 9.
			_offerITime = 1 + (int)_offerTime;
			UpdateView();
		}
	}

	#endregion

	#region Overrides
	protected virtual void Awake()
	{
		if (_timeLeftFormat == null)
		{
			// Built once on the first Awake and shared by all offers; the format takes three
			// arguments, and the last two are padded to two digits.
			_timeLeftFormat = LangLibrary.GetText("Market.TimeLeft") + ": {0}:{1:00}:{2:00}";
		}
	}

	#endregion

	#region Methods

	protected virtual void Update()
	{
		if ((!_offerTimerPaused) && (_offerTime > 0))
		{
			// A countdown at zero stays idle, so a timed-out or accepted offer raises no further
			// events until OfferTime is set again.
			_offerTime -= Time.deltaTime;
			if (_offerTime <= 0)
			{
				_offerTime = 0;
				OnOfferResult(GameOfferResultCode.Timeout);
			}
			else if (_offerITime != (int)_offerTime)
			{
				_offerITime = (int)_offerTime;
				OnOfferTimer(_offerITime);
			}
		}
	}

	protected virtual void OnBeforeAccepting()
	{
		SceneController.Instance.TouchEnabled = false;
		LockInterface();
		// The pause keeps the countdown from timing out while acceptance is being handled.
		_offerTimerPaused = true;
		if (BeforeAccepting != null)
		{
			BeforeAccepting(this, null);
		}
	}

	protected virtual void OnOfferResult(GameOfferResultCode result)
	{
		SceneController.Instance.TouchEnabled = true;

		_offerTimerPaused = false;
		if (result == GameOfferResultCode.Accepted)
		{
			// Zeroing both fields stops the countdown, so no Timeout result can follow an
			// acceptance.
			_offerITime = 0;
			_offerTime = 0;
		}
		// On timeout the interface is left locked.
		if (result != GameOfferResultCode.Timeout)
		{
			UnlockInterface();
		}

		if(OfferResult != null)
		{
			OfferResult(this, result);
		}
	}

	protected virtual void OnOfferTimer(float seconds)
	{
		if(Timer != null)
		{
			Timer(this, seconds);
		}
	}

	protected virtual void LockInterface()
	{
	}

	protected virtual void UnlockInterface()
	{
	}

	protected virtual void UpdateView()
	{
	}
	#endregion
}
