// Stand-in for the Facebook Unity SDK (sign-in): a local player whose friends come from Engine.DataFolder/facebook.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Keeps one local account in facebook.json, which LocalFacebook.State reads on first use and
    /// reads again whenever Engine.DataFolder points to another file. FB answers sign-in, Graph and
    /// request calls from that account and saves each change at once. Every result reaches its
    /// callback through Engine.NextFrame, so callers only see it after a frame has run.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public enum HttpMethod { GET }

    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    internal class FbResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public IDictionary<string, object> ResultDictionary { get; }
        public string Error { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public AccessToken AccessToken { get; }

        public FbResult(object body, string error = null, bool cancelled = false, AccessToken token = null)
        {
            Error = error; Cancelled = cancelled; AccessToken = token;
            RawResult = JsonSerializer.Serialize(error != null ? new Dictionary<string, object> { ["error"] = error } : body ?? new Dictionary<string, object>());
            ResultDictionary = MiniJSON.Json.Deserialize(RawResult) as Dictionary<string, object>;
        }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public string TokenString { get; }
        public string UserId { get; }
        /// <summary>The logged-in local player's token (kept in facebook.json), or null.</summary>
        public static AccessToken CurrentAccessToken => FB.IsLoggedIn ? new AccessToken(LocalFacebook.State.token, LocalFacebook.State.me.id) : null;
    }

    public class FacebookUser
    {
        public string id, name;
    }

    internal class FacebookState
    {
        public FacebookUser me = new FacebookUser { id = "10000000000001", name = "Local Player" };
        public List<FacebookUser> friends = new List<FacebookUser>();
        public List<FacebookUser> invitable_friends = new List<FacebookUser>();
        public bool loggedIn;
        public string token;
        public List<string> invites = new List<string>();
        public bool loginCancels;   // set by a test to make the next logins be cancelled
    }

    /// <summary>The local Facebook account (facebook.json in the data folder), read by the PlayFab stand-in.</summary>
    public static class LocalFacebook
    {
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        static FacebookState state;
        static string statePath;

        internal static string FilePath => Path.Combine(Engine.DataFolder ?? ".", "facebook.json");

        internal static FacebookState State
        {
            get
            {
                if (statePath == FilePath) return state;
                statePath = FilePath;
                state = File.Exists(statePath) ? JsonSerializer.Deserialize<FacebookState>(File.ReadAllText(statePath), Opts) : null;
                if (state == null) { state = new FacebookState(); Save(); }
                return state;
            }
        }

        internal static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(statePath)));
            File.WriteAllText(statePath, JsonSerializer.Serialize(state, Opts));
        }

        public static IReadOnlyList<FacebookUser> Friends => State.friends;
    }

    public static class FB
    {
        static string initializedFor;   // data folder file the SDK was initialised for

        public static bool IsInitialized => initializedFor != null && initializedFor == LocalFacebook.FilePath;
        public static bool IsLoggedIn => IsInitialized && LocalFacebook.State.loggedIn && LocalFacebook.State.token != null;

        public static void Init(InitDelegate onInitComplete = null)
        {
            Engine.NextFrame(() =>
            {
                initializedFor = LocalFacebook.FilePath;
                _ = LocalFacebook.State;   // loads facebook.json, writing a fresh one when there is none
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// The body is empty here, while the real SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// Unlike the real SDK, no login dialog appears and the permissions are ignored. A state
        /// with loginCancels set answers as a cancelled login. Any other login succeeds and keeps
        /// any earlier token.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Engine.NextFrame(() =>
            {
                var s = LocalFacebook.State;
                FbResult r;
                if (s.loginCancels) r = new FbResult(null, null, true);
                else
                {
                    s.loggedIn = true;
                    s.token = s.token ?? "EAA" + Guid.NewGuid().ToString("N");
                    LocalFacebook.Save();
                    r = new FbResult(new Dictionary<string, object> { ["access_token"] = s.token, ["user_id"] = s.me.id }, token: new AccessToken(s.token, s.me.id));
                }
                callback?.Invoke(r);
            });
        }

        public static void LogOut()
        {
            var s = LocalFacebook.State;
            s.loggedIn = false;
            s.token = null;
            LocalFacebook.Save();
        }

        static Dictionary<string, object> User(FacebookUser u) => new Dictionary<string, object> { ["id"] = u.id, ["name"] = u.name };

        static Dictionary<string, object> Data(List<FacebookUser> users) => new Dictionary<string, object> { ["data"] = users.Select(User).ToList() };

        /// <summary>Answers "me" (id, name, first_name, last_name) and "me/invitable_friends"; anything else fails.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var s = LocalFacebook.State;
            string path = (query ?? "").Split('?')[0].Trim('/');
            FbResult r;
            if (!IsLoggedIn) r = new FbResult(null, "not logged in");
            else if (path == "me")
            {
                var d = User(s.me);
                string name = s.me.name ?? "";
                int sp = name.IndexOf(' ');
                d["first_name"] = sp < 0 ? name : name.Substring(0, sp);
                d["last_name"] = sp < 0 ? "" : name.Substring(sp + 1);
                r = new FbResult(d);
            }
            else if (path == "me/invitable_friends") r = new FbResult(Data(s.invitable_friends));
            else r = new FbResult(null, "unsupported");
            Engine.NextFrame(() => callback?.Invoke(r));
        }

        /// <summary>Sends the invites to `to` at once (no friend selector: without recipients the request is cancelled).</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var s = LocalFacebook.State;
            var ids = to?.ToList() ?? new List<string>();
            FbResult r;
            if (!IsLoggedIn) r = new FbResult(null, "not logged in");
            else if (ids.Count == 0) r = new FbResult(null, null, true);
            else
            {
                s.invites.AddRange(ids);
                LocalFacebook.Save();
                r = new FbResult(new Dictionary<string, object> { ["request"] = Guid.NewGuid().ToString("N").Substring(0, 15), ["to"] = ids });
            }
            Engine.NextFrame(() => callback?.Invoke(r));
        }
    }
}
