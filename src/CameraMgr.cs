/*
 * Drives a follow camera from a coroutine started in Start rather than from Update. The coroutine
 * waits one second, plays the optional intro animation, then on each step either eases the camera
 * toward its target with Prepare or snaps it there with SetAtTarget. The camera's x stays fixed
 * and it moves only along y and z. Field of view, height, look-at offset and lead all come from
 * curves evaluated on the target's x distance divided by MaxDistance. Bullet-time messages only
 * start and stop the particle effect; the bullet-time curves apply while BulletTimeActivated is
 * set. A single CameraMgrSMS is sent once the intro ends, and OnCameraUpdate fires on every step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[ExecuteInEditMode]
public class CameraMgr : SceneMailer
{
    
    /// <summary>
    /// Normalizes the x distance: with 34, a target 17 units away gives 0.5 for every curve lookup.
    /// </summary>
    public float MaxDistance = 34;
    /// <summary>
    /// Outside bullet time, a FOV curve value of 0 gives MaxFov and 1 gives MinFov, so 70 and 30 by
    /// default; the curve output is not clamped.
    /// </summary>
    public float MinFov = 30;
    public float MaxFov = 70;
    /// <summary>
    /// The height curve value maps linearly between these: 0.5 gives 6 + 0.5 * 6 = 9.
    /// </summary>
    public float MinHeight = 6;
    public float MaxHeight = 12;
    public float LookAtFactor = 2;
    public float MoveAtFactor = 1;
    /// <summary>
    /// Each lerp factor is multiplied by the step time, so FovFactor 5 with a 0.02 step closes 10%
    /// of the FOV gap.
    /// </summary>
    public float FovFactor = 5;
    public float MaxTargetOffset = 2;
    public float MaxPrediction = 5;
    public float MinPrediction = .1f;
    /// <summary>
    /// In bullet time, the FOV is this value times the bullet-time curve value, not a Min/Max
    /// remap.
    /// </summary>
    public float FOVInBulletTime=40;
    public bool first=true;
    /// <summary>
    /// In eye_magic glasses mode, each computed FOV is multiplied by this, doubling it by default.
    /// </summary>
    protected float OnStereoscopicFovFactor = 2;
    public bool lookFunction;
    /// <summary>
    /// Ensures the CameraMgrSMS is sent only once.
    /// </summary>
    protected bool sended=false;

    public Animation anim;

    public StereoscopicVision stereosCopic;

    public FieldBall targetBall;
    public Transform anotherTarget;
    public Camera camera;
    public AnimationCurve FovPerDistance;
    public AnimationCurve FovPerDistanceInBulletTime;
    public AnimationCurve HeightPerDistance;
    public AnimationCurve TargetOffset;
    public ParticleSystem CameraEffect;
    public float MinTargetOffset;

    public AnimationCurve PredictionCurve;
    public Vector3 initialCameraPosition;
    public Quaternion initialRotation;
    private float lastTime;
    public bool BulletTimeActivated;

    public bool Activated;
    public Quaternion lookAtTarget;
    /// <summary>
    /// Smoothed look-at point, carried from one Prepare call to the next.
    /// </summary>
    private Vector3 currentLookAtPosition;
    /// <summary>
    /// Target position from the previous step, used to estimate the target's z speed for the lead.
    /// </summary>
    private Vector3 lastTargetPosition;
    private GameSetup setup;
    public bool forceAtTarget;
    public bool DisableUpdate=false;
    public event CameraCallback OnCameraUpdate;
    
    public bool lookDirect=false;
    /// <summary>
    /// Target from the previous step. When it changes, lastTargetPosition is reset, so the first
    /// lead after a switch is zero.
    /// </summary>
    private Transform lastTarget;
    public override void OnReceiveSMS(MessageBox mail, object sms)
    {
        base.OnReceiveSMS(mail, sms);
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);
        switch (type)
        {
            case ENUMSMS_TYPE.BULLET_TIME_ENTER:
                OnBulletTimeEnter();
                break;
            case ENUMSMS_TYPE.BULLET_TIME_EXIT:
                OnBulletTimeExit();
                break;
        }
    }

    /// <summary>
    /// Entering bullet time shows the effect and plays it in a loop; exiting only stops looping, so
    /// the current cycle finishes.
    /// </summary>
    void OnBulletTimeEnter()
    {
        this.CameraEffect.gameObject.SetActive(true);
        CameraEffect.Play();
        CameraEffect.loop=true;
	}

	void OnBulletTimeExit()
    {
        CameraEffect.loop=false;
           
    }
    protected override void Start()
    {
        base.Start();
        
        setup = FindObjectOfType<GameSetup>();

        camera = GetComponent<Camera>();
        
        initialCameraPosition = transform.position;
        initialRotation = transform.rotation;
        // Resets the time scale to 1, so the loop starts on fixed-step timing.
        Time.timeScale = 1;
        this.enabled = true;
        StartCoroutine(MyUpdate());
              
    }
	

	protected IEnumerator MyUpdate()
	{
        lastTime = Time.unscaledTime;

        // The starting FOV is doubled here, once, in eye_magic mode; later FOVs come from the
        // curves with the factor applied again.
        float TomCompare = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic ? OnStereoscopicFovFactor * this.camera.fieldOfView : camera.fieldOfView;
        this.camera.fieldOfView = TomCompare;

        if (stereosCopic != null)
        {
            stereosCopic.copyFieldOfView();
        }

        bool abort = false;

        // Waits while the component is disabled, then one more second before the intro.
        while(!enabled)
            yield return  null;
        
        yield return new WaitForSeconds(1);
        

        if (this.anim != null && this.anim.clip != null)
        {
            this.anim.Play();
        
            // Waits until the animation reports playing, so the loop below does not treat it as
            // already finished.
            while(!anim.isPlaying)
                yield return null;
        }

        while (!abort)
		{
            // Any time scale other than 1 switches to smoothed frame time and end-of-frame waits.
            // At scale 1, the loop steps by the fixed time step after each physics update.
            bool usedelta = Time.timeScale != 1;

            if (this.anim==null || !this.anim.enabled || !anim.isPlaying)
            {
                // Sent the first time the camera takes over after the intro animation.
                if (!sended && this.SceneMail != null)

                {
                    sended = true;
                    this.SceneMail.SendSMS(new CameraMgrSMS(transform, null));
                }

                this.Activated = true;
                    // While disabled, the loop waits 10 ms of real time and skips the update, the
                    // stereo copy and the callback for that step.
                    if (!this.enabled)
                {
                    yield return new WaitForSecondsRealtime(0.01f);
                    continue;
                }
                // With forceAtTarget set, the camera snaps on every step instead of easing.
                if (!this.forceAtTarget)
                    Prepare(usedelta ? Time.smoothDeltaTime : Time.fixedDeltaTime);
                else
                    this.SetAtTarget();
            }
            else
                this.Activated = false;


            if (this.stereosCopic != null)
            {
                this.stereosCopic.CopyCameraParameters();
            }

            if(this.OnCameraUpdate != null)
                this.OnCameraUpdate(this, usedelta ? Time.smoothDeltaTime : Time.fixedDeltaTime);

            if (!usedelta)
                yield return new WaitForFixedUpdate();
            else
                yield return new WaitForEndOfFrame();
        }
        
	}
    public void KickOff()
    {

        Transform target = null;

        if (targetBall != null)
        {
            target = targetBall.Owner != null ? targetBall.Owner.transform : targetBall.transform;
        }

        if (targetBall == null)
        {
            target = anotherTarget;
        }

        // A step of 1000 pushes every lerp and slerp factor far above 1, which Unity clamps. FOV,
        // rotation and position therefore jump straight to their targets, and the lead, divided by
        // 1000, is nearly nothing.
        this.Prepare(1000f);

        // Records the target after the jump, so the next lead is measured from here; bullet time
        // starts cleared.
        lastTargetPosition = target.transform.position;
        BulletTimeActivated = false;
    }

	/// <summary>
	/// Snapping counterpart of Prepare: puts the camera's z on the target's z and its y at the
	/// curve height, and aims it at the look-at point with no lead and no smoothing. Unlike
	/// Prepare, it follows the ball's owner whenever there is one and ignores the game mode. It
	/// returns at once until Start has found GameSetup.
	/// </summary>
	public void SetAtTarget()
    {
        if (setup == null)
            return;

        Transform target = null;

        if (targetBall != null)
        {
            target = targetBall.Owner != null ? targetBall.Owner.transform : targetBall.transform;
        }

        if (targetBall == null)
        {
            target = anotherTarget;
        }


        if (target != lastTarget && target != null)
        {
            lastTargetPosition = target.transform.position;
        }

        lastTarget = target;

        if (target != null)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, target.transform.position.z);

            lastTargetPosition = target.transform.position;
            Vector3 ballPosition = target.transform.position;
            // Only x is compared, so setting the camera's z above leaves the distance unchanged.
            float Distance = Mathf.Abs(target.transform.position.x - transform.position.x);

            float distance = Distance / MaxDistance;

            float Prediction = this.PredictionCurve.Evaluate(distance);
            Prediction = MinPrediction + Prediction * (MaxPrediction - MinPrediction);

            float Fov = !BulletTimeActivated ? this.FovPerDistance.Evaluate(distance) : this.FovPerDistanceInBulletTime.Evaluate(distance);

            if (!BulletTimeActivated)
            {
                Fov = MaxFov - Fov * (MaxFov - MinFov);
            }
            else
            {
                Fov = FOVInBulletTime * Fov;
            }

            camera.fieldOfView = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic ? OnStereoscopicFovFactor * Fov : Fov;

            float Height = this.HeightPerDistance.Evaluate(distance);

            Height = MinHeight + Height * (MaxHeight - MinHeight);

            float Offset = this.TargetOffset.Evaluate(distance);

            Offset = MinTargetOffset + Offset * (MaxTargetOffset - MinTargetOffset);


            Vector3 tempLookAtPosition = target.transform.position + Vector3.up * Offset;
            
            this.currentLookAtPosition = tempLookAtPosition;

            // In bullet time, the camera aims at the target itself rather than at the offset
            // point.
            Vector3 dir = !BulletTimeActivated ? this.currentLookAtPosition - transform.position : target.transform.position - transform.position;

            // A zero direction has no valid look rotation, so the current rotation is kept.
            if (dir.sqrMagnitude > 0f)
            {
                this.lookAtTarget = Quaternion.LookRotation(dir, Vector3.up);
                this.transform.rotation=lookAtTarget;
            }

            Vector3 target_position = camera.transform.position;

            target_position.z = target.transform.position.z;
            target_position.y = Height;

            this.transform.position = target_position;
            this.lastTargetPosition = target.transform.position;

        }
    }

    /// <summary>
    /// Eases the camera one step toward its target. time is the step length and scales every lerp
    /// and slerp factor.
    /// </summary>
    private void Prepare(float time)
    {
        if (this.DisableUpdate)
            return;

        // A zero step would divide by zero in the lead below and would move nothing anyway.
        if (time == 0f)
            return;

        Transform target = null;

        if (!(targetBall==null))
        {
            // The camera follows the ball's owner, except while the owner is in the
            // SuperShootToTarget state, when it follows the ball itself.
            target = targetBall.Owner != null && !targetBall.Owner.BasePlayerStateMachine.IsState(targetBall.Owner.SuperShootToTarget)? targetBall.Owner.transform : targetBall.transform;
        }

        if (targetBall==null)
        {
            target = anotherTarget;
        }

        // Single mode always follows the ball.
        if(Game.Game_Mode==Game.Game_Modes.SINGLE)
        {
            target = this.targetBall.transform;
        }

        if (target != lastTarget && target != null)
        {
            lastTargetPosition = target.transform.position;
        }

        lastTarget = target;

        if (target!=null)
        {
           


            Vector3 ballPosition = target.transform.position;
            float Distance = Mathf.Abs(target.transform.position.x - transform.position.x);

            float distance = Distance / MaxDistance;

            float Prediction = this.PredictionCurve.Evaluate(distance);
            Prediction = MinPrediction + Prediction * (MaxPrediction - MinPrediction);

            // Leads the look-at point along z by the target's z speed times Prediction. A move of
            // 0.1 over a 0.02 step is 5 units per second, so with Prediction 2 the point sits 10
            // units ahead.
            float forwardOffset = Prediction * (target.transform.position.z - lastTargetPosition.z) / (time);


            float Fov = !BulletTimeActivated?this.FovPerDistance.Evaluate(distance):this.FovPerDistanceInBulletTime.Evaluate(distance);

            if(!BulletTimeActivated)
            {
                Fov = MaxFov - Fov * (MaxFov - MinFov);
            }
            else
            {
                Fov = FOVInBulletTime * Fov;
            }

            float FovTarget = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic ? this.OnStereoscopicFovFactor * Fov : Fov;

            // Turns faster when zoomed out: Fov 70 gives 1.5 and Fov 35 gives 1.25. It uses the
            // FOV before any stereo doubling.
            float factor = Fov / MaxFov * .5f + 1;

            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, FovTarget, FovFactor * (time));

            float Height = this.HeightPerDistance.Evaluate(distance);

            Height = MinHeight + Height * (MaxHeight - MinHeight);

            float Offset = this.TargetOffset.Evaluate(distance);

            Offset = MinTargetOffset + Offset * (MaxTargetOffset - MinTargetOffset);
            
            Vector3 tempLookAtPosition = target.transform.position + Vector3.up * Offset + Vector3.forward * forwardOffset;

            // Smoothing the look-at point keeps the lead from jerking the view when the target's
            // speed changes.
            this.currentLookAtPosition = Vector3.Slerp(this.currentLookAtPosition, tempLookAtPosition, LookAtFactor * (time));

            Vector3 dir = !BulletTimeActivated ? this.currentLookAtPosition - transform.position : target.transform.position - transform.position;

            // Normally the camera eases toward the smoothed point. With lookDirect it aims
            // straight at the target, but when lookFunction is set it does so only while the ball
            // itself is the target; otherwise the rotation is left as it is.
            if(!lookDirect)
            {
                if (dir.sqrMagnitude > 0f)
                {
                    this.lookAtTarget = Quaternion.LookRotation(dir, Vector3.up);
                    this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookAtTarget, factor * LookAtFactor * (time));
                }
            }
            else if(!this.lookFunction || targetBall.transform == target)
            {
                this.lookAtTarget = Quaternion.LookRotation(target.transform.position-transform.position, Vector3.up);
                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookAtTarget, factor * LookAtFactor * (time));
            }
                

            Vector3 target_position = camera.transform.position;

            // x is left untouched, while z and y ease toward the target's z and the curve height
            // at MoveAtFactor per second.
            target_position.z = Mathf.Lerp(target_position.z, target.transform.position.z, MoveAtFactor * (time));
            target_position.y = Mathf.Lerp(target_position.y, Height, MoveAtFactor * (time));
            
            transform.position= target_position;

            this.lastTargetPosition = target.transform.position;

        }
    }

    /// <summary>
    /// Signature of OnCameraUpdate, which receives the camera and the step time used in that step.
    /// </summary>
    public delegate void CameraCallback(CameraMgr camera, float time);
}
