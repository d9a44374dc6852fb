/*
 * Computes a per-level difficulty value and enemy damage and health multipliers from tuning values
 * read from remote resource attributes under "DifficultyBalance", with built-in defaults. Start
 * registers two console commands, loads the values, and reloads them on every active scene change.
 * The difficulty for a level blends a shifted logarithm of the level with SystemProgressionCurve
 * sampled at the level's position inside its system, which GalaxyConfig supplies. Boss sessions
 * scale the damage and health multipliers by a per-system entry from config arrays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DifficultyManager : MonoBehaviour
{
    public float LambdaSmoothingConstant { get; private set; }
    public float LambdaLogarithmBase { get; private set; }
    /// <summary>
    /// Weight of the within-system curve in calculateDifficultyCurve; 0 leaves the pure lambda
    /// term.
    /// </summary>
    public float SystemProgressionSmoothingConstant { get; private set; }

    /// <summary>
    /// Sampled from 0 at a system's first mission to 1 at its last.
    /// </summary>
    public AnimationCurve SystemProgressionCurve;

    public float PlayerTargetPerformanceMax { get; private set; }
    public float PlayerTargetPerformanceMin { get; private set; }

    public float GoodSectorPerformanceMultiplier { get; private set; }
    public float BadSectorPerformanceMultiplier { get; private set; }

    private float damageCurveMultiplier;
    private float healthCurveMultiplier;

    /// <summary>
    /// Indexed by absolute system index; getClampedValueFromArray handles indices outside the
    /// array.
    /// </summary>
    private float[] bossDamageMultipliers;
    private float[] bossHealthMultipliers;

    protected virtual void Start()
    {
        ConsoleCommandManager.RegisterConsoleCommand("diffChart", showDebugDifficultyChart,
            "Shows debug difficulty info chart, a = targetLevel (defaults to current level), b = number of surrounding levels (defaults to 10), call: diffchart [a] [b]");

        ConsoleCommandManager.RegisterConsoleCommand("diffChartOff", hideDebugDifficultyChart,
            "Hides debug difficulty info chart");

        // Loads values at once so the getters hold config values before any scene change fires.
        updateVariables();

        //to map the variables from new config
        SceneManager.activeSceneChanged += updateVariables;
    }

    private void updateVariables()
    {
        LambdaSmoothingConstant = SWRVE.GetResourceAttribute("DifficultyBalance", "LambdaSmoothingConstant", 20f);
        LambdaLogarithmBase = SWRVE.GetResourceAttribute("DifficultyBalance", "LambdaLogarithmBase", 1.8f);
        SystemProgressionSmoothingConstant = SWRVE.GetResourceAttribute("DifficultyBalance", "SystemProgressionSmoothingConstant", 0.5f);
        damageCurveMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "DamageCurveMultiplier", 1.4f);
        healthCurveMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "HealthCurveMultiplier", 0.3f);
        bossDamageMultipliers = SWRVE.GetResourceAttributeArray("DifficultyBalance", "BossDamageMultiplier", new[] { 1.0f });
        bossHealthMultipliers = SWRVE.GetResourceAttributeArray("DifficultyBalance", "BossHealthMultiplier", new[] { 1.0f });
        PlayerTargetPerformanceMax = SWRVE.GetResourceAttribute("DifficultyBalance", "PlayerTargetPerformanceMax", 0.6f);
        PlayerTargetPerformanceMin = SWRVE.GetResourceAttribute("DifficultyBalance", "PlayerTargetPerformanceMin", 0.2f);
        GoodSectorPerformanceMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "GoodSectorPerformanceMultiplier", 0.25f);
        BadSectorPerformanceMultiplier = SWRVE.GetResourceAttribute("DifficultyBalance", "BadSectorPerformanceMultiplier", 0.25f);
    }

    public float GetDamageCurveMultiplier()
    {
        // Outside boss sessions the base multiplier is returned unscaled. Example: base 1.4 with a
        // boss entry of 1.5 for the current system gives 2.1.
        var isBossSession = GameData.Instance.isBossLevel();
        if (isBossSession)
        {
            var index = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();
            var bossMultiplier = getClampedValueFromArray(ref bossDamageMultipliers, index);
            return damageCurveMultiplier * bossMultiplier;
        }

        return damageCurveMultiplier;
    }

    public float GetHealthCurveMultiplier()
    {
        var isBossSession = GameData.Instance.isBossLevel();
        if (isBossSession)
        {
            var index = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();
            var bossMultiplier = getClampedValueFromArray(ref bossHealthMultipliers, index);

            return healthCurveMultiplier * bossMultiplier;
        }

        return healthCurveMultiplier;
    }

    /// <summary>
    /// Negative indices and 0 give the first entry, indices past the end give the last, and an
    /// empty array gives default(T), which is 0 for float and so zeroes the boss multiplier.
    /// Example: {1.0, 1.5} with index 4 returns 1.5.
    /// </summary>
    private T getClampedValueFromArray<T>(ref T[] array, int index)
    {
        if (array.Length == 0) return default(T);
        if (index <= 0) return array[0];
        if (index < array.Length) return array[index];
        return array[array.Length - 1];
    }

    /// <summary>
    /// Matches the activeSceneChanged signature; both scenes are ignored.
    /// </summary>
    private void updateVariables(Scene a, Scene b)
    {
        updateVariables();
    }

    /// <summary>
    /// Missing or unparsable arguments stay 0 and take defaults. Example: target 5 with 10
    /// surrounding levels gives beginLevel 1 and 15 values for levels 1 to 15; target 30 gives
    /// levels 20 to 40.
    /// </summary>
    private void showDebugDifficultyChart(string args)
    {
        var splittedArgs = args.Split(' ');

        var levelsBefore = 0;
        var targetLevel = 0;
        if (splittedArgs.Length > 0) int.TryParse(splittedArgs[0], out targetLevel);
        if (splittedArgs.Length > 1) int.TryParse(splittedArgs[1], out levelsBefore);

        // Zero counts as absent, so an explicit 0 also selects the default.
        if (levelsBefore == 0) levelsBefore = 10;
        if (targetLevel == 0) targetLevel = GameData.Instance.getSessionLevel() + 1;


        var debugComponent = gameObject.GetComponent<DifficultyDebugDisplay>();
        if (debugComponent != null) Destroy(debugComponent);

        debugComponent = gameObject.AddComponent<DifficultyDebugDisplay>();

        var beginLevel = Mathf.Max(targetLevel - levelsBefore, 1);

        // Levels actually available before the target, since plotting never starts below level 1.
        var levelsBeforeBegin = Mathf.Min(levelsBefore, targetLevel - 1);

        // The target, levelsBefore levels after it, and the available levels before it.
        var valuesToPlot = 1 + levelsBefore + levelsBeforeBegin;
        var values = new float[valuesToPlot];
        for (var i = beginLevel; i < values.Length + beginLevel; i++)
        {
            values[i - beginLevel] = getDifficultyCurveValue(i);
        }

        debugComponent.SetDifficultyCurve(values, beginLevel, targetLevel);

    }

    private void hideDebugDifficultyChart()
    {
        var debugComponent = gameObject.GetComponent<DifficultyDebugDisplay>();
        if (debugComponent != null) Destroy(debugComponent);
    }
    /// <summary>
    /// Remembers only the last level asked; a different level replaces the cached value.
    /// </summary>
    public float getDifficultyCurveValue(int level)
    {
        if (_cachedDifficultyLevel != level)
        {
            _cachedDifficultyMultiplier = calculateDifficultyCurve(level);
            _cachedDifficultyLevel = level;
        }

        return _cachedDifficultyMultiplier;
    }

    int _cachedDifficultyLevel;
    float _cachedDifficultyMultiplier;

    /// <summary>
    /// Equals lambda * (1 + s * (curve - 0.5)) with s the smoothing constant. With s 0.5, a curve
    /// value of 0 gives 0.75 lambda, 0.5 gives lambda and 1 gives 1.25 lambda.
    /// </summary>
    private float calculateDifficultyCurve(float level)
    {
        var lambdaValue = getLambdaFunctionValue(level);
        var systemCurve = getSystemProgressionCurveValue(level);

        var lambdaProportion = lambdaValue * (1f - SystemProgressionSmoothingConstant / 2f);
        var systemProportion = systemCurve * lambdaValue * SystemProgressionSmoothingConstant;

        return lambdaProportion + systemProportion;
    }

    /// <summary>
    /// The level is 1-based here and shifted to GalaxyConfig's zero-based numbering. The step is
    /// the mission's index in its system over (missions in system - 1); with 4 missions the steps
    /// are 0, 1/3, 2/3 and 1.
    /// </summary>
    private float getSystemProgressionCurveValue(float level)
    {
        GalaxyConfig conf = GameData.Instance.GalaxyConfigPrefab;

        var levelCountInSystem = conf.GetLevelCountInSystemOfLevel(((int)level) - 1);
        var currentSystemLevel = conf.GetMissionIndexRelativeToSystem(((int)level) - 1);

        var curveStep = 1f / (levelCountInSystem - 1) * currentSystemLevel;
        return SystemProgressionCurve.Evaluate(curveStep);
    }

    private float getLambdaFunctionValue(float level)
    {
        // Equals log_b((level + c) / (1 + c)), so level 1 gives 0 and growth slows as the level
        // rises. With c 20 and base 1.8, level 2 gives about 0.079.
        return Mathf.Log(level + LambdaSmoothingConstant, LambdaLogarithmBase) - Mathf.Log(1 + LambdaSmoothingConstant, LambdaLogarithmBase);
    }
}
