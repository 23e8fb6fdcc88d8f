/*
 * Flashes an outline on the assigned material when the ball is stolen: StealBall starts one
 * coroutine at a time, which pulses the outline between its start values and a thicker red, then
 * clears the handle so another flash can start.
 */
using UnityEngine;
using System.Collections;

public class StealBallScript : MonoBehaviour {

	public Material mat;

	void Start()
	{
		mat.SetColor("_OutlineColor", Color.black);
		mat.SetFloat("_Outline", 0.0005f);
	}

	ManagedCoroutine managed;
	public void StealBall()
	{
		if (managed == null)
		{
			IEnumerator routine = StealBallCoroutine();
			managed = new ManagedCoroutine(routine);
			StartCoroutine(managed.Start());
		}
	}

	IEnumerator StealBallCoroutine()
	{
		Color originOutLineColor = mat.GetColor("_OutlineColor");
		float originOutLineSize = mat.GetFloat("_Outline");
		Color targetColor = new Color(1.0f, 0.2f, 0.2f);
		float targetSize = 0.0032f;
		float time = 0;
		// Six half-cycles alternate up and down; each lasts about 0.1 s, since time gains 10 per
		// second.
		for(int i = 0; i < 6; i++)
		{
			time = 0;
			do
			{
				time += 10 * Time.deltaTime;
				time = Mathf.Clamp(time, 0.0f, 1.0f);
				float value = (i % 2 == 0 ? time : 1 - time);
				Color lerpColor = Color.Lerp(originOutLineColor, targetColor, value);
				float lerpSize = Mathf.Lerp(originOutLineSize, targetSize, value);
				mat.SetColor("_OutlineColor", lerpColor);
				mat.SetFloat("_Outline", lerpSize);
				yield return null;
			}while(time < 1);
			yield return null;
		}
		managed = null;
	}
}
