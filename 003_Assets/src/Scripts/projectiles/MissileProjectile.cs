/*
 * A missile variant that runs a short launch phase before homing. Once Init has run, it detaches
 * from its parent, picks one visual variant from game state and waits 0.1 seconds. It then tweens
 * to firstPathPosition in 0.2 seconds before setting canMove so the base homing Move takes over.
 * OnEnable restores the base visuals, so each launch starts from the default look. The launch
 * tween's time scale is refreshed every frame from the supplied callback.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using HeroVisionCore.Engine.Manager;

public class MissileProjectile : Projectile
{
    #region Private Fields

    private Tweener startMissileTweener;

    #endregion
    
    #region SerializeFields

    [SerializeField] private GameObject VFX_Base;
    [SerializeField] private GameObject VFX_DoubleDamage;
    [SerializeField] private GameObject VFX_LastUpgrade;
    [SerializeField] private GameObject VFX_RolePlay;
    [SerializeField] private GameObject energyBall;

    [Space(10)]
    [Header("Energon")]
    [SerializeField] private GameObject VFX_EnergonSmoke;
    [SerializeField] private GameObject energonEnergyBall;
    
    [Space(10)]
    [Header("Super")]
    [SerializeField] private GameObject VFX_SuperSmoke;
    [SerializeField] private GameObject superEnergyBall;

    #endregion

    protected override void Move()
    {
        // Runs before the canMove check, because the launch tween is active exactly while canMove
        // is still false.
        if (startMissileTweener != null)
        {
            startMissileTweener.timeScale = currentTimeScale();
        }
        
        if (!canMove)
        {
            return;
        }

        base.Move();
    }

    protected override void StartMoving()
    {
        StartCoroutine(Fire());
    }

    protected IEnumerator Fire()
    {
        cachedTransform.SetParent(null);

        // The checks run in priority order and only the first match applies: Energon, then super,
        // then a damage multiplier above 1, then role play, then LevelUpgrade(0) equal to 5.
        if (AbstractScopedManager<EnemyManager>.Instance.IsEnergon)
        {
            VFX_Base.SetActive(false);
            VFX_EnergonSmoke.SetActive(true);

            energyBall.SetActive(false);
            energonEnergyBall.SetActive(true);
        }
        else if (AbstractScopedManager<GameplayManager>.Instance.IsSuperActivated)
        {
            VFX_Base.SetActive(false);
            VFX_SuperSmoke.SetActive(true);
            
            energyBall.SetActive(false);
            superEnergyBall.SetActive(true);
        }
        else if (AbstractScopedManager<GameplayManager>.Instance.Player.GetDamageMultiplier() > 1)
        {
            VFX_Base.SetActive(false);
            VFX_DoubleDamage.SetActive(true);
        }
        else if (Manager<GameManager>.Instance.IsRolePlay)
        {
            VFX_Base.SetActive(false);
            VFX_RolePlay.SetActive(true);
        }
        else if (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(0) == 5)
        {
            VFX_Base.SetActive(false);
            VFX_LastUpgrade.SetActive(true);
        }

        // The 0.1-second pause comes before the launch tween is created, so startMissileTweener
        // stays null during it.
        yield return Yielders.WaitForSeconds(0.1f);
        
        // firstPathPosition is set only by the four-argument Init overload; the three-argument
        // overload leaves its earlier value.
        startMissileTweener = cachedTransform.DOMove(firstPathPosition, 0.2f).SetEase(Ease.InQuint).OnComplete(OnStartMissileDone);
        // Applied at creation, so the first frame already uses the current time scale.
        startMissileTweener.timeScale = currentTimeScale();
    }

    private void OnStartMissileDone()
    {
        // Cleared so Move stops rescaling a finished tween.
        startMissileTweener = null;
        canMove = true;
    }

    private void OnEnable()
    {
        // Restores the default look and a stationary state for the next launch.
        canMove = false;
        
        VFX_Base.SetActive(true);
        VFX_DoubleDamage.SetActive(false);
        VFX_LastUpgrade.SetActive(false);
        VFX_RolePlay.SetActive(false);
        VFX_EnergonSmoke.SetActive(false);
        VFX_SuperSmoke.SetActive(false);

        energyBall.SetActive(true);
        energonEnergyBall.SetActive(false);
        superEnergyBall.SetActive(false);
    }
}
