using UnityEngine;

/// <summary>
/// Forwards this object's collision messages to subscribers, passing itself so one handler can
/// serve several colliders.
/// </summary>
public class ColliderCallbacks : MonoBehaviour 
{
	public delegate void ColliderCallback(ColliderCallbacks mono,Collision other);
	
	public event ColliderCallback OnCollisionEnterEvt;
	
	void OnCollisionEnter(Collision other)
	{
		if(OnCollisionEnterEvt!=null)OnCollisionEnterEvt(this,other);
	}
}
