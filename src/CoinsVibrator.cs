/*
 * On a VIBRATE_COINS message, fires the animator's "vibrate" trigger and plays the sound; every
 * message still goes to the base handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsVibrator : SceneMailer {
	public Animator animator;
	public AudioSource source;

	public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type) {
		switch (type) {
		case ENUMSMS_TYPE.VIBRATE_COINS:
			Vibrate ();
			break;
		}
		base.OnReceiveEnuSMS (mail, type);
	}

	public void Vibrate() {
		animator.SetTrigger ("vibrate");
		source.Play ();
	}
}
