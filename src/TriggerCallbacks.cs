/*
 * Passes Unity's trigger enter, stay and exit messages on as events that carry this component and
 * the other collider. Any event without subscribers is skipped.
 */
using UnityEngine;

public class TriggerCallbacks : MonoBehaviour 
{
	public delegate void TriggerCallback(TriggerCallbacks mono,Collider other);
	
	public event TriggerCallback OnEnterEvt;
	public event TriggerCallback OnStayEvt;
	public event TriggerCallback OnExitEvt;
	
    void OnTriggerEnter(Collider other)
	{
		if(OnEnterEvt!=null)OnEnterEvt(this,other);
	}
	
	void OnTriggerStay(Collider other)
	{
		if(OnStayEvt!=null)OnStayEvt(this,other);
	}
	
	void OnTriggerExit(Collider other)
	{
		if(OnExitEvt!=null)OnExitEvt(this,other);
	}
}
