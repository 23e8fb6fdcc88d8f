/*
 * Plays the worm tube effect on message. ACTIVATE_WORM_TUBE shows the first child, fades looping
 * audio in, raises every ChangeRenderColors alpha to 1, grows the ToScale nodes to size 1 and
 * starts the particles; when growth ends it sends WORM_TUBE_ENTER_FINISH. DEACTIVATE_WORM_TUBE
 * sends WORM_TUBE_EXIT_BEGIN, fades the audio out, ends particle looping and grows the nodes from
 * 1 to 15. Partway through that growth it fades alpha to 0, then hides the child. The activated
 * flag ignores repeats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TuboDeGusanoController : SceneMailer {

    public float speed = 5f;
	public float scaleSpeed = 4f;
    public UnityEngine.Material mat;
    public List<ParticleSystem> system;
    public List<ChangeRenderColors> renderColors;
    public List<Transform> ToScale;
    public float WorldFactor;
    public Transform MyChild;
    private bool activated;
    public AudioSource source;
	private bool enabled;

	public float minWorldFactor = 0.25f;
	public float maxWorldFactor = 1f;
	public float worldFactorMultiplicator = 10f;

    // Use this for initialization
    protected override void Start () {
        source.loop = true;
		base.Start ();
		MyChild = this.transform.GetChild (0);
        MyChild.gameObject.SetActive(false);
        EnableParticles(false,true);
    }

    public override void OnReceiveEnuSMSExtra(MessageBox mail, ENUMSMS_TYPE type, object param)
    {
        base.OnReceiveEnuSMS(mail, type);
        // param must be a boxed float. With the default multipliers, 0.05 gives 0.5, -0.2 gives 2
        // clamped to 1, and 0.01 gives 0.1 raised to 0.25.
        float worldFactor = (float)param * worldFactorMultiplicator;
        worldFactor = Mathf.Abs(worldFactor);
        worldFactor = Mathf.Clamp(worldFactor, minWorldFactor, maxWorldFactor);

		// Updated for every message type, and the coroutines read it each frame, so running
		// animations change speed too.
		WorldFactor = (worldFactor);

        switch (type)
        {
            case ENUMSMS_TYPE.ACTIVATE_WORM_TUBE:
                if (!activated)
                {
                    source.Play();
                    // Stopping running coroutines first keeps an unfinished exit from hiding the
                    // child that EnableWormTube shows again.
                    StopAllCoroutines();
                    StartCoroutine(FadeInTube());
                    EnableWormTube();
                    activated = true;
                }
                break;
            case ENUMSMS_TYPE.DEACTIVATE_WORM_TUBE:
                if (activated)
                {
                    StopAllCoroutines();
                    StartCoroutine(FadeOutTube());
                    DisableWormTube();
                    activated = false;
                }
                break;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void EnableParticles(bool yes,bool force=false)
    {
        foreach (ParticleSystem pr in system)
        {
            // Turning particles off only ends looping, so live particles finish. force stops them
            // immediately.
            if (!yes)
            {
                if (pr.IsAlive())
                {
                    pr.loop = false;
                }
                if (force)
                {
                    pr.Stop();
                }
            }
            else
            {
                if (!pr.IsAlive())
                {
                    pr.Play();
                }
                pr.loop = true;
            }
        }
    }

	public void CheckParticles()
	{
		foreach (ParticleSystem pr in system)
		{
			// A system still flagged as playing but with no particles left is stopped, which ends
			// the ones whose loop was switched off.
			if (pr.isPlaying && !pr.IsAlive ()) {
				pr.Stop ();
			}
		}
	}


    private void ScaleNodes(float value)
    {
        foreach (Transform child in ToScale)
        {
            child.localScale = Vector3.one * value;
        }
    }

    public void EnableWormTube()
    {
        MyChild.gameObject.SetActive(true);
        StartCoroutine (WormTubeStart ());
		StartCoroutine (WormTubeStart3 ());
        EnableParticles(true);
    }

    public void DisableWormTube()
    {
		StartCoroutine (WormTubeEnd3 ());
        EnableParticles(false);
    }

    public void ChangeAlpha(float alpha)
    {
        foreach (ChangeRenderColors c in renderColors)
        {
            // The rate is per second. At WorldFactor 0.5 and speed 5, alpha moves 2.5 per second,
            // so 0 to 1 takes 0.4 seconds.
            c.alpha += alpha * Time.deltaTime;
            c.alpha = Mathf.Clamp(c.alpha, 0f, 1f);
        }
    }

    public bool AllAlphaChanged(float alpha)
    {
        foreach (ChangeRenderColors c in renderColors)
        {
            // Exact comparison works because ChangeAlpha clamps to exactly 0 or 1.
            if (c.alpha != alpha)
            {

                return false;
            }
        }

        return true;
    }

    private IEnumerator FadeOutTube()
    {
        float time = 0f;
        while (time < 1f)
        {
            // Lerping from the current volume with a growing t gives a fast-then-slow fade that
            // ends after about one second. The volume is then forced to exactly 0.
            source.volume = Mathf.Lerp(source.volume, 0f, time);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        source.loop = false;
        source.volume = 0f;
    }

    private IEnumerator FadeInTube()
    {
        source.loop = true;
        float time = 0f;
        while (time < 1f)
        {
            source.volume = Mathf.Lerp(source.volume, 1f, time);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        source.volume = 1f;
    }

    public IEnumerator WormTubeStart()
    {
        while (!AllAlphaChanged(1f))
        {
                ChangeAlpha(WorldFactor  * speed);
                
                yield return new WaitForEndOfFrame();
        }
	
		yield return new WaitForSeconds (1f);
    }

    public IEnumerator WormTubeStart2()
    {

        float time = 0f;
        Color initial = mat.color;
        do
        {
            // Progress rises by WorldFactor times speed per second, and do-while ensures at least
            // one tint step.
            time += WorldFactor * speed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1f);
            
            mat.color = Color.Lerp(initial, Color.black, time);


            yield return new WaitForEndOfFrame();
        }
        while (time < 1f);

    }

	public IEnumerator WormTubeStart3()
	{
		float finalSize = 1f;
		// Needs at least one ToScale entry; its x scale is the starting size for all nodes.
		float initialSize = ToScale [0].localScale.x;
		float time = 0f;

		while (time<1f)
		{
			// At WorldFactor 1 and scaleSpeed 4, time reaches 1 after a quarter second.
			time += WorldFactor * scaleSpeed * Time.deltaTime;
			time = Mathf.Clamp(time, 0f, 1f);
			ScaleNodes(Mathf.Lerp(initialSize,finalSize,time));

			yield return new WaitForEndOfFrame();
		}
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.WORM_TUBE_ENTER_FINISH);

	}


    public IEnumerator WormTubeEnd()
    {
        while(!AllAlphaChanged(0f))
        {
            ChangeAlpha(-WorldFactor * speed);
            yield return new WaitForEndOfFrame();
        }
    }

	public IEnumerator WormTubeEnd3()
	{
		float finalSize = 15f;
		float initialSize = 1f;
		float time = 0f;
		bool called = false;
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.WORM_TUBE_EXIT_BEGIN);
		while (time<1f)
		{
            time += WorldFactor * scaleSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1f);
			// At 65 percent of the growth the alpha fade starts, once, overlapping the last part
			// of the scaling.
			if (time>0.65f && !called) {
				called = true;
				StartCoroutine (WormTubeEnd ());
			}
			ScaleNodes(Mathf.Lerp(initialSize,finalSize,time));

			yield return new WaitForEndOfFrame();
		}
        // The child is hidden only after scaling completes. The alpha fade runs on this object and
        // may still be going.
        MyChild.gameObject.SetActive(false);
	}

    public IEnumerator WormTubeEnd2()
    {

        float time = 0f;
        Color initial = mat.color;
        Color final = Color.black;
        final.a = 0f;
        do
        {
            time += WorldFactor * speed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1f);

            mat.color = Color.Lerp(initial, final, time);


            yield return new WaitForEndOfFrame();
        }
        while (time < 1f);

    }
	// Update is called once per frame
	void Update () 
	{
		CheckParticles ();

	}
}
