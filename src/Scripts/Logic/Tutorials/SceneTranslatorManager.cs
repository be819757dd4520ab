/*
 * Runs a scene change as a small state machine polled in Update. SwitchScene remembers the current
 * "SceneRoot" object and loads the target scene additively. Once loading is done, the manager
 * finds the second root, turns touch off and starts the translator's animation. When the
 * translator reports it is complete, touch comes back on, the two loaded scenes are merged and any
 * queued callbacks run once.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alpha;

public class SceneTranslatorManager : MonoBehaviour
{
	const string ROOT_NAME = "SceneRoot";
	
	private SceneTranslator _translator;
	
	private bool _animationInProgress;
	private bool _transitionInProgress;
	private static SceneTranslatorManager _instance = null;

    private Action _callback;

	
	/// <summary>
	/// Created on first access as a component on the SceneController's GameObject.
	/// </summary>
	public static SceneTranslatorManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = SceneController.Instance.gameObject;
				_instance = go.AddComponent<SceneTranslatorManager>();
			}
			
			return _instance;
		}
	}
	
	public virtual void SwitchScene(string name, SceneTranslator translator)
	{
		_translator = translator;
		// The old root has to be captured before the additive load, because afterwards two objects
		// share the root name and TranslateScenes tells them apart by this reference.
		_translator.OldScene = GameObject.Find(ROOT_NAME);
		
		_translator.SceneLoading = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		_transitionInProgress = true;
	}
	
	private void TranslateScenes()
	{
		SceneController.Instance.TouchEnabled = false;
		Transform[] transforms = Transform.FindObjectsOfType <Transform> ();
		for (int i = 0; i < transforms.Length; i++)
		{
			// If more than one other root exists, the last one found wins.
			if(transforms[i].name == ROOT_NAME && transforms[i].gameObject != _translator.OldScene)
			{
				_translator.NewScene = transforms[i].gameObject;
			}
		}
		
		_translator.AnimateTranslation();
	}
	
	public bool TransitionInProgress
	{
		get
		{
			return _transitionInProgress;
		}
	}
	
	public bool AnimationInProgress
	{
		get
		{
			return _animationInProgress;
		}
	}

	void Update()
	{
		// With no active translator, both progress flags are cleared here, one frame after a
		// transition completes.
		if(_translator == null) 
		{
			_animationInProgress = false;
			_transitionInProgress = false;
			
			return;
		}
		
		if(_translator.OperationCompete)
		{
			SceneController.Instance.TouchEnabled = true;
			_translator = null;
			// MergeScenes moves the contents of the scene at index 0 into the one at index 1. This
			// assumes exactly two scenes are loaded.
			SceneManager.MergeScenes(SceneManager.GetSceneAt(0), SceneManager.GetSceneAt(1));
			
			if(_callback != null)
			{
				_callback();
				_callback = null;
			}

			return;
		}

		// The animation flag stops TranslateScenes from starting again on later frames while the
		// translator is still animating.
		if (_translator.SceneLoading != null && _translator.SceneLoading.isDone && !_animationInProgress)
		{
			_animationInProgress = true;
            TranslateScenes();
		}
	}

    public void AddCallback(Action callback)
    {
        // Callbacks pile up as one multicast delegate, which runs and is cleared when the next
        // transition completes.
        _callback += callback;
    }
}
