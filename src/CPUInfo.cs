using UnityEngine;
using System.IO;
using System.Linq;
using System;

/// <summary>
/// SystemInfo file with utilities for getting information about CPU info in unity.
/// </summary>
public static class CPUInfo
{
    public class InfoData
    {
        public int CPUCount;
        public long CPUFreqHz;
    }

    private static InfoData info = null;

    /// <summary>
    /// The cached info about the CPU.
    /// Will populate the field if it is the first time its being accessed.
    /// </summary>
    public static InfoData Info
    {
        get
        {
            if (info == null)
            {
                info = new InfoData();
                // Count is filled before frequency because the Android frequency reader loops over
                // info.CPUCount cores, numbered 0 to CPUCount-1.
                Utils.SequencedTrials(
                    info,
                    GetCPUCountAndroidSpecific,
                    GetCPUCountUnity);

                Utils.SequencedTrials(
                    info,
                    GetCPUFreqAndroidSpecific,
                    GetCPUFreqUnity);
            }
            return info;
        }
    }

    /// <summary>
    /// Makes sure the cpu info is populated.
    /// </summary>
    public static void PrintCPUInfo()
    {
        // Reading Info forces the one-time population.
        InfoData info = Info;
    }

    /// <summary>
    /// Gets cpu count, android specific method.
    /// https://stackoverflow.com/questions/10620730/how-do-you-get-the-number-of-cores-using-net
    /// </summary>
    private static bool GetCPUCountAndroidSpecific(InfoData info)
    {
        string[] fileNames =
            Directory.GetFiles("/sys/devices/system/cpu")
            .Select(x => Path.GetFileNameWithoutExtension(x))
            .ToArray();

        string[] cpuFilenames =
            fileNames
            .Where(x => x.ToLower().StartsWith("cpu"))
            .ToArray();

        int cpuCount = 0;
        for (int i = 0; i < cpuFilenames.Length; ++i)
        {
            string cpuName = cpuFilenames[i];
            // Only names made of "cpu" and an integer count, e.g. cpu0 to cpu7 gives 8; other
            // cpu-prefixed names fail the length check or the parse.
            if (cpuName.Length > 3)
            {
                string cpuNumberInfo = cpuName.Substring(3);
                int cpuNumber = 0;

                if (int.TryParse(cpuNumberInfo, out cpuNumber))
                {
                    cpuCount = cpuCount + 1;
                }
            }
        }
        info.CPUCount = cpuCount;
        // A count of zero is reported as failure.
        if (info.CPUCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets cpu count, unity Method
    /// </summary>
    private static bool GetCPUCountUnity(InfoData info)
    {
        info.CPUCount = SystemInfo.processorCount;
        return true;
    }

    /// <summary>
    /// Gets the CPU freq. Android specific way.
    /// From device specific file.
    /// https://stackoverflow.com/questions/7620930/how-to-get-the-clock-speed-from-cpu-in-android-soc-phone
    /// </summary>
    private static bool GetCPUFreqAndroidSpecific(InfoData info)
    {
        int maxFreqMhz = 0;
        for (int cpuNumber = 0; cpuNumber < info.CPUCount; ++cpuNumber)
        {
            string filepath = string.Format("/sys/devices/system/cpu/cpu{0}/cpufreq/cpuinfo_max_freq", cpuNumber);
            string maxFreqString = File.ReadAllText(filepath).Trim();
            int maxFreqValue = 0;
            if (int.TryParse(maxFreqString, out maxFreqValue))
            {
                // Keeps the highest maximum across cores, since cores may differ in top speed.
                maxFreqMhz = Mathf.Max(maxFreqMhz, maxFreqValue);
            }
        }
        // The file value is treated as kHz; 1000L keeps the product long, e.g. 2841600 becomes
        // 2,841,600,000 Hz, above int range.
        info.CPUFreqHz = maxFreqMhz * 1000L;
        return true;
    }

    /// <summary>
    /// Gets the CPU freq. From Unity call
    /// </summary>
    private static bool GetCPUFreqUnity(InfoData info)
    {
        // processorFrequency is in MHz; casting first avoids int overflow, e.g. 2400 becomes
        // 2,400,000,000 Hz.
        info.CPUFreqHz = ((long)SystemInfo.processorFrequency) * 1000000L;
        return true;
    }
}
