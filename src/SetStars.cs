/*
 * Shows a fractional star rating by fading star images. Awake collects one overlay image per
 * child, namely each child's first child. SetValue works out which stars are lit and which star
 * gets a horizontal partial fill, resets each star to transparent, and starts a one-second ToAlpha
 * fade toward opaque or transparent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetStars : MonoBehaviour
{
	/// <summary>
	/// One entry per child of this transform. Every child needs at least one child of its own, or
	/// GetChild(0) throws.
	/// </summary>
	public List<Transform> gold = new List<Transform>();

	private void Awake()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			this.gold.Add(base.transform.GetChild(i).GetChild(0));
		}
	}

	/// <summary>
	/// value is a 0 to 1 rating across five stars. For example, 0.35 gives halfStars 3.5 and partialStar = 1.
	/// Star 1 is filled to |(2 - 3.5) / 2| = 0.75, star 0 turns fully opaque, and the rest fade
	/// out.
	/// </summary>
	public void SetValue(float value, bool stopCoroutines = true)
	{
		if (stopCoroutines)
		{
			// Stops earlier fades so they stop writing to the same images. With false, old and new
			// coroutines lerp the same Image at once.
			base.StopAllCoroutines();
		}
		float halfStars = value * 10f;
		// Index of the partly filled star: the truncated half of halfStars.
		float partialStar = (float)((int)(halfStars * 0.5f));
		float partialStarStart = (float)((int)(halfStars * 0.5f) * 2);
		partialStarStart = Mathf.Clamp(partialStarStart, 0f, 10f);
		// Worked example for value 1.0: halfStars is 10, partialStar is 5 and fill is 0. With five
		// children there is no star 5, so all five are lit and drawn as Simple.
		float signedFill = (partialStarStart - halfStars) * 0.5f;
		float fill = Mathf.Abs(signedFill);
		halfStars = Mathf.Round(halfStars * 0.5f);
		Color opaque = Color.white;
		Color transparent = opaque;
		transparent.a = 0f;
		for (int i = 0; i < this.gold.Count; i++)
		{
			if (this.gold[i] != null)
			{
				Image image = this.gold[i].GetComponent<Image>();
				Color starColor = image.color;
				// Only alpha changes, so each image keeps its own RGB tint.
				opaque = starColor;
				opaque.a = 1f;
				transparent = starColor;
				transparent.a = 0f;
				if ((float)i == partialStar)
				{
					image.type = Image.Type.Filled;
					image.fillMethod = Image.FillMethod.Horizontal;
					image.fillAmount = fill;
				}
				else
				{
					image.type = Image.Type.Simple;
				}
				Image starImage = this.gold[i].GetComponent<Image>();
				// Every star starts from alpha 0, so each call fades in from invisible.
				starImage.color = transparent;
				// The partly filled star counts as lit.
				bool lit = (float)i <= partialStar;
				base.StartCoroutine(this.ToAlpha(this.gold[i], (!lit) ? transparent : opaque));
			}
		}
	}

	private IEnumerator ToAlpha(Transform t, Color FinalColor)
	{
		Image img = t.GetComponent<Image>();
		Color initColor = img.color;
		float time = 0f;
		do
		{
			// Uses scaled time, so the fade stalls while Time.timeScale is 0. The clamp makes the
			// last frame land exactly on FinalColor, and do-while runs at least one step.
			time += Time.deltaTime;
			time = Mathf.Clamp(time, 0f, 1f);
			img.color = Color.Lerp(initColor, FinalColor, time);
			yield return new WaitForEndOfFrame();
		}
		while (time < 1f);
		yield break;
	}
}
