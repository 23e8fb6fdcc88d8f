/*
 * Keeps the ball consistent between peers. Each physics step, UpdatePlayer picks NetPlayer: the
 * owner's NetworkPlayer if that owner is local, otherwise the last owner's if the ball is loose
 * and that player is local, otherwise null. With a local NetPlayer, the ball's state is packed
 * into three uints and sent through CmdSetBallData. Without one, the ball is eased toward position
 * and velocity stored by SetBallData.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings (channel = 1,sendInterval = 0.0166666f)]
public class NetworkBall : NetworkBehaviour {

	public FieldBall ball;

	public Vector3 position;
	public Vector3 velocity;

	public NetworkPlayer NetPlayer;
	public NetworkPlayer AuxPlayer;

	private BasePlayer lastOwner;

	public float interpolateFactorTrans = 7;
	public float interpolateFactorSpeed = 5;

	public float BrakeInterpolation = 10;
	public float BrakeSpeed = 0.4f;
	public float MinSQRSpeed = 1f;

	public float BrakeOffset = -0.25f;
	// Use this for initialization
	void Awake () {
		ball = GetComponent<FieldBall>();
	}

	public void SetOwner(BasePlayer Owner){
		// A null Owner maps to netId 0, which IsEmpty treats as no owner.
		NetworkInstanceId id = (Owner == null)? new NetworkInstanceId(0) : Owner.GetComponent<NetworkIdentity>().netId;

		// Routing: a local controlling NetPlayer sends directly. Before the game is on, AuxPlayer
		// sends for anyone. During play, only a team's Players[0] goalkeeper standing in its area
		// can take the ball this way.
		if (NetPlayer != null){
			NetPlayer.Player.Ball.SetOwnerRpc(Owner);
			NetPlayer.CmdSetOwner(id);
		}
		else if (NetPlayer == null && !AuxPlayer.field.field.GameOn){
			AuxPlayer.Player.Ball.SetOwnerRpc(Owner);
			AuxPlayer.CmdSetOwner(id);
		}
		else if(!id.IsEmpty()){
			if (id ==AuxPlayer.Player.MyTeam.Players[0].NetWorkIdentity.netId){
				HumanGoalKeeper hgk = AuxPlayer.Player.MyTeam.Players[0] as HumanGoalKeeper;
				if (hgk.IsInArea)
				{
					AuxPlayer.Player.MyTeam.Players[0].Ball.SetOwnerRpc(AuxPlayer.Player.MyTeam.Players[0]);
					AuxPlayer.Player.MyTeam.Players[0].NetPlayer.CmdSetOwner(id);
				}
			}
			else if (!id.IsEmpty() && id == AuxPlayer.Player.MyTeam.OpponentTeam.Players[0].NetWorkIdentity.netId){
				HumanGoalKeeper hgk = AuxPlayer.Player.MyTeam.OpponentTeam.Players[0] as HumanGoalKeeper;
				if (hgk.IsInArea){
					AuxPlayer.Player.MyTeam.OpponentTeam.Players[0].Ball.SetOwnerRpc(AuxPlayer.Player.MyTeam.OpponentTeam.Players[0]);
					AuxPlayer.Player.MyTeam.OpponentTeam.Players[0].NetPlayer.CmdSetOwner(id);
				}
			}
		}
	}
    public void CmdSendBallData()
	{
		position = ball.transform.position;
		velocity = ball.Body.velocity;
		Vector3 p = position;
		// ConvertVector3InUint keeps only x and z, so the two y values ride in this second vector.
		// For example, position.y 0.5 becomes 500 thousandths in the x slot, and velocity.y goes
		// in the z slot.
		Vector3 v = new Vector3(position.y, 0, velocity.y);
		Vector3 speed = velocity;
		uint xpos = MyNetworkTransform.ConvertVector3InUint (p);
		uint xvel = MyNetworkTransform.ConvertVector3InUint (v);
		uint xspeed = MyNetworkTransform.ConvertVector3InUint (speed);
		AuxPlayer.CmdSetBallData(xpos,xvel,xspeed);
    }

	public void SetBallData(Vector3 position, Vector3 speed){
		this.position = position;
		this.velocity = speed;
	}
	
	void UpdatePlayer(){
		bool localHasBall = ball.owner != null && ball.owner.NetPlayer.isLocalPlayer;
		bool localHadLooseBall =  ball.owner == null && ball.LastOwner != null && ball.LastOwner.NetPlayer.isLocalPlayer;
		NetworkPlayer np = null;
		if(localHasBall){
			np = ball.owner.NetPlayer;
		}else if(localHadLooseBall){
			np = ball.LastOwner.NetPlayer;
		}

		NetPlayer = np;
		lastOwner = ball.owner;
	}

    void FixedUpdate()
    {
        if (ball != null)
        {
			UpdatePlayer();
			if (NetPlayer == null)
			{
				// With factor 7 and a 0.02 fixed step, t is 0.14, so each step closes 14% of the
				// gap.
				Vector3 pos = Vector3.Lerp(ball.transform.position, position, interpolateFactorTrans * Time.fixedDeltaTime);
				Vector3 vel = Vector3.Lerp(ball.Body.velocity, velocity, interpolateFactorTrans * Time.fixedDeltaTime);

				if (ball.owner == null)
                {
                    // Forward is pointed along velocity so the local z of the received position
                    // measures how far ahead of the ball's travel it lies. Below BrakeOffset, the
                    // target is behind the ball. The multiplied t exceeds 1, which Lerp clamps, so
                    // the ball snaps to the target. Velocity is cut to 40% unless its squared
                    // magnitude is already at or below MinSQRSpeed.
                    Vector3 forward = ball.transform.forward;
                    ball.transform.forward = ball.Body.velocity;
                    if (ball.transform.InverseTransformPoint(position).z < BrakeOffset)
                    {
                        pos = Vector3.Lerp(ball.transform.position, position, BrakeInterpolation * interpolateFactorTrans * Time.fixedDeltaTime);

                        if (vel.sqrMagnitude > MinSQRSpeed)
                        {
                            // Slows the ball by the brake factor.
                            vel *= BrakeSpeed;
                        }
                    }
                    // The saved forward is restored so the probe leaves no rotation behind.
                    ball.transform.forward = forward;
                }
				ball.Body.MovePosition(pos);
				ball.Body.velocity = vel;
			}
            else if (NetPlayer != null)
            {
				Vector3 p = ball.transform.position;
				Vector3 v = new Vector3(ball.transform.position.y, 0, ball.Body.velocity.y);
				Vector3 speed = ball.Body.velocity;
				uint xp = MyNetworkTransform.ConvertVector3InUint (p);
				uint xv = MyNetworkTransform.ConvertVector3InUint (v);
				uint xspeed = MyNetworkTransform.ConvertVector3InUint (speed);

				NetPlayer.CmdSetBallData(xp,xv,xspeed);
            }
        }
    }
}
