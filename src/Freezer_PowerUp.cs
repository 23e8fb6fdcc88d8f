/*
 * Freezes the enemy closest to the using player. The enemy's speed is set to 0, its animator is
 * disabled, and its Rigidbody is made kinematic with all constraints frozen; the previous body
 * settings are saved in fields. One second later, the non-looping particle systems pause. When
 * time runs out, Finish plays the unfreeze clip, resumes the particles and schedules RemoveEffect
 * half a second later. RemoveEffect restores the saved body settings and speed, then calls
 * RaiseEnd. Abort takes the same restore path at once.
 */
using UnityEngine;

public class Freezer_PowerUp : BasePowerUp {

    public delegate void Callback(Freezer_PowerUp freezerPowerUp, BasePlayer player);
    public event Callback OnFreezePlayer;
    public event Callback OnMiddleEffect;
    public BasePlayer frozenPlayer;
    private ParticleSystem[] particles;
    public float recoverTime = 0f;
    private RigidbodyConstraints constraints;
    private bool isKinematic;
    private Team team;
    private int indexOfTeam = 0;
    public AudioClip Freeze;
    public AudioClip Unfreeze;
    protected override void OnExecute()
    {
        base.OnExecute();
        if (reference != null)
        {

            // A sped-up user first has the team's current power-ups finished through the team
            // manager, without aborting their particles.
            if (reference.SpeedMultiplicator > 1)
            {
                this.reference.MyTeam.PowerUpMgr.FinishCurrentPowerUps(false);
            }
            recoverTime = 1f;
            reference.CalculateEnemiesByDistance();
            // After CalculateEnemiesByDistance, entry 0 is taken as the nearest enemy, so the list
            // must hold at least one enemy.
            frozenPlayer = reference.EnemiesByDistance[0].basePlayer;
            frozenPlayer.IsFrozen = true;
            GameObject part = AddParticlesToItem(frozenPlayer.PowerUpTransform, false);
            part.transform.localPosition = Vector3.zero;
            part.transform.localScale = Vector3.one + (.5f * Vector3.up);
            particles = part.GetComponentsInChildren<ParticleSystem>();
            frozenPlayer.SpeedMultiplicator = 0;
            frozenPlayer.Animator.enabled = false;
            // The stored constraints are overwritten unless the previously stored value is already
            // FreezeAll.
            if (constraints != RigidbodyConstraints.FreezeAll)
            {
                constraints = frozenPlayer.Body.constraints;
            }
            isKinematic = frozenPlayer.Body.isKinematic;
            frozenPlayer.Body.isKinematic = true;
            frozenPlayer.Body.constraints = RigidbodyConstraints.FreezeAll;

            if (OnFreezePlayer != null)
            {
                OnFreezePlayer.Invoke(this, frozenPlayer);
            }
            // Calls the parameterless Pause by name one second later. That overload raises
            // OnMiddleEffect and then freezes the particle animation.
            Invoke("Pause", 1f);

        }

    }

    protected override void Update()
    {
        if (frozenPlayer != null)
        {
            // The animator is turned off again on every frame while the player stays at speed 0,
            // so the player remains still even if it gets re-enabled elsewhere.
            if (frozenPlayer.SpeedMultiplicator == 0)
            {
                frozenPlayer.Animator.enabled = false;
            }
        }
        base.Update();
    }

    void Pause()
    {
        if (OnMiddleEffect != null)
        {
            OnMiddleEffect.Invoke(this, frozenPlayer);
        }
        Pause(true);
    }

    void Pause(bool yes)
    {
        // Only non-looping systems are paused or resumed. Looping ones keep playing. A null array
        // means Abort has already torn the particles down.
        if (particles == null) return;
        foreach (ParticleSystem ps in particles)
        {
            if (ps != null && !ps.loop)
            {
                if (yes == true)
                {
                    ps.Pause(false);
                }
                else
                {
                    ps.Play(false);
                }
            }
        }
    }

    public override void Abort(bool AbortParticles = false)
    {
        // Cancels any pending Pause or RemoveEffect call before the particles are destroyed.
        CancelInvoke();
        recoverTime = 0;
        for (int i = 0; i < CurrentParticles.Count; i++)
        {
            GameObject.Destroy(CurrentParticles[i]);
        }
        particles = null;
        CurrentParticles.Clear();
        // base.Abort calls Finish, which can schedule RemoveEffect. The direct RemoveEffect call
        // below cancels that schedule through CancelInvoke and restores the player immediately.
        base.Abort(AbortParticles);
        RemoveEffect();
    }

    public override void Finish()
    {
        if (reference != null)
        {
            if (particles != null && particles.Length > 0 && particles[0] != null)
            {
                AudioSource source = particles[0].GetComponentInChildren<AudioSource>();
                source.clip = Unfreeze;
                source.Play();
            }
            Pause(false);
            // Finish repeats every frame after expiry, so several RemoveEffect calls can be
            // queued. The CancelInvoke at the start of RemoveEffect drops the rest.
            Invoke("RemoveEffect", 0.5f);
        }
    }

    private void RemoveEffect()
    {
        CancelInvoke();
        frozenPlayer.Body.constraints = constraints;
        frozenPlayer.Body.isKinematic = isKinematic;

        frozenPlayer.SpeedMultiplicator = 1;

        // The animator is re-enabled only for a player whose team exists and whose stupidTeam flag
        // is false.
        if (frozenPlayer.MyTeam != null && frozenPlayer.MyTeam.stupidTeam == false)
        {
            frozenPlayer.Animator.enabled = true;
        }

        RaiseEnd();
    }

    public void Restore()
    {

    }
}
