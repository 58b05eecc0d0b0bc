/*
 * Pickup that faces the UI mono camera, flies to the energy HUD element's position and gives the
 * player nbEnergyToGive energy on arrival.
 */
using UnityEngine;

public class Energy : AutoCollectItem
{
    #region Serialized attributes

    [SerializeField]
    int nbEnergyToGive = 1;

    #endregion  //Serialized attributes

    protected override Transform GetCameraView()
    {
        return InGameUI.instance.MonoCamera.transform;
    }

    protected override Vector3 GetTargetPosition()
    {
        return HudScreen.instance.EnergyHudTransform.position;
    }

    protected override void SetEffect()
    {
        Manager<PlayerManager>.Instance.AddEnergy(nbEnergyToGive);
    }
}
