/*
 * Animates the global fog toward target distances and colour after each DoChange call, and turns
 * fog off while game quality is below 3. DoChange records the current fog as the starting point
 * and resets progress. Update then advances progress by speed per second and lerps toward the
 * targets until progress reaches 1.
 */
using UnityEngine;

public class FogMgr : MonoBehaviour
{
	public UnityEngine.FogMode mode;
	public float initialDist = 1f;
	public float finalDist = 10f;
	public Color fogColor = Color.red;
	public float fogDensity = 1f;
	public Color InitialfogColor = Color.red;
	public float InitialfogDensity = 1f;
	public bool fogEnable = false;

	protected float AtChangeValueStart;
	protected float AtChangeValueEnd;
	public Color AtChangeCOlor = Color.white;
	private float time = 0f;
	private bool firstTime = true;

	private bool changed = false;

	public float speed = 5f;
	private GameSetup setup;

	void Awake()
	{
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fog = true;

		setup = FindObjectOfType<GameSetup>();
	}

	public void DoChange()
	{
		RenderSettings.fogMode = mode;
		// With fog disabled, the targets become 90 to 510, and fog is switched off once the
		// transition completes.
		if (!fogEnable)
		{
			initialDist = 90f;
			finalDist = 510f;
		}
		else
		{
		}

		// On the first call only, the targets are applied at once, so that transition starts
		// already at its end values.
		if (firstTime)
		{
			RenderSettings.fogStartDistance = initialDist;
			RenderSettings.fogEndDistance = finalDist;
		}
		firstTime = false;

		AtChangeValueStart = RenderSettings.fogStartDistance;
		AtChangeValueEnd = RenderSettings.fogEndDistance;
		AtChangeCOlor = RenderSettings.fogColor;
		time = 0f;
		changed = false;
	}

	void Update()
	{
		if (setup != null)
		{
			if (setup.data.GameQuality < 3)
			{
				if (RenderSettings.fog)
				{
					RenderSettings.fog = false;
				}
				return;
			}
		}

		if (!changed)
		{
			if (!RenderSettings.fog)
			{
				RenderSettings.fog = true;
			}

			time += speed * Time.deltaTime;

			time = Mathf.Clamp(time, 0f, 1f);
			if (time >= 1f)
			{
				changed = true;
			}
			RenderSettings.fogStartDistance = Mathf.Lerp(AtChangeValueStart, initialDist, time);
			// End distance uses 1.2 times the progress and Lerp clamps it, so it arrives at about
			// 0.83 progress. The check below keeps it at least 0.1 beyond the start distance.
			RenderSettings.fogEndDistance = Mathf.Lerp(AtChangeValueEnd, finalDist, 1.2f * time);
			if (RenderSettings.fogEndDistance < RenderSettings.fogStartDistance)
			{
				RenderSettings.fogEndDistance = RenderSettings.fogStartDistance + 0.1f;
			}
			RenderSettings.fogColor = Color.Lerp(AtChangeCOlor, fogColor, time);
		}
		if (changed && !fogEnable)
		{
			if (RenderSettings.fog)
			{
				RenderSettings.fog = false;
			}
		}
	}
}
