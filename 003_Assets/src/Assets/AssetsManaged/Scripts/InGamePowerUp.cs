/*
 * Makes a power-up pickup targetable by the cursor. Cursor entry and exit are forwarded to the
 * PowerUpRepresentation on the same object. Each frame, the target's LoadingAmount drives a "Scan"
 * float on the first material of a child mesh. When targeting completes, Done asks the
 * representation to dispatch activation, with an extra voice line for weapon pickups. Every enable
 * after the first plays a "nearby" voice line chosen by isWeapon.
 */
using HeroVisionCore.Engine.PowerUp;
using HeroVisionCore.Engine.Targetable;
using UnityEngine;
using HeroVisionCore.Engine.Manager;

[RequireComponent(typeof(PowerUpRepresentation))]
public class InGamePowerUp : TargetableObject
{
    #region Cursor Events

    public override void OnCursorIn()
    {
        base.OnCursorIn();

        powerUpRepresentation.CursorIn(true);
    }

    protected override void Update()
    {
        base.Update();
        // Searched every frame. The first MeshRenderer on this object or its children is used, and
        // if there is none the scan update is skipped.
        var mesh = gameObject.GetComponentInChildren<MeshRenderer>();
        if (mesh != null)
        {
            // Only the renderer's first material receives the scan value, which takes the
            // LoadingAmount kept by the targetable base.
            mesh.materials[0].SetFloat("Scan", LoadingAmount);
        }
    }

    public override void OnCursorOut()
    {
        base.OnCursorOut();

        powerUpRepresentation.CursorIn(false);
    }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // Cached once, because RequireComponent guarantees a PowerUpRepresentation on the same
        // object.
        powerUpRepresentation = GetComponent<PowerUpRepresentation>();
    }

    private void OnEnable()
    {
        // The first enable only sets isInit, so the nearby voice plays only when the object is
        // enabled again later.
        if (isInit)
        {
            if (AbstractScopedManager<GameplayManager>.Instance != null)
            {
                if (isWeapon)
                {
                    AbstractScopedManager<GameplayManager>.Instance.StoneNerbyVoice();
                }
                else
                {
                    AbstractScopedManager<GameplayManager>.Instance.TokenNerbyVoice();
                }
            }
        }
        else
        {
            isInit = true;
        }
        // Runs on every enable, including the first one.
        Reset();
    }

    #endregion

    protected override void Done()
    {
        // Weapon pickups add a voice line before the shared activation dispatch.
        if (isWeapon)
        {
            AbstractScopedManager<GameplayManager>.Instance.PlayAutobotsTransformVoice();
        }
        
        powerUpRepresentation.DispatchActivated();
    }
    
    #region SerializeFields

    [SerializeField] private bool isWeapon;

    #endregion
    
    #region Private Fields

    private PowerUpRepresentation powerUpRepresentation;
    /// <summary>
    /// Stays false until the first OnEnable and is never cleared afterwards.
    /// </summary>
    private bool isInit;

    #endregion
}
