using UnityEngine;

/// <summary>
/// Removes a leftover power-up effect: its particle systems stop emitting and the object is destroyed
/// once none of them has a live particle. Init(true) stops every system; Init(false), used for the
/// freezer whose unfreeze burst must play to its end, stops only the looping ones.
/// </summary>
public class ParticleSystemKiller : MonoBehaviour
{
	private ParticleSystem[] systems;
	private bool initialized = false;

	public void Init(bool stop)
	{
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems)
		{
			if (stop || ps.loop)
			{
				ps.Stop();
			}
		}
		initialized = true;
	}

	void Update()
	{
		if (!initialized)
			return;

		foreach (ParticleSystem ps in systems)
		{
			if (ps != null && ps.IsAlive())
				return;
		}
		Destroy(gameObject);
	}
}
