/*
 * While active, drains Performance from nearby enemies and plays an effect sound on them. Finish
 * reports the end once time expires.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoulReaver_PowerUp : BasePowerUp
{
    public AudioClip AffectSound;
    public float affectRadius = 3.0f;
    public float lossFactor = .1f;
    public List<Transform> enemies = new List<Transform>();
    protected override void OnExecute()
    {
        base.OnExecute();

        if (reference != null)
        {
            GameObject part = AddParticlesToItem(reference.transform, false);
            part.transform.localPosition = new Vector3(0f, 0f, 0.12f);
            part.transform.localRotation = Quaternion.identity;
            part.transform.localScale = Vector3.one;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Relies on the distances from the player's last CalculateEnemiesByDistance call, which is
        // not refreshed here.
        foreach(EnemyData dataa in reference.EnemiesByDistance)
        {
            if(dataa.distance<affectRadius)
            {
                // The clip starts only when the enemy's source is idle, so a sound that is already
                // playing is not restarted every frame.
                if(!dataa.basePlayer.source.isPlaying)
                {
                    dataa.basePlayer.source.clip = AffectSound;
                    dataa.basePlayer.source.Play();
                }
                if (Game.Game_Mode == Game.Game_Modes.RECORD)
                {
                    // The loss is lossFactor per second, with a floor of 0. Example: at 0.1, an
                    // enemy that stays in range for a full 5-second run loses 0.5.
                    dataa.basePlayer.Performance = Mathf.Max(0f, dataa.basePlayer.Performance - (Time.deltaTime * lossFactor));
                }
            }

        }
    }

    public override void Finish()
    {
        if (reference != null)
        {
            RaiseEnd();
        }
    }
}
