/*
 * Sets the using player's Performance to full in RECORD mode and shows particles on them. The
 * power-up then simply ends when its time runs out.
 */
using UnityEngine;

public class SoulHealer_PowerUp : BasePowerUp
{
    protected override void OnExecute()
    {
        base.OnExecute();
        if (reference != null)
        {
            // In any other game mode, only the particles are added.
            if (Game.Game_Mode == Game.Game_Modes.RECORD)
            {
                reference.Performance = 1f;
            }

            GameObject part = AddParticlesToItem(reference.PowerUpTransform.transform, false);
            part.transform.localPosition = new Vector3(0f, 0f, 0.12f);
            part.transform.localRotation = Quaternion.identity;
            part.transform.localScale = Vector3.one;

        }
    }

    public override void Finish()
    {

        RaiseEnd();

    }

}
