using UnityEngine;


/// <summary>
/// State for the PassMePleaseState state machine.
/// This state is similar to the FollowSteering, but in this case the IA move sideways the position of man
/// Because the posible destine is many, we calculate the destine in the movement, to achieve the circular positions
/// we use a simple trigonometry, applying a angle offset and increment to create the circle, we move a ratio = radius of the IA 
/// That allow to pass between IA, 
/// </summary>
public class PassMePleaseState : BaseState<IAPlayer> {


	/// <summary>
	/// Waypoints sit at a fixed distance from the world origin, not around the player.
	/// </summary>
	public float offsetGrade;
	private Vector3 target;
	public float currentEuler=0;
	public float distance = 7f;
	public float sign=1f;
	public float step=15f;
	private IAPlayer Owner;

	/// <summary>
	/// Raises the begin event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	/// <param name="fromState">From state.</param>
	public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
	{
		this.Owner=Owner;
		Owner.Steering.ObstacleAvoidanceOn ();
		Owner.Steering.ArriveOn ();
		Owner.Steering.WallAvoidanceOn ();
		// ObstacleAvoidanceOn is called twice here.
		Owner.Steering.ObstacleAvoidanceOn ();
		Owner.Steering.PursuitOff ();
		Owner.Steering.SeekOff ();

		NextWayPoint ();
	}

	public Vector3 GetPos(){
		// Vector3.right is rotated about Y by the current angle plus the offset; with step 15,
		// each new waypoint moves 15 degrees around the circle, so 24 waypoints make one full lap.
		target = Quaternion.Euler (0, currentEuler + offsetGrade, 0) * Vector3.right * distance ;
		currentEuler += sign * step;
		return target;
	}

	private void NextWayPoint()
	{
		target = GetPos();
		Owner.Steering.SetTarget (target);
	}

	/// <summary>
	/// Raises the activate state machine event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	public override void OnActivateStateMachine(IAPlayer Owner)
	{
	}

	/// <summary>
	/// Raises the disactivate state machine event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	public override void OnDisactivateStateMachine(IAPlayer Owner)
	{
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	public override void OnUpdate(IAPlayer Owner)
	{
		// The ball is passed back only while no player-level state is active, so a pass already
		// under way is not restarted.
		if (Owner.ControllingBall && Owner.BasePlayerStateMachine.IsState(null))
		{
			// This assumes the owner's game is a PassMePleaseGame; any other game makes the cast
			// return null.
			PassMePleaseGame game=Owner.bg as PassMePleaseGame;	
			Owner.PassTo (game.player, game.player.transform.position, PassToTarget.PASS_TYPE.LOW, false);
			return;
		}
		if (Owner.Steering.AtTarget()) // next path
			NextWayPoint();		
	}

	/// <summary>
	/// Raises the fixed update event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	public override void OnFixedUpdate(IAPlayer Owner)
	{
	}


	/// <summary>
	/// Raises the finish event.
	/// </summary>
	/// <param name="Owner">Owner.</param>
	/// <param name="toState">To state.</param>
	public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
	{
	}


}
