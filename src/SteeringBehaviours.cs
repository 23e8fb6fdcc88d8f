/*
 * Computes a steering force for one MovingEntity by combining whichever behaviours are switched on
 * as bits in m_iFlags. Setup must run before Calculate: it stores the agent, the member and wall
 * lists, and builds the feeler objects that wall avoidance reads. Calculate resets the force,
 * hands off to SumPriorized or SumAdditive according to `method`, then clamps the result to the
 * agent's MaxForce. Both summing methods first re-tag neighbours and then evaluate behaviours in
 * the same fixed order: wall avoidance, obstacle avoidance, separation, seek, arrive, pursuit,
 * interpose, wander. The wall avoidance result can flip `method` for later calls. Other instances'
 * scans set and clear each instance's tag flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SteeringBehaviours : MonoBehaviour
{
    /// <summary>
    /// Divides distance in Arrive, and also serves as a squared threshold: AtTarget is true within
    /// about 0.316 units, and the mode switches compare squared wall force against 0.1.
    /// </summary>
    protected const float DecelerationTweaker = 0.10f;

    /// <summary>
    /// Arrive divides by this value, so a larger value gives a slower approach.
    /// </summary>
    private enum Deceleration { slow = 3, normal = 2, fast = 1 }
    public enum METHOD { ADDITIVE, PRIORITY }

    [SerializeField]
    public METHOD method = METHOD.PRIORITY;

    public List<MovingEntity> Members = new List<MovingEntity>();
    public List<MovingEntity> SeparationMembers = new List<MovingEntity>();
    public List<Transform> Walls = new List<Transform>();
    /// <summary>
    /// Filled by CreateFeelers with the central, left and right feeler transforms, in that order.
    /// </summary>
    private List<Transform> m_Feelers = new List<Transform>(3);

    private MovingEntity m_pPlayer;
    private Transform m_pInterposeAgent, m_pPursuitAgent;
    /// <summary>
    /// The three weights multiply raw behaviour forces in both summing methods. m_dViewDistance is
    /// the radius FindNeighbours uses for tagging.
    /// </summary>
    private float m_fPursuitVelocity, m_fPursuitResistence, SeparationWeight = 35f,
        WallAvoidanceWeight = 50f, ObstacleAvoidanceWeight = 15f, m_dViewDistance = 10f;
    private Vector3 m_vSteeringForce, m_vTarget;

    public float m_dInterposeDist;
    /// <summary>
    /// A bitmask of behavior_type values. It is public, and GetStatus/RestoreStatus can save and
    /// reinstate it whole.
    /// </summary>
    public int m_iFlags;

    /// <summary>
    /// Written by other agents' FindNeighbours and TagObstaclesInViewingRange, and read by
    /// Separation and ObstacleAvoidance.
    /// </summary>
    private bool m_bTagged;

    /// <summary>
    /// Kept between calls so each Wander step only nudges the previous point on the circle.
    /// </summary>
    private Vector3 m_vWanderTarget = Vector3.zero;
    private const float WanderRad = 0.75f;
    private const float WanderDist = 1f;
    private const float WanderJitterPerSec = 10f;

    /// <summary>
    /// Carries the forward term of ObstacleAvoidance across calls and decays a little on each one.
    /// </summary>
    private float inertia = 0f;

    /// <summary>
    /// Each behaviour owns one bit, so several can be active at once.
    /// </summary>
    private enum behavior_type : int
    {
        none = 0x00000,
        seek = 0x00001,
        arrive = 0x00002,
        separation = 0x00004,
        pursuit = 0x00008,
        interpose = 0x00010,
        obstacle_avoidance = 0x00020,
        wall_avoidance = 0x00040,
        wander = 0x00080
    };

    /// <summary>
    /// Must be called before Calculate, because every behaviour dereferences m_pPlayer. Each call
    /// appends three more feelers to m_Feelers without removing earlier ones.
    /// </summary>
    public void Setup(MovingEntity agent, List<MovingEntity> Members, List<Transform> walls)
    {
        m_pPlayer = agent;
        m_iFlags = 0;
        m_bTagged = false;
        m_dInterposeDist = 0.0f;
        this.Members = Members;
        Walls = walls;
        CreateFeelers();
    }

    public Vector3 Calculate()
    {
        // reset the steering force
        m_vSteeringForce = Vector3.zero;

        // calculate for the specified behavior
        switch (method)
        {
            case METHOD.PRIORITY:
                m_vSteeringForce = SumPriorized();
                break;
            case METHOD.ADDITIVE:
                m_vSteeringForce = SumAdditive();
                break;
        }

        // make sure the steering force is within preset limits
        float magnitude = m_vSteeringForce.magnitude;
        // Keeps the direction and caps the length. For example, (30,0,40) has magnitude 50, and
        // with MaxForce 20 it becomes (12,0,16). A zero force stays zero because its normalized
        // vector is zero.
        magnitude = Mathf.Min(magnitude, m_pPlayer.MaxForce);
        m_vSteeringForce = m_vSteeringForce.normalized * magnitude;
        return m_vSteeringForce;
    }

    public float ForwardComponent()
    {
        // The projection of the last computed force onto the agent's facing.
        return Vector3.Dot(m_pPlayer.PhysicGO.transform.forward, m_vSteeringForce);
    }

    public float SideComponent()
    {
        // The sideways projection, scaled by MaxTurnRate, so the result is not a pure force.
        return Vector3.Dot(m_pPlayer.PhysicGO.transform.right, m_vSteeringForce) * m_pPlayer.MaxTurnRate;
    }

    public Vector3 Force()
    {
        return m_vSteeringForce;
    }

    public void RenderInfo()
    {
    }

    public void RenderAids()
    {
    }

    /////////////////////////////////////////////////////////////////////////////// CALCULATE METHODS ////////////

    Vector3 Seek(Vector3 target)
    {
        // The desired velocity points flat toward the target at full MaxSpeed. The correction is
        // that velocity minus the current one. If the agent stands on the target, the direction is
        // zero and the result is just -Velocity.
        Vector3 DesiredVelocity = (target - m_pPlayer.PhysicGO.transform.position);
        DesiredVelocity.y = 0;
        DesiredVelocity = DesiredVelocity.normalized * m_pPlayer.MaxSpeed;
        return (DesiredVelocity - m_pPlayer.Velocity);
    }

    Vector3 Wander()
    {
        // Jitter is scaled by the fixed timestep, so this assumes one call per physics step. With
        // a 0.02 s step, each axis moves by at most 0.2.
        float JitterThisTimeSlice = WanderJitterPerSec * Time.fixedDeltaTime;    // The first step in Wander

        float x = Random.Range(-1.0f, 1.0f);    // Random displacement along x
        float y = Random.Range(-1.0f, 1.0f);    // Random displacement along z

        m_vWanderTarget += new Vector3(x * JitterThisTimeSlice, 0f, y * JitterThisTimeSlice); // Add Random vector to wander target
        // Normalizing after adding jitter keeps the point on the circle. On the first call the
        // point starts at zero, so its direction is simply the first random jitter.
        m_vWanderTarget.Normalize();            // Project this vector onto a unit circle
        m_vWanderTarget *= WanderRad;   // Increase the length of the vector to the same as the radius of the wander circle

        // The fourth and final step. Here, Move the wander target in front of the enemy, 
        // this vector is now the direction of this enemy 
        // 1f is the distance we want the wander target to be projected in front of him
        Vector3 TheTarget = m_vWanderTarget + new Vector3(0f, 0f, WanderDist);
        // Uses the entity's own transform rather than PhysicGO. The result is a displacement
        // toward the point, not a velocity difference like Seek's.
        Vector3 TargetWorld = m_pPlayer.transform.TransformPoint(TheTarget);

        // and steer towards it
        return TargetWorld - m_pPlayer.transform.position;
    }

    Vector3 Arrive(Vector3 target, Deceleration deceleration)
    {
        Vector3 toTarget = target - m_pPlayer.PhysicGO.transform.position;
        toTarget.y = 0;

        float dist = toTarget.magnitude;
        if (dist > 0)
        {
            // Speed shrinks as the target nears. With fast (1), a distance of 2 gives 2/0.1 = 20
            // before the MaxSpeed cap; with normal (2), it gives 10.
            float speed = dist / ((float)deceleration * DecelerationTweaker);
            speed = Mathf.Min(speed, m_pPlayer.MaxSpeed);
            // toTarget/dist is the unit direction, so the desired velocity has length speed.
            Vector3 DesiredVelocity =  toTarget * speed / dist;

            return (DesiredVelocity - m_pPlayer.Velocity);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Predicts where the object will be and arrives there. m_vTarget is overwritten, which also
    /// changes the target that seek, arrive and interpose use in the same call.
    /// </summary>
    Vector3 Pursuit(Transform obj, float ObjSpeed, float friction)
    {
        Vector3 toEvader = obj.transform.position - m_pPlayer.PhysicGO.transform.position;
        toEvader.y = 0;

        float LookAheadTime = 0f;

        // The look-ahead time is the distance divided by the object's own speed. A zero speed
        // leaves the time at 0, so the prediction is its current position.
        if (ObjSpeed != 0)
            LookAheadTime = toEvader.magnitude / ObjSpeed;

        m_vTarget = FuturePosition(obj, ObjSpeed, friction, LookAheadTime);
        return Arrive(m_vTarget, Deceleration.fast);
        
    }

    /// <summary>
    /// Extrapolates along t.forward with displacement speed·time plus 0.5·friction·time², and adds
    /// the friction term as given. For example, speed 2, time 3 and friction -0.5 give 6 - 2.25 =
    /// 3.75 units ahead.
    /// </summary>
    Vector3 FuturePosition(Transform t, float ObjSpeed, float friction, float time)
    {        
        Vector3 VLinear = t.forward * ObjSpeed;
        VLinear.y = 0;
        Vector3 DesiredMovement = t.forward * ObjSpeed * time;

        float F = 0.5f * friction * time * time;
        // When ObjSpeed is 0, VLinear.normalized is zero, so the friction term vanishes too.
        Vector3 VFriction = F * VLinear.normalized;
        VFriction.y = 0;

        DesiredMovement.y = 0;
        return t.transform.position + DesiredMovement + VFriction;
    }

    Vector3 Separation()
    {
        Vector3 SteeringForce = Vector3.zero;

        for(int i = 0; i<SeparationMembers.Count; i++)
        {
            var member = SeparationMembers[i];
            if (member == null)
                continue;

            // Only tagged members count. Tags come from FindNeighbours and, when obstacle
            // avoidance runs earlier in the same call, from TagObstaclesInViewingRange.
            if (member != m_pPlayer && member.Steering.Tagged())
            {
                Vector3 ToAgent = m_pPlayer.PhysicGO.transform.position - member.transform.position;
                ToAgent.y = 0;
                // A unit direction divided by distance, so a member 2 units away contributes a
                // magnitude of 0.5 and closer members push harder.
                SteeringForce += (ToAgent.normalized / ToAgent.magnitude);
            }
        }

        return SteeringForce;
    }

    Vector3 Interpose(Transform agent, Vector3 target, float DistFromTarget)
    {
        // Aligns the target height with the agent before the flat offset is taken.
        target.y = m_pPlayer.PhysicGO.transform.position.y;

        // first we need the position of the two target vehicles
        Vector3 HP = target - agent.transform.position;
        HP.y = 0;

        // DistFromTarget is a fraction along the line from agent to target. 0.5 aims at the
        // midpoint and 1 at target.
        return Arrive(agent.transform.position + HP * DistFromTarget, Deceleration.normal);
    }

    /// <summary>
    /// Clears each member's tag and re-tags those within m_dViewDistance on the ground plane
    /// (squared radius 100 by default). Null entries are skipped and keep their old tag.
    /// </summary>
    void FindNeighbours()
    {
        if (Members == null)
            return;

        for (int i = 0; i < Members.Count; i++)
        {
            var member = Members[i];
            if (member == null || member.Steering == null)
                continue;

            member.Steering.UnTag();

            Vector3 to = member.transform.position - m_pPlayer.PhysicGO.transform.position;
            to.y = 0;
            if (to.sqrMagnitude < (m_dViewDistance * m_dViewDistance))
                member.Steering.Tag();
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////// UTILITY

    public Vector3 Target()
    {
        return m_vTarget;
    }

    public void SetTarget(Vector3 t)
    {
        m_vTarget = t;
        // Stored at the agent's current height so later flat distances are not skewed.
        m_vTarget.y = m_pPlayer.PhysicGO.transform.position.y;
    }

    public bool AtTarget()
    {
        var v = m_vTarget - m_pPlayer.PhysicGO.transform.position;
        v.y = 0;
        // Compares squared flat distance against 0.1.
        return v.sqrMagnitude < DecelerationTweaker;
    }

    public float InterposeDistance()
    {
        return m_dInterposeDist;
    }

    public void SetInterposeDistance(float d)
    {
        m_dInterposeDist = d;
    }

    public bool Tagged()
    {
        return m_bTagged;
    }

    public void Tag()
    {
        m_bTagged = true;
    }

    public void UnTag()
    {
        m_bTagged = false;
    }

    bool On(behavior_type bt)
    {
        // Compares against the full mask, so a multi-bit argument would need every bit set.
        return (m_iFlags & (int)bt) == (int)bt;
    }

    /// Activate METHODS
    public void DisactivateAll()
    {
        m_iFlags = 0;
    }

    public int GetStatus()
    {
        return m_iFlags;
    }

    /// <summary>
    /// Pairs with GetStatus to restore a saved set of behaviours.
    /// </summary>
    public void RestoreStatus(int flags)
    {
        m_iFlags = flags;
    }

    public void SeekOn()
    {
        m_iFlags |= (int)behavior_type.seek;
    }

    public void ObstacleAvoidanceOn()
    {
        m_iFlags |= (int)behavior_type.obstacle_avoidance;
    }

    public void WallAvoidanceOn()
    {
        m_iFlags |= (int)behavior_type.wall_avoidance;
    }

    public void ArriveOn()
    {
        m_iFlags |= (int)behavior_type.arrive;
    }

    /// <summary>
    /// Stores the agent, speed and friction that Pursuit reads on each summing pass.
    /// </summary>
    public void PursuitOn(Transform PursuitAgent, float velocity, float friction)
    {
        m_iFlags |= (int)behavior_type.pursuit;
        m_pPursuitAgent = PursuitAgent;
        m_fPursuitVelocity = velocity;
        m_fPursuitResistence = friction;
    }

    public void WanderOn()
    {
        m_iFlags |= (int)behavior_type.wander;
    }

    public void SeparationOn()
    {
        m_iFlags |= (int)behavior_type.separation;
    }

    /// <summary>
    /// d is the fraction along the line from Agent to m_vTarget that Interpose aims for.
    /// </summary>
    public void InterposeOn(float d, Transform Agent)
    {
        m_iFlags |= (int)behavior_type.interpose;

        m_dInterposeDist = d;

        m_pInterposeAgent = Agent;
    }

    public void ObstacleAvoidanceOff()
    {
        // The check is needed because XOR on a clear bit would set it rather than leave it off.
        if (On(behavior_type.obstacle_avoidance))
            m_iFlags ^= (int)behavior_type.obstacle_avoidance;
    }

    public void WallAvoidanceOff()
    {
        if (On(behavior_type.wall_avoidance))
            m_iFlags ^= (int)behavior_type.wall_avoidance;
    }

    public void WanderOff()
    {
        if (On(behavior_type.wander))
            m_iFlags ^= (int)behavior_type.wander;
    }

    public void SeekOff()
    {
        if (On(behavior_type.seek))
            m_iFlags ^= (int)behavior_type.seek;
    }

    public void ArriveOff()
    {
        if (On(behavior_type.arrive))
            m_iFlags ^= (int)behavior_type.arrive;
    }

    public void PursuitOff()
    {
        if (On(behavior_type.pursuit))
            m_iFlags ^= (int)behavior_type.pursuit;
    }

    public void SeparationOff()
    {
        if (On(behavior_type.separation))
            m_iFlags ^= (int)behavior_type.separation;
    }

    public void InterposeOff()
    {
        if (On(behavior_type.interpose))
            m_iFlags ^= (int)behavior_type.interpose;
    }

    public bool isObstacleAvoidanceOn()
    {
        return On(behavior_type.obstacle_avoidance);
    }

    public bool isWanderOn()
    {
        return On(behavior_type.wander);
    }

    public bool isWallAvoidanceOn()
    {
        return On(behavior_type.wall_avoidance);
    }

    public bool SeekIsOn()
    {
        return On(behavior_type.seek);
    }

    public bool ArriveIsOn()
    {
        return On(behavior_type.arrive);
    }

    public bool PursuitIsOn()
    {
        return On(behavior_type.pursuit);
    }

    public bool SeparationIsOn()
    {
        return On(behavior_type.separation);
    }

    public bool InterposeIsOn()
    {
        return On(behavior_type.interpose);
    }

    /// <summary>
    /// updates
    /// </summary>
    public void SetMembers(List<MovingEntity> Members)
    {
        this.Members = Members;
    }

    public void SetWalls(List<Transform> Walls)
    {
        this.Walls = Walls;
    }

    /// <summary>
    /// Adds as much of ForceToAdd as remains of the MaxForce budget, measured from the magnitude of
    /// the running total. For example, with a total of magnitude 15 and MaxForce 20, a force of
    /// magnitude 8 is cut to 5. It returns false once the budget is spent so callers skip lower
    /// priorities.
    /// </summary>
    bool AccumulateForce(ref Vector3 sf, Vector3 ForceToAdd)
    {
        float MagnitudeSoFar = sf.magnitude; 
        float MagnitudeRemaining = m_pPlayer.MaxForce - MagnitudeSoFar;
        if (MagnitudeRemaining <= 0)
            return false;

        float MagnitudeToAdd = ForceToAdd.magnitude;

        if (MagnitudeToAdd > MagnitudeRemaining)
            MagnitudeToAdd = MagnitudeRemaining;

        sf += ForceToAdd.normalized * MagnitudeToAdd;

        return true;
    }

    /// <summary>
    /// Adds every weighted force without a budget. Calculate clamps the sum afterwards.
    /// </summary>
    Vector3 SumAdditive()
    {
        Vector3 ForceToAdd = Vector3.zero;

        FindNeighbours();

        if (On(behavior_type.wall_avoidance))
        {
            ForceToAdd += WallAvoidance(Walls) * WallAvoidanceWeight;
            // At this point ForceToAdd holds only the wall term. If its squared length is under
            // 0.1, later calls return to priority mode.
            if (ForceToAdd.sqrMagnitude < DecelerationTweaker)
                method = METHOD.PRIORITY;
        }

        if (On(behavior_type.obstacle_avoidance))
        {
            ForceToAdd += ObstacleAvoidance(Members) * ObstacleAvoidanceWeight;
        }

        if (On(behavior_type.separation))
        {
            ForceToAdd += Separation() * SeparationWeight;
        }

        if (On(behavior_type.seek))
        {
            ForceToAdd += Seek(m_vTarget);
        }

        if (On(behavior_type.arrive))
        {
            ForceToAdd += Arrive(m_vTarget, Deceleration.fast);
        }

        if (On(behavior_type.pursuit))
        {
            ForceToAdd += Pursuit(m_pPursuitAgent, m_fPursuitVelocity, m_fPursuitResistence);
        }

        if (On(behavior_type.interpose))
        {
            ForceToAdd += Interpose(m_pInterposeAgent, m_vTarget, m_dInterposeDist);
        }

        if (On(behavior_type.wander))
        {
            ForceToAdd += Wander();
        }

        m_vSteeringForce = ForceToAdd;
        return m_vSteeringForce;
    }

    /// <summary>
    /// Earlier behaviours take the MaxForce budget first, so with walls near, wander and pursuit
    /// may get nothing.
    /// </summary>
    Vector3 SumPriorized()
    {
        Vector3 ForceToAdd = Vector3.zero;

        FindNeighbours();

        if (On(behavior_type.wall_avoidance))
        {
            ForceToAdd = WallAvoidance(Walls) * WallAvoidanceWeight;


            // A strong wall force switches later calls to additive mode. The current call still
            // finishes by priority.
            if (ForceToAdd.sqrMagnitude > DecelerationTweaker)
                method = METHOD.ADDITIVE;

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.obstacle_avoidance))
        {
            ForceToAdd = ObstacleAvoidance(Members) * ObstacleAvoidanceWeight;

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.separation))
        {
            ForceToAdd = Separation() * SeparationWeight;

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.seek))
        {
            ForceToAdd = Seek(m_vTarget);

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.arrive))
        {
            ForceToAdd = Arrive(m_vTarget, Deceleration.fast);

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.pursuit))
        {
            ForceToAdd = Pursuit(m_pPursuitAgent, m_fPursuitVelocity, m_fPursuitResistence);

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.interpose))
        {
            ForceToAdd = Interpose(m_pInterposeAgent, m_vTarget, m_dInterposeDist);

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        if (On(behavior_type.wander))
        {
            ForceToAdd = Wander();

            if (!AccumulateForce(ref m_vSteeringForce, ForceToAdd))
                return m_vSteeringForce;
        }

        return m_vSteeringForce;
    }

    /// <summary>
    /// Tags obstacles inside the squared radius and untags the rest. This overrides the tags
    /// FindNeighbours set on the same members moments earlier.
    /// </summary>
    void TagObstaclesInViewingRange(float visionDistanceSRQ, List<MovingEntity> obstacles)
    {
        if (obstacles == null)
            return;

        for (int i = 0; i < obstacles.Count; i++)
        {
            var agent = obstacles[i];
            if (agent == null || agent.Steering == null)
                continue;

            Vector3 obstaclePosition = agent.transform.position - m_pPlayer.PhysicGO.transform.position;
            obstaclePosition.y = 0;

            float distFromObstacleToAgentSRQ = obstaclePosition.sqrMagnitude;
            if (distFromObstacleToAgentSRQ < visionDistanceSRQ)
            {
                agent.Steering.Tag();
            }
            else
            {
                agent.Steering.UnTag();
            }
        }
    }

    Vector3 ObstacleAvoidance(List<MovingEntity> obstacles)
    {
        // The look-ahead grows with speed. For example, MinAvoidingObstaclesDistance 2 at half
        // MaxSpeed gives 2.5, passed on as 6.25.
        float visionDistance = m_pPlayer.MinAvoidingObstaclesDistance + (m_pPlayer.CurrentSpeed / m_pPlayer.MaxSpeed);
        TagObstaclesInViewingRange(visionDistance * visionDistance, obstacles);

        MovingEntity ClosestIntersectingObstacle = null;
        float DistToClosestIP = float.MaxValue;
        Vector3 LocalPosOfClosestObstacle = Vector3.zero;

        if (obstacles == null)
            return Vector3.zero;

        for (int i = 0; i < obstacles.Count; i++)
        {
            var agent = obstacles[i];

            if (agent == null || agent.Steering == null)
                continue;

            if (agent.Steering.Tagged())
            {
                // Agent-local coordinates: z is ahead and x is sideways.
                Vector3 vLocalPos = m_pPlayer.PhysicGO.transform.InverseTransformPoint(agent.transform.position);
                vLocalPos.y = 0;

                if (vLocalPos.z >= 0)
                {
                    float CombinedRadius = agent.Radius + m_pPlayer.Radius;

                    // A lateral offset under the combined radius means the obstacle overlaps the
                    // agent's straight-ahead corridor.
                    if (Mathf.Abs(vLocalPos.x) < CombinedRadius)
                    {
                        float cX = vLocalPos.x;
                        float cZ = vLocalPos.z;
                        
                        // Where the local z axis meets a circle of the combined radius around the
                        // obstacle: z = cZ ± sqrt(R² - cX²). For example, R 1, cX 0.6 and cZ 3
                        // give 3 - 0.8 = 2.2.
                        float SqrtPart = Mathf.Sqrt(CombinedRadius * CombinedRadius - cX * cX);
                        float ip = cZ - SqrtPart;

                        // If the near crossing is at or behind the agent, the far crossing is used
                        // instead.
                        if (ip <= 0.0)
                        {
                            ip = cZ + SqrtPart;
                        }

                        if (ip < DistToClosestIP)
                        {
                            DistToClosestIP = ip;
                            ClosestIntersectingObstacle = agent;
                            LocalPosOfClosestObstacle = vLocalPos;
                        }
                    }
                }
            }
        }

        Vector3 SteeringForce = Vector3.zero;
        if (ClosestIntersectingObstacle)
        {
            // The multiplier is 2 for an obstacle at z = 0 and 1 at visionDistance, so nearer
            // obstacles push harder sideways.
            var multiplier = 1.0f + (visionDistance - LocalPosOfClosestObstacle.z) / visionDistance;
            SteeringForce.x = (ClosestIntersectingObstacle.Radius - LocalPosOfClosestObstacle.x) * multiplier;
            float brakingWeight = Mathf.Min(1, m_pPlayer.CurrentSpeed);
            // Recomputed only when an obstacle is found; otherwise the previous value carries
            // over.
            inertia = Mathf.Abs(brakingWeight - Mathf.Abs(LocalPosOfClosestObstacle.z - ClosestIntersectingObstacle.Radius));
        }

        // Applied as the local forward component even when no obstacle was found. It then decays
        // by 0.94 per call in priority mode and 0.98 in additive mode.
        SteeringForce.z = inertia;
        inertia *= (method == METHOD.PRIORITY ? 0.94f : 0.98f);
        // Converts the local-space force back to world space for the summing methods.
        return m_pPlayer.PhysicGO.transform.TransformVector(SteeringForce);
    }

    bool LineIntersection2D(Transform body, Vector3 Sensor, Transform Wall, ref float dist, ref Vector3 force)
    {
        // Adaptation from http://www.gamedev.net/community/forums/topic.asp?topic_id=497110
        Vector3 from = body.position;
        // The sensor is the feeler tip, and both ends are flattened to y = 0 before the wall test.
        Vector3 to = Sensor;
        from.y = 0;
        to.y = 0;

        Vector3 localFrom = Wall.InverseTransformPoint(from);
        Vector3 localTo = Wall.InverseTransformPoint(to);

        // A negative local z means a point lies behind the wall's front face, and that counts as a
        // hit.
        bool intersect = localTo.z < 0 || localFrom.z < 0;
        if (intersect)
        {
            // Projects the tip onto the wall plane. The force is the vector from the tip back to
            // that plane, so its length is how far the tip went through.
            localTo.z = 0;
            var wp = Wall.TransformPoint(localTo);
            var vec = wp - to;
            force.x = vec.x;
            force.y = 0;
            force.z = vec.z;
            return true;
        }

        return false;
    }

    Vector3 WallAvoidance(List<Transform> walls)
    {
        float dist = 0;
        Vector3 SteeringForce = Vector3.zero;
        Vector3 point = Vector3.zero;

        if (walls == null)
            return Vector3.zero;

        for (int o = 0; o < walls.Count; o++)
        {
            // Uses this component's position. Walls whose front face points away from it are
            // skipped.
            var v = transform.position - walls[o].transform.position;
            if (Vector3.Dot(walls[o].transform.forward, v) < 0)
                continue;

            for (int f = 0; f < m_Feelers.Count; f++)
            {
                if (LineIntersection2D(m_pPlayer.PhysicGO.transform, m_Feelers[f].position, walls[o], ref dist, ref point))
                {
                    // Hits from every feeler and wall are summed, so two feelers through one wall
                    // double the push.
                    SteeringForce += point;
                }
            }
        }

        SteeringForce.y = 0;
        return SteeringForce;
    }

    void CreateFeelers()
    {
        // Each feeler sits 1.8 radii from PhysicGO's position and is parented to it, so it moves
        // and turns with the body.
        Vector3 V = m_pPlayer.PhysicGO.transform.position + m_pPlayer.Radius * 1.8f * (m_pPlayer.PhysicGO.transform.forward);
        GameObject gameObj = new GameObject("Central Feeler");
        gameObj.transform.position = V;
        gameObj.transform.parent = m_pPlayer.PhysicGO.transform;
        m_Feelers.Add(gameObj.transform);

        var vec = m_pPlayer.transform.forward;
        // The side feelers rotate the entity's forward by -45° and +45° about the up axis, then
        // flatten and normalize it.
        var q = Quaternion.AngleAxis(-45, Vector3.up);
        vec = q * vec;
        var pointA = new Vector3(vec.x, 0, vec.z).normalized;
        V = m_pPlayer.PhysicGO.transform.position + m_pPlayer.Radius * 1.8f * (pointA);
        gameObj = new GameObject("Left Feeler");
        gameObj.transform.position = V;
        gameObj.transform.parent = m_pPlayer.PhysicGO.transform;
        m_Feelers.Add(gameObj.transform);

        vec = m_pPlayer.transform.forward;
        q = Quaternion.AngleAxis(45, Vector3.up);
        vec = q * vec;
        var pointB = new Vector3(vec.x, 0, vec.z).normalized;
        V = m_pPlayer.PhysicGO.transform.position + m_pPlayer.Radius * 1.8f * (pointB);
        gameObj = new GameObject("Right Feeler");
        gameObj.transform.position = V;
        gameObj.transform.parent = m_pPlayer.PhysicGO.transform;
        m_Feelers.Add(gameObj.transform);
    }
}
