using UnityEngine;

public class FreeState : BaseState<FieldBall>
{
	private float time = 0f;
	public bool ignoreSetOwner = false;
	public override void OnBegin (FieldBall Ball, BaseState<FieldBall> fromState)
	{
		Ball.transform.parent = null;

		// Setting ignoreSetOwner keeps the current owner for a single entry; it is reset right
		// after.
		if (!ignoreSetOwner)
		{
			Ball.SetOwner(null);
		}
		ignoreSetOwner = false;

		Ball.Body.constraints = RigidbodyConstraints.None;

		Ball.Body.isKinematic = false;
		Ball.Body.useGravity = true;

		time = 0f;
	}

	public override void OnUpdate (FieldBall Ball)
	{
		//necesitamos que esté un rato asociado un único player sin que el balon cambie de estado
		if (Ball.owner != null)
		{
			time += Time.deltaTime;

			// The same owner must hold the ball for more than one second before linking starts.
			if (time>1f) //evitamos que antes de distanciarse los player incluyan el balón al no controlarlo y rebotarle
			{
				Ball.BallSTMachine.SetState(Ball.LinkingState);
				time = 0f;
			}
		}
	}
	
	public override void OnFixedUpdate (FieldBall Ball)
	{
	}
	
	public override void OnFinish (FieldBall Ball, BaseState<FieldBall> toState)
	{
	}

	public override void OnActivateStateMachine (FieldBall Owner)
	{
	}
	
	public override void OnDisactivateStateMachine (FieldBall Owner)
	{
	}
}
