// Stand-in for the Swim social SDK's native library ("SocialSDKWrapper") and the game's server
// behind it. The server is not rebuilt: this one class keeps the state in-process. No socket is
// opened; Connect goes to this machine whatever address and port it is given. Accounts, the devices
// checked in to them, linked networks (Facebook ids), user names, the uploaded profile package, scores
// and durable messages are kept in a JSON file, so a download after a restart hands back what was
// uploaded:
//   - file: environment variable SWIM_STANDIN_STORE, else persistentDataPath/swim_standin.json
//     (two "devices" share a server by naming the same file);
//   - this device: SWIM_STANDIN_DEVICE_ID, else the settings' UDID, else SystemInfo.deviceUniqueIdentifier.
// Server time is this machine's clock (UTC seconds since 1970). Check-in always succeeds: the device's
// account (made on first check-in), or the account that holds the network id checked in with.
// Callbacks come as the native library's do: from Tick (SocialSDK.Update), i.e. on the next frames of
// the main loop, one step per frame (connect, connected, checking in, checked in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace Swim.Social.Internal
{
    internal static class SwimStandIn
    {
        class NetRec { public byte Type; public string Id; }
        class MsgRec { public uint Id; public string Label; public string Body; }
        class ScoreRec { public string Leaderboard; public long Score; }
        class AccountRec
        {
            public int Id; public string Name = "";
            public List<NetRec> Networks = new List<NetRec>();
            public string Package;
            public List<MsgRec> Messages = new List<MsgRec>();
            public List<ScoreRec> Scores = new List<ScoreRec>();
        }
        class DeviceRec { public string Udid; public int DeviceId; public int AccountId; }
        class Store
        {
            public int NextAccountId = 1; public int NextDeviceId = 1; public uint NextMessageId = 1;
            public List<DeviceRec> Devices = new List<DeviceRec>();
            public List<AccountRec> Accounts = new List<AccountRec>();
            public AccountRec Account(int id) { return Accounts.Find(a => a.Id == id); }
        }

        // Delegates handed over by the managed SDK.
        internal static NativeCoreFunctions.ConnectionStateChangedDelegate OnConnection;
        internal static NativeCoreFunctions.SocialEventDelegate OnSocial;
        internal static NativeMessageFunctions.OnGetMessagesListenerCompleteDelegate OnMessage;

        const byte CarrierId = 4; // ENetworkType.CarrierID: the device itself, not a network account
        static SDKSettingsData s_Settings;
        static EConnectionState s_State;
        static int s_AccountId, s_DeviceId;
        static string s_UserName;
        static byte s_AutoType;
        static string s_AutoId;
        static readonly List<Action> s_Steps = new List<Action>();
        static readonly List<Action> s_AskReplies = new List<Action>();
        static readonly Dictionary<string, IntPtr> s_Strings = new Dictionary<string, IntPtr>();

        static SwimStandIn() { UnityEngine.StandIn.Engine.OnReset += CleanUp; }

        internal static bool IsSetup { get { return s_Settings != null; } }
        internal static EConnectionState State { get { return s_State; } }
        internal static int AccountId { get { return s_AccountId; } }
        internal static int DeviceId { get { return s_DeviceId; } }
        static bool CheckedIn { get { return s_State == EConnectionState.CheckedIn; } }

        static string StorePath
        {
            get { return Env("SWIM_STANDIN_STORE") ?? Path.Combine(Application.persistentDataPath, "swim_standin.json"); }
        }
        static string Udid
        {
            get
            {
                string settingsUdid = s_Settings != null && !string.IsNullOrEmpty(s_Settings.UDID) ? s_Settings.UDID : null;
                return Env("SWIM_STANDIN_DEVICE_ID") ?? settingsUdid ?? SystemInfo.deviceUniqueIdentifier;
            }
        }
        static string Env(string name) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

        static Store Load()
        {
            string path = StorePath;
            return File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
        }
        static void Save(Store store)
        {
            string path = StorePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        // ---- main loop ----
        static void Later(Action step) { s_Steps.Add(step); }
        static void Reply(Action reply) { s_AskReplies.Add(reply); }

        internal static void Tick()
        {
            var steps = s_Steps.ToList(); s_Steps.Clear();
            var replies = s_AskReplies.ToList(); s_AskReplies.Clear();
            for (int i = 0; i < steps.Count; i++)
            {
                // If a game callback throws, the rest of this frame's work waits for the next Tick.
                try { steps[i](); }
                catch { s_Steps.InsertRange(0, steps.Skip(i + 1)); s_AskReplies.InsertRange(0, replies); throw; }
            }
            for (int i = 0; i < replies.Count; i++)
            {
                try { replies[i](); }
                catch { s_AskReplies.InsertRange(0, replies.Skip(i + 1)); throw; }
            }
        }

        internal static void ClearPendingAsks() { s_AskReplies.Clear(); }
        internal static void ClearListeners() { OnMessage = null; }

        internal static void CleanUp()
        {
            s_Steps.Clear(); s_AskReplies.Clear();
            OnConnection = null; OnSocial = null; OnMessage = null;
            s_Settings = null; s_State = EConnectionState.Disconnected;
            s_AccountId = 0; s_DeviceId = 0; s_UserName = null; s_AutoType = 0; s_AutoId = null;
            foreach (var p in s_Strings.Values) Marshal.FreeHGlobal(p);
            s_Strings.Clear();
            NativeHandles.Clear();
        }

        static void SetState(EConnectionState state)
        {
            s_State = state;
            if (OnConnection != null) OnConnection((int)state, string.Empty, 0);
        }
        static void Social(ESocialEvent e)
        {
            if (OnSocial != null) OnSocial((int)e);
        }

        // ---- strings handed out as native char* ----
        internal static IntPtr AnsiString(string slot, string value)
        {
            IntPtr old;
            if (s_Strings.TryGetValue(slot, out old)) { Marshal.FreeHGlobal(old); s_Strings.Remove(slot); }
            if (value == null) return IntPtr.Zero;
            IntPtr p = Marshal.StringToHGlobalAnsi(value);
            s_Strings[slot] = p;
            return p;
        }
        internal static IntPtr UserName() { return AnsiString("username", s_UserName); }

        // ---- connection ----
        internal static void Setup(SDKSettingsData settings)
        {
            s_Settings = settings.Copy();
            s_AutoType = settings.NetworkTypeUsedForAutoCheckin;
            s_AutoId = settings.NetworkIdUsedForAutoCheckin;
        }
        internal static bool ChangeSettings(SDKSettingsData settings) { Setup(settings); return true; }

        internal static void SetupAutoCheckIn(byte type, string id) { s_AutoType = type; s_AutoId = id; }
        internal static void DisableAutoCheckIn() { s_AutoType = 0; s_AutoId = null; }

        internal static void Start(bool checkIn)
        {
            if (!IsSetup) { UnityEngine.Debug.LogError("SocialSDK stand-in: Start before Setup"); return; }
            Later(() =>
            {
                SetState(EConnectionState.Connecting);
                Later(() =>
                {
                    SetState(EConnectionState.Connected);
                    if (checkIn) CheckIn(s_AutoType, s_AutoId, string.Empty);
                });
            });
        }

        internal static void Stop() { Later(() => SetState(EConnectionState.Disconnected)); }
        internal static void ConnectionLost() { Later(() => SetState(EConnectionState.WaitingForManualReconnect)); }

        internal static void CheckIn(byte type, string id, string userName)
        {
            Later(() =>
            {
                if (s_State < EConnectionState.Connected) { Social(ESocialEvent.CheckInFailed); return; }
                SetState(EConnectionState.CheckingIn);
                Later(() => FinishCheckIn(type, id, userName));
            });
        }

        static void FinishCheckIn(byte type, string id, string userName)
        {
            var store = Load();
            string udid = Udid;
            var device = store.Devices.Find(d => d.Udid == udid);
            if (device == null) { device = new DeviceRec { Udid = udid, DeviceId = store.NextDeviceId++ }; store.Devices.Add(device); }

            AccountRec account = null;
            if (type != 0 && type != CarrierId && !string.IsNullOrEmpty(id))
                account = store.Accounts.Find(a => a.Networks.Any(n => n.Type == type && n.Id == id));
            if (account == null) account = store.Account(device.AccountId);
            if (account == null) { account = new AccountRec { Id = store.NextAccountId++ }; store.Accounts.Add(account); }
            if (!string.IsNullOrEmpty(userName)) account.Name = userName;
            device.AccountId = account.Id;
            Save(store);

            s_DeviceId = device.DeviceId;
            s_AccountId = account.Id;
            s_UserName = account.Name;
            SetState(EConnectionState.CheckedIn);
            Social(ESocialEvent.CheckInComplete);
        }

        internal static void CheckOut()
        {
            Later(() =>
            {
                if (!CheckedIn) return;
                SetState(EConnectionState.Connected);
                Social(ESocialEvent.CheckOutComplete);
            });
        }

        internal static IntPtr Networks()
        {
            var list = new List<SCNetworkData>();
            var acc = CheckedIn ? Load().Account(s_AccountId) : null;
            if (acc != null) foreach (var n in acc.Networks) list.Add(new SCNetworkData { NetworkType = n.Type, NetworkId = n.Id });
            return NativeHandles.Put(list);
        }

        // ---- asks: each answers on the next Tick; a device that is not checked in gets a failure ----
        static void WithAccount(Action<Store, AccountRec> work, Action failed)
        {
            Reply(() =>
            {
                var store = CheckedIn ? Load() : null;
                var acc = store != null ? store.Account(s_AccountId) : null;
                if (acc == null) failed(); else work(store, acc);
            });
        }

        static void Call(object data, Action<IntPtr> callback)
        {
            IntPtr p = NativeHandles.Put(data);
            try { callback(p); } finally { NativeHandles.Free(p); }
        }

        static SCPlayerData Player(AccountRec a) { return new SCPlayerData { AccountId = (uint)a.Id, UserName = a.Name }; }

        internal static void AddNetwork(uint askId, byte type, string id, bool forceAdd, bool forceReplace,
            NativeCheckInFunctions.OnAddNetworkCompleteDelegate complete,
            NativeCheckInFunctions.OnAddNetworkFailedDuplicateDelegate duplicate,
            NativeCheckInFunctions.OnAddNetworkFailedConflictDelegate conflict)
        {
            WithAccount((store, me) =>
            {
                var holder = store.Accounts.Find(a => a.Networks.Any(n => n.Type == type && n.Id == id));
                if (holder == me) { complete(askId, string.Empty, true); return; }
                if (holder != null && !forceAdd) { Call(Player(holder), p => conflict(askId, string.Empty, p, false)); return; }
                if (me.Networks.Any(n => n.Type == type) && !forceReplace) { duplicate(askId, string.Empty, type, false); return; }
                if (holder != null) holder.Networks.RemoveAll(n => n.Type == type && n.Id == id);
                me.Networks.RemoveAll(n => n.Type == type);
                me.Networks.Add(new NetRec { Type = type, Id = id });
                Save(store);
                complete(askId, string.Empty, true);
            }, () => complete(askId, string.Empty, false));
        }

        internal static void AddFriends(uint askId, string label, NativeFriendsFunctions.OnAddFriendsCompleteDelegate callback, int[] accountIds)
        {
            WithAccount((store, me) =>
            {
                var found = store.Accounts.Where(a => accountIds.Contains(a.Id)).Select(Player).ToList();
                Call(found, p => callback(askId, label, p, true));
            }, () => callback(askId, label, IntPtr.Zero, false));
        }

        internal static void AddScores(uint askId, string label, NativeScoreAndTournamentFunctions.AddScoreCompleteDelegate callback, DataArray<SCAddScoreData> scores)
        {
            var added = scores.Items.ToList();
            WithAccount((store, me) =>
            {
                foreach (var s in added)
                {
                    var old = me.Scores.Find(x => x.Leaderboard == s.Leaderboard);
                    if (old == null) me.Scores.Add(new ScoreRec { Leaderboard = s.Leaderboard, Score = s.Score });
                    else old.Score = Math.Max(old.Score, s.Score);
                }
                Save(store);
                Call(added, p => callback(askId, label, p, true));
            }, () => callback(askId, label, IntPtr.Zero, false));
        }

        internal static void SetName(uint askId, string name, NativePlayerProfileFunctions.SetNameCompleteDelegate callback)
        {
            WithAccount((store, me) => { me.Name = s_UserName = name ?? string.Empty; Save(store); callback(askId, string.Empty, true); },
                () => callback(askId, string.Empty, false));
        }

        internal static void SendPackage(uint askId, string contents, NativePackageFunctions.SendPackageCompleteDelegate callback)
        {
            WithAccount((store, me) => { me.Package = contents; Save(store); callback(askId, string.Empty, true); },
                () => callback(askId, string.Empty, false));
        }

        internal static void GetPackages(uint askId, int[] accountIds, NativePackageFunctions.GetPackagesCompleteDelegate callback)
        {
            WithAccount((store, me) =>
            {
                var found = store.Accounts.Where(a => accountIds.Contains(a.Id))
                    .Select(a => new SCPackageData { AccountId = (uint)a.Id, Package = a.Package ?? string.Empty }).ToList();
                Call(found, p => callback(askId, string.Empty, p, true));
            }, () => callback(askId, string.Empty, IntPtr.Zero, false));
        }

        internal static void GetMessages(uint askId, NativeMessageFunctions.GetMessagesCompleteDelegate callback)
        {
            WithAccount((store, me) =>
            {
                var list = me.Messages.Select(m => new SCMessage { MessageId = m.Id, Label = m.Label, Body = m.Body, IsDurable = true }).ToList();
                Call(list, p => callback(askId, string.Empty, p, true));
            }, () => callback(askId, string.Empty, IntPtr.Zero, false));
        }

        // No ids: every message of the account.
        internal static void DeleteMessages(uint askId, uint[] messageIds, NativeMessageFunctions.DeleteMessagesCompleteDelegate callback)
        {
            WithAccount((store, me) =>
            {
                me.Messages.RemoveAll(m => messageIds == null || messageIds.Length == 0 || messageIds.Contains(m.Id));
                Save(store);
                callback(askId, string.Empty, true);
            }, () => callback(askId, string.Empty, false));
        }

        // Durable messages are stored for their accounts; a non-durable one only reaches an account
        // that is checked in right now, i.e. this device's (through the messages listener).
        internal static void SendMessages(uint askId, int[] accountIds, List<SCMessage> messages, NativeMessageFunctions.SendMessagesCompleteDelegate callback)
        {
            WithAccount((store, me) =>
            {
                foreach (var acc in store.Accounts.Where(a => accountIds.Contains(a.Id)))
                    foreach (var m in messages)
                    {
                        if (m.IsDurable) acc.Messages.Add(new MsgRec { Id = store.NextMessageId++, Label = m.Label, Body = m.Body });
                        else if (acc.Id == s_AccountId && OnMessage != null)
                        {
                            var live = new SCMessage { Label = m.Label, Body = m.Body, IsDurable = false };
                            Reply(() => { if (OnMessage != null) Call(live, p => OnMessage(string.Empty, p, true)); });
                        }
                    }
                Save(store);
                callback(askId, string.Empty, true);
            }, () => callback(askId, string.Empty, false));
        }

        internal static IntPtr CustomData() { return IntPtr.Zero; }

        internal static ulong Now() { return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }
}
