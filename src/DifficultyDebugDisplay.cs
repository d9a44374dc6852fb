/*
 * Draws an on-screen debug chart of a difficulty curve, one dot per level, plus text lines showing
 * difficulty settings. Start sizes everything from the screen. SetDifficultyCurve must run before
 * the first OnGUI, which reads the stored values and info lines every frame.
 */
using System.Linq;
using UnityEngine;

public class DifficultyDebugDisplay : MonoBehaviour
{
    public AnimationCurve DifficultyCurve;

    private float[] difficultyCurve;
    private float curveMaxValue;
    private float curveMinValue;

    private Vector2 padding;
    private Vector2 chartSize;
    private Vector2 dotSize;

    private GUIStyle textStyle;
    private int startingLevel;
    private int targetLevel;
    private float screenScale;

    private DifficultyManager difficultyManager;
    private string[] infos;

    public void Start()
    {
        // Sizes scale with screen width against 2048 pixels: at 1024 wide the scale is 0.5, giving
        // 10-pixel dots and 50-pixel padding.
        screenScale = Screen.width / 2048f;

        dotSize = new Vector2(20, 20) * screenScale;
        padding = new Vector2(100, 100) * screenScale;
        // The chart fills the screen minus padding on every side.
        chartSize = new Vector2(Screen.width, Screen.height) - padding * 2;
        textStyle = new GUIStyle { fontSize = Mathf.RoundToInt(30 * screenScale), alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
    }

    public void SetDifficultyCurve(float[] difficultyCurve, int startingLevel, int targetLevel)
    {
        this.difficultyCurve = difficultyCurve;
        curveMinValue = difficultyCurve.Min();
        curveMaxValue = difficultyCurve.Max();
        this.startingLevel = startingLevel;
        this.targetLevel = targetLevel;

        DifficultyCurve = new AnimationCurve();
        // Keys use the level number as time: startingLevel 5 with three values gives keys at 5, 6
        // and 7.
        for (int i = startingLevel; i < difficultyCurve.Length + startingLevel; i++)
        {
            DifficultyCurve.AddKey(i, difficultyCurve[i - startingLevel]);
        }

        this.difficultyManager = GetComponent<DifficultyManager>();

        var difficultyCurveValue = difficultyManager.getDifficultyCurveValue(targetLevel);
        var perfModifier = GameData.Instance.GetDifficultyData().GetPerformanceDifficultyModifier(targetLevel);
        var difficultyData = GameData.Instance.GetDifficultyData();
        // Built once here, so the lines show values as they were at this call, not later changes.
        infos = new string[]
        {
            $"Lambda log base: {difficultyManager.LambdaLogarithmBase}",
            $"Lambda smoothing: {difficultyManager.LambdaSmoothingConstant}",
            $"System progression smoothing: {difficultyManager.SystemProgressionSmoothingConstant}",
            $"Damage curve multiplier: {difficultyManager.GetDamageCurveMultiplier()}",
            $"Health curve multiplier: {difficultyManager.GetHealthCurveMultiplier()}",
            $"Target level: {targetLevel}",
            $"Difficulty curve value: {difficultyCurveValue}",
            $"Health multiplier value: ({difficultyCurveValue} + {perfModifier}) * {difficultyManager.GetHealthCurveMultiplier()} + 1 = {GameData.Instance.getHealthDifficultyMultiplier()}",
            $"Damage multiplier value: ({difficultyCurveValue} + {perfModifier}) * {difficultyManager.GetDamageCurveMultiplier()} + 1 = {GameData.Instance.getDamageDifficultyMultiplier()}",
            $"Perf. sector index {difficultyData.CurrentSectorIndex}, avg performance {difficultyData.CurrentSectorAveragePerformance}, attempts {difficultyData.CurrentSectorMissionAttempts}",
            $"Perf. difficulty modifier {perfModifier}"
        };
    }

    public void OnGUI()
    {
        GUI.color = Color.gray;
        // The grey panel starts at half the padding and spans chart plus padding, leaving a
        // half-padding border around the chart.
        GUI.DrawTexture(new Rect(padding / 2, chartSize + padding), Texture2D.whiteTexture);

        // Spacing needs at least two points and a curve whose min and max differ; otherwise the
        // step sizes are not finite.
        var horizontalStepSize = chartSize.x / (difficultyCurve.Length - 1);
        var verticalStepSize = chartSize.y / (curveMaxValue - curveMinValue);

        // Grid lines fall on each whole value in range. With min 1.3 and max 3.8, lines sit at 2
        // and 3, the first one 0.7 steps above the chart bottom.
        var lowGridThreshold = (int)Mathf.Ceil(curveMinValue);
        var highGridThreshold = (int)Mathf.Floor(curveMaxValue);
        var baseHeight = chartSize.y - (lowGridThreshold - curveMinValue) * verticalStepSize;

        GUI.color = new Color(0.4f, 0.4f, 0.4f);
        for (int i = 0; i <= highGridThreshold - lowGridThreshold; i++)
        {
            GUI.DrawTexture(new Rect(padding + new Vector2(0, baseHeight - verticalStepSize * i), new Vector2(chartSize.x, 5 * screenScale)), Texture2D.whiteTexture);
        }

        var dots = new Vector2[difficultyCurve.Length];
        for (int i = 0; i < difficultyCurve.Length; i++)
        {
            // Y is measured down from the top of the chart because GUI y grows downward, so larger
            // values sit higher on screen.
            dots[i] = padding + new Vector2(i * horizontalStepSize, chartSize.y - (difficultyCurve[i] - curveMinValue) * verticalStepSize) - dotSize / 2;
        }

        GUI.color = Color.red;
        // The red marker is drawn only when the target is not below the starting level.
        if (targetLevel - startingLevel >= 0)
        {
            GUI.DrawTexture(new Rect(dots[targetLevel - startingLevel] - dotSize*2, dotSize * 4), Texture2D.whiteTexture);
        }

        GUI.color = Color.white;
        for (int i = 0; i < difficultyCurve.Length - 1; i++)
        {
            if (difficultyCurve[i] < difficultyCurve[i + 1])
            {
                // Only rising segments get filler dots, 50 per unit of rise; a rise from 1.0 to
                // 1.5 gives 25.
                var separators = (int)((difficultyCurve[i + 1] - difficultyCurve[i]) * 50);
                for (int j = 0; j < separators; j++)
                {
                    // Dividing by separators + 1 keeps every filler dot strictly between the two
                    // endpoints.
                    Vector2 sep = Vector2.Lerp(dots[i], dots[i + 1], ((float)j + 1) / (separators + 1));
                    GUI.DrawTexture(new Rect(sep, dotSize / 2), Texture2D.whiteTexture);
                }
            }
        }

        textStyle.alignment = TextAnchor.MiddleCenter;

        // Each point shows its level number inside the dot and its value, to two decimals, 60
        // scaled pixels above.
        for (int i = 0; i < difficultyCurve.Length; i++)
        {
            var center = dots[i];
            GUI.DrawTexture(new Rect(center - dotSize, dotSize * 2), Texture2D.whiteTexture);
            GUI.Label(new Rect(center - dotSize, dotSize * 2), (startingLevel + i).ToString(), textStyle);
            GUI.Label(new Rect(center - dotSize - new Vector2(0, 60) * screenScale, dotSize * 2), difficultyCurve[i].ToString("0.00"), textStyle);
        }

        textStyle.alignment = TextAnchor.MiddleLeft;

        for (int i = 0; i < infos.Length; i++)
        {
            // Info lines stack 40 scaled pixels apart, starting at the top-left padding.
            GUI.Label(new Rect(padding + new Vector2(0, i * 40) * screenScale, new Vector2(400, 20) * screenScale), infos[i], textStyle);
        }
    }
}
