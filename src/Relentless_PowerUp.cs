/*
 * Makes the using player invincible and attaches particles to them. Finish removes the
 * invincibility and reports the end, but only when a player reference exists.
 */
using UnityEngine;

public class Relentless_PowerUp : BasePowerUp {
    protected override void OnExecute()
    {
        base.OnExecute();
        if (reference != null)
        {
            reference.Invencible = true;
            GameObject part = AddParticlesToItem(reference.PowerUpTransform.transform, false);
            part.transform.localPosition = new Vector3(-1.34f, 0f, 0f);
            part.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
            part.transform.localScale = Vector3.one;

        }
    }

    public override void Finish()
    {
        // Without a reference, RaiseEnd is never called, so the manager is never told that this
        // power-up has finished.
        if (reference != null)
        {
            reference.Invencible = false;
            RaiseEnd();
        }
    }
}
