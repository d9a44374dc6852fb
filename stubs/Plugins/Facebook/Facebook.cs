// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity). Nothing goes over the network:
// FB.Init succeeds at once, a login signs in a LOCAL user whose id and name come from the environment
// variables FB_STANDIN_USER_ID and FB_STANDIN_USER_NAME (defaults "local-user" and "Local Player"),
// and graph calls on "/me" answer from that user. The login is remembered in
// persistentDataPath/facebook_standin.txt, so it survives a restart (FB.Init restores it) as the
// real SDK's access token does. Callbacks are invoked at once.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IAccessTokenRefreshResult : IResult { }
    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    class StandInResult : ILoginResult, IAccessTokenRefreshResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
    }

    public static class FB
    {
        static bool s_Initialized;
        static string SavePath => Path.Combine(Application.persistentDataPath, "facebook_standin.txt");

        static FB() { UnityEngine.StandIn.Engine.OnReset += () => { s_Initialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static bool IsInitialized => s_Initialized;
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static string UserId => Setting("FB_STANDIN_USER_ID", "local-user");
        static string UserName => Setting("FB_STANDIN_USER_NAME", "Local Player");
        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            s_Initialized = true;
            AccessToken.CurrentAccessToken = File.Exists(SavePath) ? MakeToken(File.ReadAllText(SavePath).Trim()) : null;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { Debug.Log("Facebook stand-in: ActivateApp"); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = MakeToken(UserId);
            File.WriteAllText(SavePath, UserId);
            Debug.Log("Facebook stand-in: logged in as " + UserId + " (" + UserName + ")");
            callback?.Invoke(TokenResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            if (File.Exists(SavePath)) File.Delete(SavePath);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new StandInResult();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query == null || !query.TrimStart('/').StartsWith("me")) result.Error = "Graph path not available in the stand-in: " + query;
            else
            {
                result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
                result.ResultDictionary["name"] = UserName;
            }
            callback?.Invoke(result);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                callback?.Invoke(TokenResult());
            }
        }

        static AccessToken MakeToken(string userId)
        {
            if (string.IsNullOrEmpty(userId)) return null;
            return new AccessToken { UserId = userId };
        }

        static StandInResult TokenResult()
        {
            var r = new StandInResult();
            if (!IsLoggedIn) r.Error = "Not logged in";
            return r;
        }
    }

    public static class Utilities
    {
        // As the SDK's: seconds since 1970-01-01 with the DateTime taken as it is (no time-zone change).
        public static long TotalSeconds(this DateTime dateTime)
        {
            return (long)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }
}
