// Stand-in for Code Stage's Advanced FPS Counter (CodeStage.AdvancedFPSCounter): counts frames per
// second from Time.unscaledDeltaTime (nothing is drawn) and answers the median of the recorded
// values.
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode { Disabled, Background, Normal }

    public class DeviceInfoCounterData { public bool Enabled { get; set; } }

    public class FPSCounterData { public bool Render { get; set; } = true; }

    public class AFPSCounter : MonoBehaviour
    {
        private const int MaxSamples = 10000;

        public static AFPSCounter Instance { get; private set; }

        public OperationMode OperationMode { get; set; } = OperationMode.Normal;
        public DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();
        /// <summary>
        /// Render starts true, but this stub never draws anything, unlike the real counter's
        /// on-screen display; AutoScale and deviceInfoCounter change nothing here either.
        /// </summary>
        public FPSCounterData fpsCounter = new FPSCounterData();
        public bool AutoScale { get; set; }

        private readonly List<float> samples = new List<float>();

        public static AFPSCounter AddToScene(bool keepAlive)
        {
            if (Instance) return Instance;
            GameObject holder = new GameObject("Advanced FPS Counter");
            if (keepAlive) DontDestroyOnLoad(holder);
            Instance = holder.AddComponent<AFPSCounter>();
            return Instance;
        }

        private void Awake()
        {
            if (!Instance) Instance = this;
        }

        private void Update()
        {
            if (OperationMode == OperationMode.Disabled || Time.unscaledDeltaTime <= 0f) return;
            if (samples.Count == MaxSamples) samples.RemoveAt(0);
            samples.Add(1f / Time.unscaledDeltaTime);
        }

        public int CountFPSMedian()
        {
            if (samples.Count == 0) return 0;
            List<float> sorted = new List<float>(samples);
            sorted.Sort();
            int middle = sorted.Count / 2;
            float median = sorted.Count % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2f;
            return Mathf.RoundToInt(median);
        }
    }
}
