/*
 * Fires one shot each time the timing base class calls Firing: it plays the attack animation, then
 * aims damageAutoGun damage at a new empty object placed 20 units along the camera's forward from
 * the muzzle.
 */
using UnityEngine;

public class AutoShooting : TimingShooting
{
    [SerializeField]
    private int damageAutoGun = 25;

    #region Private methods

    /// <summary>
    /// Spawn the missile.
    /// </summary>
    protected override void Firing()
    {
        Animators.Play(Hand.attackAnimation);

        var targetObject = new GameObject();

        targetObject.transform.position = ProjectilePositionUp.position +
                           MyCamera.transform.forward * 20f;

        FireProjectile(damageAutoGun, targetObject.transform, 0);
    }

    #endregion

}
