/*
 * Counts time while the game context is a menu and calls for an ad every `time` seconds, 300 by
 * default. When the interval passes during loading, the count still resets and the ad is skipped.
 * Outside menus, or on enable, the count restarts from 0.
 */
using System;
using UnityEngine;

public class ShowAdsTimer : MonoBehaviour
{
	public LoadingScreen loading;

	public float timer;

	public float time = 300f;

	private void Start()
	{
		this.loading = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
		this.timer = 0f;
	}

	public void OnEnable()
	{
		this.timer = 0f;
	}

	private void ShowAds()
	{
		UnityAdsTest.ShowAds();
	}

	private void Update()
	{
		if (BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU || BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MENU)
		{
			this.timer += Time.deltaTime;
			if (this.timer > this.time)
			{
				this.timer = 0f;
				if (this.loading.hasExited)
				{
					this.ShowAds();
				}
			}
		}
		else
		{
			this.timer = 0f;
		}
	}
}
