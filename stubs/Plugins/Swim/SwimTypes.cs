// Stand-in for the Swim social SDK's data side (the part not vendored in src/Swim/Social): enums,
// settings, the SC* data records and DataArray<T>, which in the SDK wrap native memory behind an
// IntPtr. Here an IntPtr is a key into NativeHandles (a table of managed objects handed out by the
// in-process server stand-in, see SwimStandIn.cs); IntPtr.Zero is an empty array / empty record.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Swim.Social.Internal;

namespace Swim.Social
{
    // States in order: every state at or after CheckedIn counts as checked in (SocialSDK.IsCheckedIn).
    public enum EConnectionState { Disconnected, WaitingForManualReconnect, Connecting, Connected, CheckingIn, CheckedIn }
    public enum ESocialEvent { CheckInComplete, CheckInFailed, CheckOutComplete }
    public enum ESCLogLevel { None }
    public enum EErrorType { None }
    public enum LoginType { Initial, ContinueWithLocalProfile, ContinueWithRemoteProfile }

    public static class SWIMLogger
    {
        public static void Log(string message) { UnityEngine.Debug.Log("[SWIM] " + message); }
    }

    public abstract class SCData : IDisposable
    {
        internal SCData Copy() { return (SCData)MemberwiseClone(); }
        public void Dispose() { }
    }

    public class SCNetworkData : SCData
    {
        public byte NetworkType { get; set; }
        public string NetworkId { get; set; }
    }

    public class SCPlayerData : SCData
    {
        public SCPlayerData() { }
        public SCPlayerData(IntPtr p)
        {
            var s = NativeHandles.Take<SCPlayerData>(p);
            if (s != null) { AccountId = s.AccountId; UserName = s.UserName; }
        }
        public uint AccountId { get; set; }
        public string UserName { get; set; }
    }

    public class SCAddScoreData : SCData
    {
        public string Leaderboard { get; set; }
        public long Score { get; set; }
    }

    public class SCPackageData : SCData
    {
        public uint AccountId { get; set; }
        public string Package { get; set; }
    }

    public class SCMessage : SCData
    {
        public SCMessage() { }
        public SCMessage(IntPtr p)
        {
            var s = NativeHandles.Take<SCMessage>(p);
            if (s != null) { MessageId = s.MessageId; Label = s.Label; Body = s.Body; IsDurable = s.IsDurable; }
        }
        public uint MessageId { get; set; }
        public string Label { get; set; }
        public string Body { get; set; }
        public bool IsDurable { get; set; }
    }

    public class DataArray<T> : IDisposable where T : SCData
    {
        readonly List<T> m_Items;

        public DataArray(IntPtr p)
        {
            var items = NativeHandles.Take<List<T>>(p);
            m_Items = items != null ? new List<T>(items) : new List<T>();
        }
        public DataArray(params T[] items) { m_Items = new List<T>(items); }

        public int Length { get { return m_Items.Count; } }
        public T GetArrayElementCopy(int index) { return (T)m_Items[index].Copy(); }
        internal List<T> Items { get { return m_Items; } }
        public void Dispose() { }
    }

    public class SDKSettingsData : IDisposable
    {
        public string UDID;
        public string ServerAddress;
        public int AppId;
        public string GameVersion;
        public int ServerPort;
        public string BlowFishKey;
        public string BlowFishPassword;
        public string ServerCAPath;
        public string NetworkIdUsedForAutoCheckin;
        public byte NetworkTypeUsedForAutoCheckin;

        public static SDKSettingsData Construct() { return new SDKSettingsData(); }
        // The SDK moves its CA file where the native side reads it; nothing is encrypted or sent here.
        public void AdjustCertificatePath() { }
        public void Dispose() { }
        internal SDKSettingsData Copy() { return (SDKSettingsData)MemberwiseClone(); }
    }

    [Serializable]
    public class ConfigurableSDKSettings
    {
        public int AppId;
        public string ServerAddress = string.Empty;
        public int ServerPort;
        public string GameVersion = string.Empty;

        public void FillSDKSettingsData(SDKSettingsData data)
        {
            data.AppId = AppId;
            data.ServerAddress = ServerAddress;
            data.ServerPort = ServerPort;
            data.GameVersion = GameVersion;
        }
    }
}

namespace Swim.Social.Internal
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }

    // What the SDK's IntPtrs point at: managed objects under a number. The managed wrapper made from a
    // pointer (DataArray, SCPlayerData, SCMessage) copies the object and takes it out of the table.
    public static class NativeHandles
    {
        static readonly Dictionary<long, object> s_Objects = new Dictionary<long, object>();
        static long s_Next;

        public static IntPtr Put(object o)
        {
            if (o == null) return IntPtr.Zero;
            s_Objects[++s_Next] = o;
            return new IntPtr(s_Next);
        }
        public static T Take<T>(IntPtr p) where T : class
        {
            object o;
            if (p == IntPtr.Zero || !s_Objects.TryGetValue(p.ToInt64(), out o)) return null;
            s_Objects.Remove(p.ToInt64());
            return o as T;
        }
        public static void Free(IntPtr p) { s_Objects.Remove(p.ToInt64()); }
        public static void Clear() { s_Objects.Clear(); }
    }
}

namespace Swim
{
    // The vendored files in namespace Swim.Social call Debug and Utils without importing UnityEngine;
    // these are found through the enclosing namespace Swim (before any file's usings), so they never
    // clash with UnityEngine.Debug or the game's own Utils in files outside Swim.
    public static class Debug
    {
        public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
        public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
    }

    public static class Utils
    {
        public static string NotNullString(string s) { return s ?? string.Empty; }
        public static T DeserializeData<T>(string data) where T : class
        {
            return string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<T>(data);
        }
    }
}

// Namespaces that src/ names only in using lines; a type is needed for a namespace to exist.
namespace Swim.Logging { internal static class NamespacePlaceholder { } }
namespace Swim.Connection { internal static class NamespacePlaceholder { } }
namespace Swim.Updater { internal static class NamespacePlaceholder { } }
namespace Swim.GameScreen { internal static class NamespacePlaceholder { } }
namespace Swim.EventArchetype { internal static class NamespacePlaceholder { } }
