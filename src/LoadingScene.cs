/*
 * Loads the scene named by SetLoadingParam asynchronously while filling a progress bar image.
 * Activation is held back until FixedUpdate sees progress reach 0.9. At that point the bar is
 * shown full, activation is allowed and the static loaded flag is set. Other code can yield on
 * WaitLoading to wait for that flag. SetLoadingParam has to be called before this component's
 * Start.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
	static String nextScene = String.Empty;
	/// <summary>
	/// These static fields are shared across instances and scene loads, and SetLoadingParam resets
	/// them.
	/// </summary>
	static bool loaded = false;

    public Image progressbar = null;
	AsyncOperation async = null;

    public static void SetLoadingParam(string name)
	{
		nextScene = name;
		loaded = false;
	}

	public static IEnumerator WaitLoading()
	{
		while (!loaded)
		{
			yield return null;
		}
	}

	IEnumerator LoadScene()
	{
        progressbar.fillAmount = 0;
		async = SceneManager.LoadSceneAsync(nextScene);
		async.allowSceneActivation = false; // async.progress.max is 0.9
		yield return async;
	}

	#region "Event Handlers"
	void Start()
	{
		StartCoroutine(LoadScene());
	}

    void FixedUpdate()
    {
		float progress = 0;
		if (async != null)
		{
            progress = async.progress;
            // Below 0.9 the raw value fills the bar, so the bar jumps straight from 0.9 to full.
            if (progress >= 0.9f) // best for 'async.progress.max is 0.9' 
            {
                progress = 1; // full
            }
        }
        progressbar.fillAmount = progress;

        // The exact comparison works because progress is set to the literal 1 above.
        if (progress == 1.0f)
		{
			async.allowSceneActivation = true; 
        	loaded = true;
		}
   }
	#endregion
}
