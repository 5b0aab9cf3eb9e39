// Stand-in for the Facebook SDK for Unity (Facebook.Unity; sign-in service, plain stand-in): FB.Init, login and
// logout, and FB.API answering the Graph reads of /me (the fields the game asks) about the local user named by a
// setting, with no network. The user: the JSON file given by env var EVTATIX_FB_USER, else the game's
// Resources/FacebookUser.json: { "id", "name", "first_name", "last_name", "email"?, "gender"?, "birthday"?,
// "picture"? (url), "friends": [{ "id", "name", "picture"? }], "invitable_friends": [...] }. As the SDK keeps its
// token, a login is kept in <Application.persistentDataPath>/facebook.json until logout, and FB.Init takes it back
// up. Callbacks arrive on a later frame. FB.AppRequest to given friends of the user is answered with its request
// id; without recipients it would open Facebook's request dialog, which the stand-in does not have, so it answers
// cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PluginStandIns;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET is defined here, whereas the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    internal sealed class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }

        internal static FacebookResult Ok(Dictionary<string, object> body)
        {
            return new FacebookResult { ResultDictionary = body, RawResult = Json.Write(body) };
        }

        internal static FacebookResult Fail(string message, int code)
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", code } } }
            };
            return new FacebookResult { Error = message, ResultDictionary = body, RawResult = Json.Write(body) };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }
    }

    public static class Utilities
    {
        // The value under key when there is one of type T; otherwise default(T) and false.
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object raw;
            if (dictionary != null && key != null && dictionary.TryGetValue(key, out raw) && raw is T)
            {
                value = (T)raw;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public static class FB
    {
        static readonly string[] KnownFields = { "id", "name", "first_name", "last_name", "email", "gender", "birthday", "about", "picture", "friends", "invitable_friends" };

        static Dictionary<string, object> _user;   // the signed-in user's entry from the user file
        static int _lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        /// <summary>
        /// onHideUnity is never called here, whereas the SDK calls it when its own interface covers
        /// or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            PluginDriver.Later(() =>
            {
                IsInitialized = true;
                LoadLogin();
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// Here this only writes a console line, whereas the SDK reports an app activation event to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            if (!IsInitialized) { Debug.LogError("FB.ActivateApp: FB.Init() has not been called"); return; }
            Debug.Log("[Facebook] ActivateApp");
        }

        /// <summary>
        /// No login screen appears here: the user from the user file is signed in at once, with
        /// every requested permission granted and none declined. With the SDK, Facebook's login
        /// screen is shown, and the person may cancel it or decline permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> perms = new List<string>(permissions ?? new string[0]);
            PluginDriver.Later(() =>
            {
                FacebookResult result = Login(perms);
                if (callback != null) callback(result);
            });
        }

        static FacebookResult Login(List<string> perms)
        {
            if (!IsInitialized) return FacebookResult.Fail("FB.Init() has not been called", 1);
            string source;
            Dictionary<string, object> user = LoadUser(out source);
            if (user == null) return FacebookResult.Fail("Facebook stand-in: no user file (" + source + ")", 1);
            string id = Str(user, "id");
            if (string.IsNullOrEmpty(id)) return FacebookResult.Fail("Facebook stand-in: the user in " + source + " has no id", 1);
            if (!perms.Contains("public_profile")) perms.Insert(0, "public_profile");
            AccessToken token = new AccessToken(FacebookTokens.Issue(id), id, DateTime.UtcNow.AddDays(60), perms.AsReadOnly());
            AccessToken.CurrentAccessToken = token;
            _user = user;
            Debug.Log("[Facebook] logged in as " + id + " (" + Str(user, "name") + ")");
            Dictionary<string, object> ok = new Dictionary<string, object>
            {
                { "access_token", token.TokenString },
                { "user_id", id },
                { "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
                { "permissions", string.Join(",", perms) },
                { "granted_permissions", new List<object>(perms) },
                { "declined_permissions", new List<object>() }
            };
            File.WriteAllText(LoginFile, Json.Write(ok));
            FacebookResult result = FacebookResult.Ok(ok);
            result.AccessToken = token;
            return result;
        }

        public static void LogOut()
        {
            if (AccessToken.CurrentAccessToken != null) Debug.Log("[Facebook] logged out");
            AccessToken.CurrentAccessToken = null;
            _user = null;
            File.Delete(LoginFile);
        }

        static string LoginFile { get { return Path.Combine(Application.persistentDataPath, "facebook.json"); } }

        // The login kept by the last start, when the user file still holds its user.
        static void LoadLogin()
        {
            if (!File.Exists(LoginFile)) return;
            Dictionary<string, object> login = Json.Parse(File.ReadAllText(LoginFile)) as Dictionary<string, object>;
            string source;
            Dictionary<string, object> user = LoadUser(out source);
            if (user == null || Str(user, "id") != Str(login, "user_id")) return;
            AccessToken.CurrentAccessToken = new AccessToken(Str(login, "access_token"), Str(login, "user_id"),
                DateTimeOffset.FromUnixTimeSeconds((long)login["expiration_timestamp"]).UtcDateTime, Str(login, "permissions").Split(','));
            _user = user;
        }

        /// <summary>
        /// Nothing goes over the network here. Only reads of /me with an optional fields parameter
        /// are answered, from the user file, and method and formData are ignored. The SDK sends any
        /// Graph request to Facebook.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            PluginDriver.Later(() =>
            {
                FacebookResult result;
                try { result = Graph(query); }
                catch (FormatException e) { result = FacebookResult.Fail("(#100) " + e.Message, 100); }
                if (callback != null) callback(result);
            });
        }

        /// <summary>
        /// message, filters, excludeIds, maxRecipients and title are ignored here. In the SDK they
        /// shape Facebook's request dialog, which the SDK opens even when recipients are given,
        /// whereas this sends at once.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> recipients = new List<string>(to ?? new string[0]);
            PluginDriver.Later(() =>
            {
                FacebookResult result = Request(message, recipients, data);
                if (callback != null) callback(result);
            });
        }

        static FacebookResult Request(string message, List<string> to, string data)
        {
            if (!IsInitialized) return FacebookResult.Fail("FB.Init() has not been called", 1);
            if (!IsLoggedIn || _user == null) return FacebookResult.Fail("An active access token must be used to send requests.", 2500);
            if (to.Count == 0)
            {
                Debug.Log("[Facebook] request dialog: the stand-in has none, answered cancelled");
                return new FacebookResult { Cancelled = true, ResultDictionary = new Dictionary<string, object> { { "cancelled", true } }, RawResult = "{\"cancelled\":true}" };
            }
            foreach (string id in to)
            {
                if (!Entries(_user, "friends").Exists(f => Str(f, "id") == id) && !Entries(_user, "invitable_friends").Exists(f => Str(f, "id") == id))
                    return FacebookResult.Fail("(#100) Not a friend of the user: " + id, 100);
            }
            // Request ids here are counted up from 1 for each run of the game, rather than issued
            // by Facebook.
            string requestId = (++_lastRequestId).ToString();
            Debug.Log("[Facebook] app request " + requestId + " (" + data + ") to " + string.Join(", ", to));
            return FacebookResult.Ok(new Dictionary<string, object> { { "request", requestId }, { "to", new List<object>(to) } });
        }

        // ---- Graph reads ----

        static FacebookResult Graph(string query)
        {
            if (!IsInitialized) return FacebookResult.Fail("FB.Init() has not been called", 1);
            if (!IsLoggedIn || _user == null)
                return FacebookResult.Fail("An active access token must be used to query information about the current user.", 2500);

            string path = query ?? "";
            string fields = null;
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                    if (pair.StartsWith("fields=")) fields = Uri.UnescapeDataString(pair.Substring(7));
                path = path.Substring(0, q);
            }
            // The Graph API answers many nodes and edges, but here every path other than /me fails
            // with code 803.
            if (path.Trim('/') != "me") return FacebookResult.Fail("(#803) The stand-in answers /me only: " + path, 803);
            return FacebookResult.Ok(Select(_user, fields, true));
        }

        static bool Granted(string permission)
        {
            foreach (string p in AccessToken.CurrentAccessToken.Permissions) if (p == permission) return true;
            return false;
        }

        // The requested fields of a user entry, shaped as the Graph API answers them.
        static Dictionary<string, object> Select(Dictionary<string, object> entry, string fields, bool isMe)
        {
            Dictionary<string, object> outp = new Dictionary<string, object>();
            List<string> list = SplitTop(string.IsNullOrEmpty(fields) ? "id,name" : fields);
            foreach (string token in list)
            {
                string name; string sub; int limit, width, height;
                ParseField(token, out name, out sub, out limit, out width, out height);
                if (Array.IndexOf(KnownFields, name) < 0)
                    throw new FormatException("Tried accessing nonexisting field (" + name + ")");
                if (name == "friends" || name == "invitable_friends")
                {
                    if (isMe) outp[name] = Edge(name, sub, limit);
                    continue;
                }
                if (!isMe && name != "id" && name != "name" && name != "first_name" && name != "last_name" && name != "picture") continue;
                if (isMe && name == "email" && !Granted("email")) continue;
                if (isMe && name == "birthday" && !Granted("user_birthday")) continue;
                if (name == "picture")
                {
                    string url = Str(entry, "picture");
                    if (url == null) continue;
                    outp[name] = new Dictionary<string, object>
                    {
                        { "data", new Dictionary<string, object> { { "url", url }, { "width", width > 0 ? width : 50 }, { "height", height > 0 ? height : 50 }, { "is_silhouette", false } } }
                    };
                    continue;
                }
                object v;
                if (entry.TryGetValue(name, out v) && v != null) outp[name] = v;
            }
            if (!outp.ContainsKey("id") && entry.ContainsKey("id")) outp["id"] = entry["id"];
            return outp;
        }

        static Dictionary<string, object> Edge(string edge, string fields, int limit)
        {
            List<object> data = new List<object>();
            List<Dictionary<string, object>> all = Entries(_user, edge);
            // Friends (who use the app) need the user_friends permission; invitable friends are a games-only edge.
            if (edge != "friends" || Granted("user_friends"))
                foreach (Dictionary<string, object> f in all)
                {
                    if (limit >= 0 && data.Count >= limit) break;
                    data.Add(Select(f, fields, false));
                }
            // An edge here holds only its data list. The Graph API also adds a paging object, so a
            // limit here cuts the list short with no way to fetch the next page.
            return new Dictionary<string, object> { { "data", data } };
        }

        static void ParseField(string token, out string name, out string sub, out int limit, out int width, out int height)
        {
            sub = null; limit = -1; width = -1; height = -1;
            int i = 0;
            while (i < token.Length && token[i] != '.' && token[i] != '(' && token[i] != '{') i++;
            name = token.Substring(0, i).Trim();
            while (i < token.Length)
            {
                if (token[i] == '{')
                {
                    sub = Balanced(token, ref i, '{', '}');
                    continue;
                }
                if (token[i] != '.') throw new FormatException("Syntax error in field '" + token + "'");
                i++;
                int start = i;
                while (i < token.Length && token[i] != '(') i++;
                string mod = token.Substring(start, i - start);
                string arg = i < token.Length ? Balanced(token, ref i, '(', ')') : "";
                switch (mod)
                {
                    case "fields": sub = arg; break;
                    case "limit": limit = ParseInt(arg); break;
                    case "width": width = ParseInt(arg); break;
                    case "height": height = ParseInt(arg); break;
                    default: throw new FormatException("Unknown modifier '" + mod + "' in field '" + token + "'");
                }
            }
        }

        // The text between the bracket at i and its match; i moves past the match.
        static string Balanced(string s, ref int i, char open, char close)
        {
            int depth = 0, start = i + 1;
            for (; i < s.Length; i++)
            {
                if (s[i] == open) depth++;
                else if (s[i] == close && --depth == 0) { i++; return s.Substring(start, i - 1 - start); }
            }
            throw new FormatException("Unbalanced '" + open + "' in '" + s + "'");
        }

        static List<string> SplitTop(string fields)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                if (i == fields.Length || (fields[i] == ',' && depth == 0))
                {
                    string p = fields.Substring(start, i - start).Trim();
                    if (p.Length > 0) parts.Add(p);
                    start = i + 1;
                }
                else if (fields[i] == '(' || fields[i] == '{') depth++;
                else if (fields[i] == ')' || fields[i] == '}') depth--;
            }
            return parts;
        }

        static int ParseInt(string s)
        {
            int v;
            if (!int.TryParse(s, out v)) throw new FormatException("Not a number: '" + s + "'");
            return v;
        }

        // ---- the user file ----

        static Dictionary<string, object> LoadUser(out string source)
        {
            string path = Environment.GetEnvironmentVariable("EVTATIX_FB_USER");
            string text;
            if (string.IsNullOrEmpty(path))
            {
                source = "Resources/FacebookUser";
                TextAsset shipped = Resources.Load<TextAsset>("FacebookUser");
                text = shipped != null ? shipped.text : null;
            }
            else
            {
                source = path;
                text = File.Exists(path) ? File.ReadAllText(path) : null;
            }
            if (text == null) return null;
            try
            {
                return Json.Parse(text) as Dictionary<string, object>;
            }
            catch (Exception e)
            {
                Debug.LogError("Facebook stand-in: cannot read " + source + ": " + e.Message);
                return null;
            }
        }

        static List<Dictionary<string, object>> Entries(Dictionary<string, object> user, string key)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            object raw;
            if (user != null && user.TryGetValue(key, out raw) && raw is List<object>)
                foreach (object o in (List<object>)raw)
                    if (o is Dictionary<string, object>) list.Add((Dictionary<string, object>)o);
            return list;
        }

        static string Str(Dictionary<string, object> d, string key)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : null;
        }
    }
}
