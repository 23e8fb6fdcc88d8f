using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetStars : MonoBehaviour
{
	public List<Transform> gold = new List<Transform>();

	private void Awake()
	{
		// Each child's first child is treated as the gold star image. Awake appends without
		// clearing, so it assumes a single call.
		for (int i = 0; i < base.transform.childCount; i++)
		{
			this.gold.Add(base.transform.GetChild(i).GetChild(0));
		}
	}

	/// <summary>
	/// value is a 0 to 1 rating across five stars. For example, 0.35 gives num 3.5 and num2 = 1.
	/// Star 1 is filled to |(2 - 3.5) / 2| = 0.75, star 0 turns fully opaque, and the rest fade
	/// out.
	/// </summary>
	public void SetValue(float value, bool stopCoroutines = true)
	{
		if (stopCoroutines)
		{
			base.StopAllCoroutines();
		}
		float num = value * 10f;
		float num2 = (float)((int)(num * 0.5f));
		float num3 = (float)((int)(num * 0.5f) * 2);
		num3 = Mathf.Clamp(num3, 0f, 10f);
		float num4 = (num3 - num) * 0.5f;
		float num5 = Mathf.Abs(num4);
		num = Mathf.Round(num * 0.5f);
		Color white = Color.white;
		Color color = white;
		color.a = 0f;
		for (int i = 0; i < this.gold.Count; i++)
		{
			if (this.gold[i] != null)
			{
				Image component = this.gold[i].GetComponent<Image>();
				Color color2 = component.color;
				white = color2;
				white.a = 1f;
				color = color2;
				color.a = 0f;
				if ((float)i == num2)
				{
					component.type = Image.Type.Filled;
					component.fillMethod = Image.FillMethod.Horizontal;
					component.fillAmount = num5;
				}
				else
				{
					component.type = Image.Type.Simple;
				}
				// Stars start transparent so every change fades in from zero alpha.
				Image component2 = this.gold[i].GetComponent<Image>();
				component2.color = color;
				bool flag = (float)i <= num2;
				base.StartCoroutine(this.ToAlpha(this.gold[i], (!flag) ? color : white));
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
			time += Time.deltaTime;
			time = Mathf.Clamp(time, 0f, 1f);
			img.color = Color.Lerp(initColor, FinalColor, time);
			yield return new WaitForEndOfFrame();
		}
		while (time < 1f);
		yield break;
	}
}
