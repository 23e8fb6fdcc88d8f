/*
 * Moves a Rigidbody character on the horizontal plane from steering forces on each physics step.
 * Awake gathers the Rigidbody, the SteeringBehaviours, the network components and two capsule
 * colliders. It also creates a child PhysicTransform object that holds the movement heading, then
 * passes this entity to the steering component. In FixedUpdate, an entity whose NetworkPlayer is
 * not the local player only records its speed. Every other entity runs MovementEquation, which
 * damps the velocity, turns the heading, lets the visible transform follow, then accelerates along
 * the heading and caps the speed.
 */
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SteeringBehaviours))]
public class MovingEntity : MonoBehaviour 
{
    public NetworkIdentity NetWorkIdentity;
    public bool isANetNPJ;
    public NetworkPlayer NetPlayer;

	// Colliders
    public CapsuleCollider Collider = null;
	public CapsuleCollider FeetsCollider = null;
	
    [HideInInspector] public Rigidbody Body = null;
    [HideInInspector] public GameObject PhysicGO;

	// The velocity vector for axis x & z
    public Vector3 SpeedMovement;
    /// A steering entity for this moving entity
    [HideInInspector] public SteeringBehaviours Steering = null;
	
	// Pour le calcul du braking distance du soccer :/
	public float currentSpeed;
	protected float currentAcceleration = 0;
	// Parameters
	public float MinAvoidingObstaclesDistance = 5;
    public float MaxForce = 10;
    [HideInInspector] public float MaxSpeed = 10;
    public float MaxTurnRate = 1;
	public float Friction = 0.8f;
	public float SpeedMultiplicator = 1;
    public bool IsANetNPJ()
    {

        if (IsNetPlayer() && !IsALocalNetPlayer())
        {
           
            return true;
        }
        
        return false;
    }

    public bool IsNetPlayer()
    {
        return NetPlayer != null;
    }

    public bool IsALocalNetPlayer()
    {
        if (IsNetPlayer())
            return NetPlayer.isLocalPlayer;
        return false;
    }
    void OnDestroy()
    {
    }

    // Radius of bounding box
    public float Radius
    {
        get
        {
            if (Collider != null)
            {
                // Returns twice the collider radius, so 0.5 gives 1; with no collider the result
                // is 0.
                return Collider.radius * 2;
            }
            return 0;
        }
    }

    // Calculates speed at run time
	public float CurrentSpeed{
		get{
			return currentSpeed;
		}
	}

    // Velocity vector for x axis and z axis
    public Vector3 Velocity
    {
        get
        {
            if (Body != null)
            {
                Vector3 velocity = Body.velocity;
                velocity.y = 0;
                return velocity;
            }
            return Vector3.zero;

        }
    }

    // Use this for initialization
    public virtual void Awake()
    {
        // Takes the NetworkPlayer attached to this entity, if any.
        NetPlayer = GetComponent<NetworkPlayer>();

        NetWorkIdentity = GetComponent<NetworkIdentity>();
        Steering = GetComponent<SteeringBehaviours>();
        Body = GetComponent<Rigidbody>();
        
		CapsuleCollider[] Colliders = GetComponentsInChildren<CapsuleCollider>();
        // Colliders left empty are filled by child order, the first for the body and the second
        // for the feet, so at least two must exist when FeetsCollider is unset.
        if (Collider == null)
        {
            Collider = Colliders[0];
        }
		if (FeetsCollider == null)
		{
			FeetsCollider = Colliders[1];
		}

        PhysicGO = new GameObject("PhysicTransform");
        PhysicGO.transform.parent = transform;
        PhysicGO.transform.localPosition = Vector3.zero;
        PhysicGO.transform.localRotation = Quaternion.identity;
        PhysicGO.transform.localScale = Vector3.one;

        Steering.Setup(this,null,null);
    }


    public virtual void Start()
    {
        // Cached once here; FixedUpdate reads this field rather than checking the network player
        // on every step.
        isANetNPJ = IsANetNPJ();
    }

    protected virtual void OnRotatePhysiqueNode(Quaternion MovementRotation)
    {
        // The fraction per step is 10 × fixedDeltaTime × min(2, SpeedMultiplicator); with 0.02 s
        // and a multiplier of 1, the body closes 20% of the remaining angle each step.
        transform.rotation = Quaternion.Slerp(transform.rotation, MovementRotation, 10.0f * Time.fixedDeltaTime * Mathf.Min(2, SpeedMultiplicator));
    }

    // Update is called once per frame
    public virtual void FixedUpdate()
    {
        if (isANetNPJ)
        {
            currentSpeed = Body.velocity.magnitude;
            return;
        }
		MovementEquation();
    }

    public virtual void MovementEquation()
    {
		
		if (SpeedMultiplicator == 0)
			return;
		
		Steering.Calculate();
		
		
		float SqrMagnitude = Steering.Force().sqrMagnitude;
		// Friction damps the velocity only while a steering force exists, so 5 becomes 4 with
		// Friction 0.8; with no force the body keeps its speed.
		if (SqrMagnitude > 0)
		{
			float FrictionMultiplier = Friction;
            Body.velocity = Body.velocity * FrictionMultiplier;
			
		}
		
		
		float SideComponent = Steering.SideComponent();
		
		if (SqrMagnitude > 1)
		{
			float angle = Vector3.Angle(PhysicGO.transform.forward, Steering.Force());
			// With the force straight behind and a near-zero side component, a full MaxTurnRate
			// turn is forced, and Mathf.Sign of 0 is 1. Otherwise the turn is clamped to
			// ±MaxTurnRate degrees per step.
			if (Mathf.Abs (SideComponent) < 0.001f && angle == 180.0f)
			{
				SideComponent = Mathf.Sign(SideComponent) * MaxTurnRate;
			}
			else
			{
                SideComponent = Mathf.Clamp(SideComponent, -MaxTurnRate, MaxTurnRate);
			}
            
			Quaternion Rotation = PhysicGO.transform.rotation;
            Quaternion rotateY = Quaternion.Euler(new Vector3(0, SideComponent, 0));
            Rotation *= rotateY;


            OnRotatePhysiqueNode(Rotation);
            // Written after the parent transform is rotated: PhysicGO is a child, so setting its
            // world rotation last keeps the heading exactly at Rotation.
            PhysicGO.transform.rotation = Rotation;
        }
        
        // Points the velocity along the heading while keeping its magnitude, so the body does not
        // slide sideways.
        Body.velocity = PhysicGO.transform.forward * Body.velocity.magnitude;
		
		
		
		float ForwardComponent = Steering.ForwardComponent();
		
		// Calcul du braking distance.
		float Acceleration = ForwardComponent / Body.mass;

        // A growing acceleration eases in (from 0 toward 10 with a step of 0.02 s it reaches 0.2),
        // while a smaller one applies at once.
        if (Mathf.Abs(Acceleration) > Mathf.Abs(currentAcceleration))
            currentAcceleration = Mathf.Lerp(currentAcceleration, Acceleration, Time.fixedDeltaTime);
        else
            currentAcceleration = Acceleration;
        Vector3 AccelerationForce = PhysicGO.transform.forward * currentAcceleration;
        Body.velocity += AccelerationForce * SpeedMultiplicator;

        float speed = Body.velocity.magnitude;
        // Speed is capped by MaxSpeed × SpeedMultiplicator and then by 15, so MaxSpeed 10 with a
        // multiplier of 2 gives 15, not 20.
        speed = Mathf.Min(speed, MaxSpeed * SpeedMultiplicator);
		
		speed = Mathf.Min(speed, 15);
        Body.velocity = speed * Body.velocity.normalized;

        currentSpeed = Body.velocity.magnitude;
    }

	public virtual void Update () 
	{

	}
	
}
