/*
 * Makes the using player gradually faster while the power-up runs, then gradually slower after it
 * expires, and ends the power-up once the speed is back to 1.
 */
using UnityEngine;

public class IndividualSpeed_PowerUp : BasePowerUp
{
    public float MaxSpeedMultiplicator = 10;
    public float interpolationSpeed = 5;

    protected override void OnExecute()
    {
        if (reference != null)
        {
            // base.OnExecute sets currentTime to duration again and resets normalizedTime to 0.
            currentTime = duration;
            GameObject part = AddParticlesToItem(reference.PowerUpTransform.transform, false);
            part.transform.localPosition = new Vector3(0, 0.807f, 0);
            part.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 90f));
            part.transform.localScale = Vector3.one;
        }
        base.OnExecute();
    }

    protected override void Update()
    {
        base.Update();

        if (currentTime > 0)
        {
            // While the player is frozen, the speed is not raised. Example: with
            // interpolationSpeed 5, the speed climbs from 1 to the cap of 10 in 9 / 5 = 1.8
            // seconds.
            if (reference.IsFrozen == false)
            {
                reference.SpeedMultiplicator = Mathf.Min(reference.SpeedMultiplicator + (interpolationSpeed * Time.deltaTime), MaxSpeedMultiplicator);

            }
        }
    }

    public override void Abort(bool AbortParticles = false)
    {
        // The speed drops to 1 here, so the Finish call made by base.Abort sees 1 right away and
        // raises the end.
        reference.SpeedMultiplicator = 1;
        base.Abort(AbortParticles);
    }

    public override void Finish()
    {
        // Runs on every frame after expiry. Each call lowers the speed by interpolationSpeed per
        // second, down to a floor of 1. Example: from 10, it takes 1.8 seconds to return to 1 at
        // rate 5.
        reference.SpeedMultiplicator = Mathf.Max(reference.SpeedMultiplicator - (interpolationSpeed * Time.deltaTime), 1.0f);
        if (reference.SpeedMultiplicator == 1)
        {
            if (reference != null)
            {
                if (reference.SpeedMultiplicator > 1)
                {
                    reference.SpeedMultiplicator = 1;
                }
                RaiseEnd();
            }
            currentTime = -1;
        }
    }

}
