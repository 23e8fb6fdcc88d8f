/*
 * AI behaviour for a player who stays near where it started. While it holds the ball it passes at
 * random, at the latest after a random hold time, and at once when threatened. Without the ball it
 * clears the hold timer, steers back to its start position and then faces the ball.
 */
using UnityEngine;

public class SSTB_IA_Behaviour : BaseState<IAPlayer>
{
	public float distance = 7;
	public float offsetGrade = 0;

	protected float MaxTime1 = 4;
	protected float MaxTime2 = 8;

	public float CurrentMaxTime = 0;
	public float timer = 0;

	IAPlayer Owner;
	Vector3 homePosition;

	public SSTB_IA_Behaviour()
	{
	}

	public override void OnBegin (IAPlayer Owner, BaseState<IAPlayer> fromState)
	{
		this.Owner = Owner;

		Owner.Steering.ObstacleAvoidanceOn();
		Owner.Steering.ArriveOff();
		Owner.Steering.WallAvoidanceOff();
		Owner.Steering.PursuitOff();
		Owner.Steering.SeekOff();

		homePosition = Owner.transform.position;
	}

	public Vector3 GetPos()
	{
		// Point distance units from the origin, turned offsetGrade degrees about the Y axis from
		// +X; with distance 7 and offsetGrade 90 this gives (0, 0, -7).
		return Quaternion.Euler (0, offsetGrade, 0) * Vector3.right * distance;
	}

	public override void OnActivateStateMachine(IAPlayer Owner)
	{

	}

	public override void OnDisactivateStateMachine(IAPlayer Owner)
	{

	}

	public override void OnUpdate (IAPlayer Owner)
	{

		if (Owner.Ball.Owner == Owner) 
		{ 
			float c = Random.Range( 0f, 1f );
			if ( c > 0.98f && Owner.BasePlayerStateMachine.IsState( null ) )
			{
				Owner.RandomPass( );
			} 

			// Zero means no hold time has been chosen yet; the first frame with the ball picks one
			// between 4 and 8 seconds, and losing the ball resets it.
			if ( CurrentMaxTime == 0)
				CurrentMaxTime = Random.Range( MaxTime1, MaxTime2 );
			
			timer += Time.deltaTime;
			
			if( timer > CurrentMaxTime && Owner.BasePlayerStateMachine.IsState( null ) )
			{
				timer = CurrentMaxTime;
				Owner.RandomPass( );
			}
			
			
			Owner.Steering.ArriveOff();

			if( Owner.IsThreatened )
			{
				Owner.PassToBestPlayer (true);
			}
		}
		else
		{
			CurrentMaxTime = 0;
			timer = 0;
			Owner.Steering.SetTarget( homePosition );

			if( Owner.Steering.AtTarget() )
			{
				Owner.Steering.ArriveOff();
				Owner.LookAtBall(5 * Time.deltaTime);
			}
			else
			{
				Owner.Steering.ArriveOn();
			}
		}
	
	}

	public override void OnFixedUpdate (IAPlayer Owner)
	{
	}

	public override void OnFinish (IAPlayer Owner, BaseState<IAPlayer> toState)
	{

	}

}
