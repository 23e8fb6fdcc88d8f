/*
 * Base class for timed power-ups. Awake caches every child AudioSource and hides the first child
 * to use as a particle template. Apply stores the player and a finish callback, runs OnExecute and
 * plays the sounds. Update then counts currentTime down each frame. When the countdown completes,
 * Finish runs on every frame; subclasses end their effect there and call RaiseEnd. RaiseEnd hands
 * the cloned particles to ParticleSystemKiller and fires the callback once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasePowerUp : SceneMailer
{
    public float duration = 5.0f; // how long does it last the powerup
    public float currentTime;
    /// <summary>
    /// Derived in Update as the elapsed share of duration.
    /// </summary>
    public float normalizedTime; //value 0-1 progress of the powerup
    protected List<GameObject> CurrentParticles = new List<GameObject>();
    private Transform Particles;
    public BasePlayer reference;
    public AudioSource[] sources;
    public delegate void OnFinishPowerUp(BasePowerUp powerUp);
    public event OnFinishPowerUp OnFinishPowerUpEvt;

    protected virtual void Awake()
    {
        sources = GetComponentsInChildren<AudioSource>();
        if (this.transform.childCount > 0)
        {
            // The first child is the template that AddParticlesToItem clones, so it is hidden
            // here. Without a child, Particles stays null and there is nothing to clone.
            Particles = this.transform.GetChild(0);
            if (Particles != null)
            {
                Particles.gameObject.SetActive(false);
            }
        }

    }

    public void Apply(BasePlayer ReferencePlayer, OnFinishPowerUp onFinish)
    {
        this.reference = ReferencePlayer;
        this.OnFinishPowerUpEvt = onFinish;
        OnExecute();
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i] != null)
            {
                sources[i].Play();
            }
        }
    }

    protected GameObject AddParticlesToItem(Transform t, bool reset = false)
    {
        GameObject a = GameObject.Instantiate(Particles.gameObject);
        a.transform.parent = t;
        a.transform.localPosition = Vector3.up;
        a.gameObject.SetActive(true);
        // Every clone is tracked here so that RaiseEnd, RemoveParticlesAt and Abort can reach it
        // later.
        CurrentParticles.Add(a);
        return a;
    }

    protected virtual void OnExecute()
    {
        currentTime = duration;
        normalizedTime = 0;
    }

    public virtual void Finish()
    {
    }

    public void RemoveParticlesAt(Transform t)
    {
        GameObject dead = null;
        // Only the first clone parented to t is handed off. If none matches, dead stays null and
        // the Remove call leaves the list unchanged.
        foreach (GameObject gO in CurrentParticles)
        {
            if (gO.transform.parent == t)
            {
                ParticleSystemKiller psk = gO.AddComponent<ParticleSystemKiller>();
                psk.Init(!(this is Freezer_PowerUp));
                dead = gO;
                break;
            }
        }
        CurrentParticles.Remove(dead);
    }

    protected void RaiseEnd()
    {
        for (int i = 0; i < CurrentParticles.Count; i++)
        {
            GameObject part = CurrentParticles[i];
            if (part != null)
            {
                ParticleSystemKiller ps = part.AddComponent<ParticleSystemKiller>();
                ps.Init(!(this is Freezer_PowerUp));
            }

        }
        if (OnFinishPowerUpEvt != null)
        {
            OnFinishPowerUpEvt.Invoke(this);
            // The callback is cleared after the call, so the Finish calls that repeat every frame
            // after expiry cannot fire it again.
            OnFinishPowerUpEvt = null;
        }
    }

    public virtual void Abort(bool AbortParticles = false)
    {
        // Subclasses end their effect in Finish, and most of them call RaiseEnd there. As a
        // result, an abort usually also reports completion through the callback.
        Finish();
        if (AbortParticles)
        {
            for (int i = 0; i < CurrentParticles.Count; i++)
            {
                GameObject part = CurrentParticles[i];
                if (part != null)
                {
                    GameObject.Destroy(part);
                }
            }
        }
    }

    protected virtual void Update()
    {
        // normalizedTime can reach exactly 1 because currentTime is clamped to 0 below. From then
        // on, Finish is called each frame until the owner deactivates this object.
        if (normalizedTime == 1.0f)
        {
            Finish();
        }
        else
        {
            if (currentTime > 0)
            {
                currentTime -= Time.deltaTime;
                currentTime = Mathf.Max(currentTime, 0);

                // Example: duration 5 and currentTime 2 give (5 - 2) / 5 = 0.6.
                normalizedTime = (duration - currentTime) / duration;
            }
        }
    }
}
