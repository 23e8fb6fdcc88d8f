/*
 * Cross-fades the sky material from its main texture to a second texture by raising _MixerValue by
 * speed per second. At 1 the second texture becomes the main one, and the next queued sky, if any,
 * starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkyChanger : MonoBehaviour
{
	public Texture2D currentTexture;
	public Texture2D nextTexture;
	public Material material;
	public List<Texture2D> NextSkies = new List<Texture2D>();
	public float speed = 0.1f;

	void Awake()
	{
		material = GetComponent<Renderer>().material;
	}

	public void NextSky(Texture2D next)
	{
		// Before adding, the queue is trimmed to at most one entry, so the first pending sky is
		// kept and any later ones are replaced. For example, [A, B, C] followed by NextSky(D)
		// becomes [A, D].
		while (NextSkies.Count>1)
		{
			NextSkies.RemoveAt(NextSkies.Count - 1);
		}
		if (currentTexture == null && NextSkies.Count == 0)
		{
			currentTexture = next;
			material.SetTexture("_MainTex",currentTexture);
			material.SetFloat("_MixerValue",0f);
		}
		else
		{
			NextSkies.Add(next);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (nextTexture == null && NextSkies.Count > 0)
		{
			nextTexture = NextSkies[0];
			NextSkies.RemoveAt(0);
			NextSkies.TrimExcess();
			material.SetFloat("_MixerValue",0f);
			material.SetTexture("_SecText",nextTexture);
		}

		if (nextTexture != null)
		{
			float value = material.GetFloat("_MixerValue");
			value+= speed * Time.deltaTime;
			value = Mathf.Clamp(value,0f,1f);
			material.SetFloat("_MixerValue",value);

			if (value == 1f)
			{
				currentTexture = nextTexture;
				material.SetTexture("_MainTex",currentTexture);
				material.SetTexture("_SecText",null);
				material.SetFloat("_MixerValue",0f);
				nextTexture = null;
			}
		}
	}
}
