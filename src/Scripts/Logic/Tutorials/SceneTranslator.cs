using System;
using UnityEngine;

public class SceneTranslator
{
	public AsyncOperation SceneLoading;
	public GameObject OldScene;				// find by name: root
	public GameObject NewScene;				// find by name: root
	public bool OperationCompete;

	public SceneTranslator()
	{

	}

	public virtual void AnimateTranslation()
	{
		UnityEngine.Object.Destroy(OldScene);
		SceneLoading = null;
		OperationCompete = true;
	}
}
