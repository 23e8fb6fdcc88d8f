using System.Collections;

/// <summary>
/// Wraps a coroutine so it can be stopped, paused and resumed from outside. Run it with
/// StartCoroutine(managed.Start()); whatever the wrapped routine yields (null, waits, nested
/// IEnumerators or Coroutines) is handed on to Unity's runner unchanged.
/// </summary>
public class ManagedCoroutine
{
	private IEnumerator routine;
	private bool stopped = false;
	private bool paused = false;

	public ManagedCoroutine(IEnumerator routine)
	{
		this.routine = routine;
	}

	public IEnumerator Start()
	{
		while (!stopped)
		{
			// While paused the wrapped routine does not advance; one frame is waited each time.
			if (paused)
			{
				yield return null;
				continue;
			}
			if (!routine.MoveNext())
			{
				yield break;
			}
			// Stop may be called from inside the wrapped routine; its last yield is then dropped.
			if (stopped)
			{
				yield break;
			}
			yield return routine.Current;
		}
	}

	public void Stop()
	{
		stopped = true;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}
}
