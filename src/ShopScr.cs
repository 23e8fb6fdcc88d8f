/*
 * Offers two actions: return to the main menu, or reset asset bundles by setting the ResetBundles
 * flag in PlayerPrefs and then running cleanCache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopScr : UIScreen
{
	public void OnGoBack()
	{
		ScreenMgr.LoadScreen("MainMenu");
	}
	public void ResetAssetBundles()
	{
		PlayerPrefs.SetInt ("ResetBundles", 1);
		StartCoroutine (cleanCache ());	 
	}

	IEnumerator cleanCache()
	{
		AssetBundleLoaderMgr bundles = FindObjectOfType<AssetBundleLoaderMgr> ();
		if (bundles != null) {
			bundles.RemoveAll ();
		}
		Singletons singletons = FindObjectOfType<Singletons> ();
		DestroyImmediate (singletons.gameObject);


		SetupFiles.LocalizationAssetBundle.Unload (true);
		Destroy (SetupFiles.LocalizationAssetBundle);
		SetupFiles.LocalizationAssetBundle = null;

		Caching.CleanCache ();
		// Waits frame by frame until Caching is ready, then reloads scene index 0.
		while (!Caching.ready)
			yield return null;
		
		Application.LoadLevel (0);
		
	}
}
