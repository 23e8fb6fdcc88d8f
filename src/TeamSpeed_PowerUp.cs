/*
 * Raises a shared speed value and writes it to every non-frozen teammate of the using player on
 * each frame. While time remains, the value ramps up toward the cap. Once expired, Finish ramps it
 * back down to 1, resets the user's speed and reports the end.
 */
using UnityEngine;

public class TeamSpeed_PowerUp : BasePowerUp
{
    public float speed;
    public float MaxSpeedMultiplicator = 10;
    public float interpolationSpeed = 5;
    protected override void OnExecute ()
    {
        base.OnExecute();
        if (reference != null)
        {
            currentTime = duration;
            // Every use starts the ramp from normal speed.
            speed = 1;
            foreach (BasePlayer player in reference.MyTeam.Players)
            {
                GameObject part = AddParticlesToItem(player.PowerUpTransform.transform, false);
                part.transform.localPosition = new Vector3(0, 0.807f, 0);
                part.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 90f));
                part.transform.localScale = Vector3.one;
            }

        }
    }

    protected override void Update()
    {
        base.Update();
        
        if (currentTime > 0)
        {
              speed = Mathf.Min(speed + (interpolationSpeed * Time.deltaTime), MaxSpeedMultiplicator);
        }
        // This runs whether or not time remains, so the ramp-down made in Finish also reaches the
        // teammates.
        UpdateTeamMates();
    }

    void UpdateTeamMates()
    {
        for (int i = 0; i < reference.MyTeam.Players.Count; i++)
        {
            BasePlayer p = reference.MyTeam.Players[i];
            if (!p.IsFrozen)
            {
                // Frozen players are skipped, so a frozen teammate keeps speed 0 instead of being
                // sped up.
                p.SpeedMultiplicator = speed;
            }
        }
    }

    public override void Abort(bool AbortParticles = false)
    {
        // With speed already at 1, the Finish call in base.Abort applies 1 to the teammates and
        // raises the end in the same call.
        speed = 1;
        base.Abort(AbortParticles);
    }
    public override void Finish()
    {
        speed = Mathf.Max(speed - (interpolationSpeed * Time.deltaTime), 1.0f);
        UpdateTeamMates();
        if (speed == 1)
        {
            if (reference != null)
            {
                // The user's speed is set to 1 even if the user is frozen, which UpdateTeamMates
                // would skip.
                reference.SpeedMultiplicator = 1;
                UpdateTeamMates();
                RaiseEnd();
            }
            currentTime = -1;
        }
    }
}
