/*
 * Static entry point that owns the engine's modules and its coroutine host. The first access to
 * HeroCore builds a persistent GameObject carrying a CoroutineRunner. Init then stores the asset
 * loader and runs Init_Internal on that runner. Init_Internal creates the save, lens, progression
 * and achievement modules at once, and the power-up and enemy modules only after their config
 * assets are requested and yielded. The module properties simply return these fields, so each
 * reads null until initialization reaches it.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using CoroutineRunner = HeroVisionCore.Engine.Core.CoroutineRunner;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.PowerUp;
using HeroVisionCore.Engine.Progression;
using HeroVisionCore.Engine.Save;
using HeroVisionCore.Engine.Zappar;
using UnityEngine;

public static class HeroCore
{
    private static IProgressionModule progressionModule;
    private static AchivementModule achivementModule;
    private static ISaveModule saveModule;
    private static IZapparLens zapparLens;
    private static IPowerUpModule powerUpModule;
    private static IAssetLoader assetLoader;
    private static IEnemyModule enemyModule;

    private static GameObject coreGameObject;

    private static ICoroutineRunner coroutineRunner;

    /// <summary>
    /// Runs on the first use of any HeroCore member, so that first use must come from Unity's main
    /// thread, where GameObjects may be created.
    /// </summary>
    static HeroCore()
	{
        // Core GameObject creation
        coreGameObject = new GameObject("HeroCore");
        Object.DontDestroyOnLoad(coreGameObject);
        
        // Core singleton creation
        coroutineRunner = coreGameObject.AddComponent<CoroutineRunner>();
    }

    #region Properties

    public static AchivementModule AchivementModule
    {
        get { return achivementModule; }
    }

    public static IPowerUpModule PowerUpModule
    {
        get { return powerUpModule; }
    }

    public static IProgressionModule ProgressionModule
    {
        get { return progressionModule; }
    }

    public static ISaveModule SaveModule
    {
        get { return saveModule; }
    }

    public static IZapparLens ZapparLens
    {
        get { return zapparLens; }
    }

    public static IEnemyModule EnemyModule
    {
        get { return enemyModule; }
    }

    #endregion

    #region public methods

    /// <summary>
    /// The loader is stored before the routine starts because Init_Internal and GetAsset read it.
    /// Yielding the returned Coroutine waits until EnemyModule is set.
    /// </summary>
    public static Coroutine Init(HeroCoreConfig config, IAssetLoader assetLoader)
    {
        HeroCore.assetLoader = assetLoader;
        return StartCoroutine(Init_Internal(config));
    }

    #endregion

    #region internal methods

    internal static IAssetRequest<T> GetAsset<T>(AssetPath assetPath) where T : Object
    {
        return assetLoader.GetAsset<T>(assetPath);
    }

    internal static Coroutine StartCoroutine(IEnumerator routine)
    {
        return coroutineRunner.StartCoroutine(routine);
    }

    internal static void StopCoroutine(IEnumerator routine)
    {
        coroutineRunner.StopCoroutine(routine);
    }

    #endregion


    #region private methods

    private static IEnumerator Init_Internal(HeroCoreConfig config)
    {
        // Modules creation
        saveModule = new SaveModule();
        zapparLens = new ZapparLens();
        progressionModule = new ProgressionModule(config.ProgressionConfig);
        achivementModule = new AchivementModule();

        var powerUpRequest = assetLoader.GetAsset<PowerUpConfig>(config.PowerUpConfig);
        // The request is yielded before Asset is read, so this module and EnemyModule stay null
        // for at least a frame after Init returns.
        yield return powerUpRequest;
        powerUpModule = new PowerUpModule(powerUpRequest.Asset);

        var enemyRequest = assetLoader.GetAsset<EnemyModuleConfig>(config.EnemyConfig);
        yield return enemyRequest;
        enemyModule = new EnemyModule(enemyRequest.Asset);
    }

    #endregion
}
