/*
 * Pickup that faces the UI mono camera, flies to the gameplay manager's currency target position
 * and gives the player nbCurencyToGive currency on arrival.
 */
using UnityEngine;

public class Curency : AutoCollectItem
{
    #region Serialized attributes

    [SerializeField]
    int nbCurencyToGive = 1;

    #endregion  //Serialized attributes

    protected override Transform GetCameraView()
    {
		return InGameUI.instance.MonoCamera.transform;
    }

    protected override Vector3 GetTargetPosition()
    {
        return GameplayManager.Instance.GetCurencyTargetPosition();
    }

    protected override void SetEffect()
    {
        Manager<PlayerManager>.Instance.AddCurency(nbCurencyToGive);
    }
}
