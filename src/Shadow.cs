/*
 * A SceneMailer subclass that hands every message straight to the base class and, on Start, looks
 * up a GameSetup and keeps its object active.
 */
using UnityEngine;

public class Shadow : SceneMailer {

	GameSetup setup;

	public override void OnReceiveEnuSMS (MessageBox mail, ENUMSMS_TYPE type)
	{
		base.OnReceiveEnuSMS (mail, type);
	}

	protected override void Start ()
	{
		base.Start ();
		setup = FindObjectOfType<GameSetup> ();
		gameObject.SetActive ( true );
	}
}
