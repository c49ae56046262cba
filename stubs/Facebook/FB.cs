// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB and the types src/Facebook/Unity
// lacks. Not rebuilt: init succeeds, login answers with one local user ("local", "Player") whose
// friends are those the user names (none unless named), graph calls answer from that user, app
// requests and invites report cancelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.Unity
{
    /// <summary>
    /// Only GET is defined here; the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod
    {
        GET
    }

    public enum AppRequestActionType
    {
        Send
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public class ScoreData
    {
    }

    public static class FB
    {
        public const string LocalUserId = "local";
        public const string LocalUserName = "Player";
        /// <summary>The local user's friends, id to name, as the user names them.</summary>
        public static readonly Dictionary<string, string> Friends = new Dictionary<string, string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(VoidCallback onInitComplete, BoolCallback onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, ResultHandler<ILoginResult> callback)
        {
            // Logging in before Init gives a result with an error here, where the SDK throws when
            // FB is used before FB.Init.
            IsLoggedIn = IsInitialized;
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (IsLoggedIn)
            {
                data["user_id"] = LocalUserId;
                data["granted_permissions"] = string.Join(",", new List<string>(permissions).ToArray());
            }
            if (callback != null)
                callback(new FacebookResult(data, IsLoggedIn ? null : "FB.Init has not been called", false));
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        /// <summary>Answers "me?fields=..." with the fields asked for, and any other path with an empty list.</summary>
        public static void API(string query, HttpMethod method, ResultHandler<IGraphResult> callback)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            // No request is sent: the answer is built here from the local user, where the SDK
            // sends the path to the Graph API.
            if (IsLoggedIn && (query == "me" || query.StartsWith("me?")))
            {
                int at = query.IndexOf("fields=");
                string fields = at < 0 ? "id,name" : query.Substring(at + 7);
                data["id"] = LocalUserId;
                if (fields.Contains("name"))
                    data["name"] = LocalUserName;
                if (fields.Contains("picture"))
                    data["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", string.Empty } } } };
                if (fields.Contains("friends"))
                {
                    List<object> friends = new List<object>();
                    foreach (KeyValuePair<string, string> friend in Friends)
                        friends.Add(new Dictionary<string, object> { { "id", friend.Key }, { "name", friend.Value } });
                    data["friends"] = new Dictionary<string, object> { { "data", friends }, { "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } };
                }
            }
            else if (IsLoggedIn)
                data["data"] = new List<object>();
            if (callback != null)
                callback(new FacebookResult(data, IsLoggedIn ? null : "Not logged in", false));
        }

        /// <summary>
        /// Every argument is ignored and the request always reports cancelled, where the SDK shows
        /// the request dialog.
        /// </summary>
        public static void AppRequest(string message, AppRequestActionType actionType, string objectId, IEnumerable<string> to,
            string data, string title, ResultHandler<IAppRequestResult> callback)
        {
            if (callback != null)
                callback(FacebookResult.Cancel());
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, ResultHandler<IAppInviteResult> callback)
            {
                if (callback != null)
                    callback(FacebookResult.Cancel());
            }
        }
    }

    class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public FacebookResult(Dictionary<string, object> data, string error, bool cancelled)
        {
            ResultData = data;
            ErrorText = error;
            IsCancelled = cancelled;
            RawText = error == null ? Write(new StringBuilder(), data).ToString() : null;
        }

        public static FacebookResult Cancel()
        {
            return new FacebookResult(new Dictionary<string, object> { { "cancelled", true } }, null, true);
        }

        public string ErrorText { get; private set; }
        public string RawText { get; private set; }
        public bool IsCancelled { get; private set; }
        public IDictionary<string, object> ResultData { get; private set; }

        public override string ToString()
        {
            return string.Format("error: {0}, cancelled: {1}, raw: {2}", ErrorText, IsCancelled, RawText);
        }

        static StringBuilder Write(StringBuilder sb, object value)
        {
            if (value is string)
            {
                sb.Append('"');
                foreach (char c in (string)value)
                {
                    if (c == '"' || c == '\\')
                        sb.Append('\\').Append(c);
                    else if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                }
                return sb.Append('"');
            }
            if (value is bool)
                return sb.Append((bool)value ? "true" : "false");
            if (value is IDictionary<string, object>)
            {
                string sep = "{";
                foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
                {
                    Write(sb.Append(sep), pair.Key).Append(':');
                    Write(sb, pair.Value);
                    sep = ",";
                }
                return sb.Append(sep == "{" ? "{}" : "}");
            }
            if (value is IList)
            {
                sb.Append('[');
                IList list = (IList)value;
                for (int i = 0; i < list.Count; i++)
                    Write(i == 0 ? sb : sb.Append(','), list[i]);
                return sb.Append(']');
            }
            return sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
