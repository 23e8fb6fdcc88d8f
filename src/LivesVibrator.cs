/*
 * Reacts to the VIBRATE_LIVES scene message by firing the animator's vibrate trigger and playing
 * the audio source, then passes every message to the base handler.
 */
using UnityEngine;

public class LivesVibrator : SceneMailer
{
    public Animator animator;
    public AudioSource source;
    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        switch (type)
        {            
            case ENUMSMS_TYPE.VIBRATE_LIVES:
                Vibrate();
                break;
        }
        base.OnReceiveEnuSMS(mail, type);
    }

    public void Vibrate()
    {
        animator.SetTrigger("vibrate");
        source.Play();
    }
}
