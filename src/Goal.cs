/*
 * Decides when the ball counts as a goal here and reports it through OnGoalScored. Trigger
 * contacts go to ManageCollisions, which ignores a goalkeeper still in a shoot or pass animation
 * and gives a tackling keeper of the defending team a short grace time. The scored latch then
 * blocks repeat goals until KickOff clears it. Awake builds a Center transform between the posts,
 * and the shield pairs a particle effect with a collider that Update opens for super shots.
 */
using UnityEngine;
using UnityEngine.UI;

public class Goal : MonoBehaviour
{
    public delegate void OnGoalScoreDelegate(Goal goal);

    public ParticleSystem ps;
    public BoxCollider Shield;


    public MyTransformMono[] Corners;
    public MyTransformMono[] KickOffPoints;

    public Transform PostLeft;
    public Transform PostRight;
    [HideInInspector]
    public Transform Center;

    public Transform AreaTopLeft;
    public Transform AreaBottomRight;

    public FieldBall ball;

    /// <summary>
    /// Latch set when a goal counts and cleared only by KickOff; while it is true, ball contacts
    /// are ignored.
    /// </summary>
    public bool scored;

    /// <summary>
    /// Seconds a tackling defending keeper has held the ball inside the trigger; cleared on trigger
    /// exit, on kick-off and once the grace time runs out.
    /// </summary>
    private float timerInGoal;

    public bool IsActivatedShield;


    private int shoot = Animator.StringToHash("Shoot");
    private int passAlto = Animator.StringToHash("Pase_Alto");
    private int passBajo = Animator.StringToHash("Pase_Bajo");
    private int HandPass = Animator.StringToHash("HandPass");


    public event OnGoalScoreDelegate OnGoalScored;

    /// <summary>
    /// Turning on plays and loops every particle system at normal speed; turning off stops them,
    /// ends looping and runs them at double simulation speed.
    /// </summary>
    public void ActivateShield(bool yes)
    {
        IsActivatedShield = yes;

        ParticleSystem[] particleSystems = ps.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particleSystem in particleSystems)
        {
            var main = particleSystem.main;
            main.simulationSpeed = yes ? 1 : 2;

            if (yes)
            {
                particleSystem.Play(false);
            }
            else if (!yes)
            {
                particleSystem.Stop();
            }

            particleSystem.loop = yes;
        }

        Shield.enabled = yes;
    }

    void Awake()
    {
        Center = new GameObject("Center").transform;
        Center.parent = PostLeft.parent;

        // Example: PostLeft at (3,0,0) and PostRight at (-3,0,0) give dir (6,0,0) and Center at
        // the origin; Cross(up, dir) is (0,0,-6), so Center faces -z.
        var dir = PostLeft.transform.position - PostRight.transform.position;

        Center.transform.position = PostRight.transform.position + dir * 0.5f;

        var forward = Vector3.Cross(Vector3.up, dir);

        Center.forward = forward;

        ball = FindObjectOfType<FieldBall>();

        ActivateShield(false);
        timerInGoal = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        ManageCollisions(other);
    }

    private void OnTriggerStay(Collider other)
    {
        ManageCollisions(other);
    }

    private void OnTriggerExit(Collider other)
    {
        timerInGoal = 0;
    }

    void ManageCollisions(Collider other)
    {
        // Unity still sends trigger messages to a disabled component, so this check is what
        // switches goal detection off.
        if (!enabled)
            return;

        if (other.gameObject.tag == "Ball" && !scored)
        {
            FieldBall fieldBall = other.gameObject.GetComponent<FieldBall>();

            var ownerEndingShoot = false;

            // A keeper whose layer-0 state is Shoot, Pase_Alto, Pase_Bajo or HandPass is releasing
            // the ball, so the contact is not a goal.
            if(fieldBall.owner != null && fieldBall.owner.IsGoalKeeper)
            {
                var animation = fieldBall.Owner.Animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

                if(animation == shoot || animation == passAlto || animation == passBajo || animation == HandPass)
                {
                    ownerEndingShoot = true;
                }
            }

            if(!ownerEndingShoot)
            {
                var tackling = fieldBall.Owner != null && fieldBall.Owner.IsGoalKeeper &&
                    ((IAGoalKeeper)fieldBall.Owner).IsTackling && fieldBall.Owner.MyTeam != null && fieldBall.Owner.MyTeam.MyGoal == this;

                if (tackling)
                {
                    timerInGoal += Time.fixedDeltaTime;

                    // Grace time is 1.5 s in the penalty state and 0.5 s otherwise; with a 0.02 s
                    // fixed step, roughly 25 trigger steps pass before a normal goal counts.
                    if (timerInGoal < (fieldBall.Owner.MyTeam.Field.GameStateMachine.IsState(fieldBall.Owner.MyTeam.Field.penaltyState) ? 1.5f : 0.5f))
                        ownerEndingShoot = true;
                    else
                    {
                        timerInGoal = 0;
                    }
                }
            }

            //Scored
            if (!ownerEndingShoot)
            {
                scored = true;
                OnGoal();
            }
        }
    }

    public void OnGoal()
    {
        if (OnGoalScored != null)
        {
            OnGoalScored(this);
        }
    }

    public void KickOff()
    {
        timerInGoal = 0;
        scored = false;
    }

    public bool IsInArea(Vector3 position)
    {
        // Bounds are strict and AreaTopLeft must hold the larger x and z. With corners (10,_,5)
        // and (-10,_,-5), the origin is inside but a point at x = 10 is not.
        if (AreaTopLeft.transform.position.x > position.x)
            if (AreaBottomRight.transform.position.x < position.x)
                if (AreaTopLeft.transform.position.z > position.z)
                    if (AreaBottomRight.transform.position.z < position.z)
                        return true;

        return false;
    }

    void Update()
    {
        // While the shield is active, its collider is off only when the ball is in SUPER_SHOOT
        // mode, and it is written only when that value differs.
        if (IsActivatedShield && ball != null && Shield.enabled != (ball.mode != FieldBall.MODE.SUPER_SHOOT))
        {
            Shield.enabled = ball.mode != FieldBall.MODE.SUPER_SHOOT;
        }
    }
}
