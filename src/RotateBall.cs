/*
 * Spins the visible ball from the field ball's planar velocity times Speed, easing toward that
 * rotation each frame, except once the game mode is END.
 */
using UnityEngine;

public class RotateBall : MonoBehaviour 
{
	public float Speed = 1000f;
	public FieldBall ball;
	private Vector3 lastPosition;
		
	void Update () 
	{
		if(Game.Game_Mode != Game.Game_Modes.END)
		{
		    Vector3 vel = ball.PlanarVelocity * Speed;
		    Quaternion q = Quaternion.Euler(vel.z, vel.y, -vel.x) * this.transform.rotation;
		    transform.rotation = Quaternion.Lerp(this.transform.rotation, q , 25 * Time.deltaTime);
		}
		lastPosition = ball.transform.position;			
	}
}
