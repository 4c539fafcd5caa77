// Stand-in for the Facebook SDK (Facebook.Unity): sign-in without any Facebook server. FB.Init
// succeeds at once; a login succeeds as the one local account below; FB.API("/me...") answers that
// account's id, name, first and last name and picture; a photo posted to "me/photos" is kept in a
// temporary file and answered with a new id, and "<id>/picture" answers that file's address (an error
// for an id it does not hold); sharing, invites, requests, group joins, app links and every other
// graph call answer with an empty success. App events and shares are printed on the console.
// Callbacks are called at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IShareResult : IResult { }

    public interface IAppInviteResult : IResult { }

    public interface IGroupJoinResult : IResult { }

    public interface IAccessTokenRefreshResult : IResult { }

    public interface IAppLinkResult : IResult
    {
        string TargetUrl { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    /// <summary>An answer: the given error (none for a success), not cancelled, the dictionary read from RawResult.</summary>
    internal class Result : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IGroupJoinResult,
        IAccessTokenRefreshResult, IAppLinkResult, IAppRequestResult
    {
        public Result(string rawResult, string error = null)
        {
            RawResult = rawResult;
            Error = error;
            ResultDictionary = MiniJSON.Json.Deserialize(rawResult) as Dictionary<string, object>;
        }

        public string Error { get; private set; }
        public bool Cancelled { get { return false; } }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string TargetUrl { get { return null; } }
        public IEnumerable<string> To { get { return new string[0]; } }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }

    public static class Utilities
    {
        /// <summary>The value under the key as a T; on a miss (or another type) the default of T.</summary>
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public static class FB
    {
        // The one local account of the stand-in. The picture has no address, so nothing is downloaded.
        internal const string UserId = "100000000000001";
        const string Profile = "{\"id\":\"" + UserId + "\",\"name\":\"Local Player\",\"first_name\":\"Local\","
            + "\"last_name\":\"Player\",\"picture\":{\"data\":{\"url\":\"\"}}}";
        const string Empty = "{}";
        // The uploaded photos: id to the file that holds the photo's bytes.
        static readonly Dictionary<string, string> photos = new Dictionary<string, string>();

        public static string AppId { get { return "0"; } }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken(UserId);
            Answer(callback, "{\"user_id\":\"" + UserId + "\"}");
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>"me" (with or without a leading slash and a query) answers the local account; a POST to
        /// "me/photos" keeps the form's file and answers its id; "<id>/picture" answers the kept photo's
        /// address; any other path an empty success.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
        {
            string path = query.Split('?')[0].Trim('/');
            if (method == HttpMethod.POST && path == "me/photos")
            {
                string id = (photos.Count + 1).ToString();
                photos[id] = Path.GetTempFileName();
                File.WriteAllBytes(photos[id], FileOf(formData));
                Answer(callback, "{\"id\":\"" + id + "\"}");
            }
            else if (method == HttpMethod.GET && path.EndsWith("/picture"))
            {
                string id = path.Substring(0, path.Length - "/picture".Length), file;
                if (photos.TryGetValue(id, out file))
                    Answer(callback, "{\"data\":{\"url\":\"" + new Uri(file).AbsoluteUri + "\"}}");
                else
                    Answer(callback, "{\"error\":{\"message\":\"No photo " + id + "\"}}", "No photo " + id);
            }
            else
                Answer(callback, method == HttpMethod.GET && path == "me" ? Profile : Empty);
        }

        /// <summary>The bytes of the first file part of the form's multipart data.</summary>
        static byte[] FileOf(WWWForm form)
        {
            string body = Encoding.Latin1.GetString(form.data);
            string boundary = body.Substring(0, body.IndexOf("\r\n"));
            foreach (string part in body.Split(boundary))
                if (part.Contains("filename="))
                {
                    int start = part.IndexOf("\r\n\r\n") + 4;
                    return Encoding.Latin1.GetBytes(part.Substring(start, part.Length - start - 2));
                }
            return new byte[0];
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB.ShareLink " + contentURL + " \"" + contentTitle + "\" photo " + photoURL);
            Answer(callback, Empty);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, Empty);
        }

        public static void GameGroupJoin(string id, FacebookDelegate<IGroupJoinResult> callback = null)
        {
            Answer(callback, Empty);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Answer(callback, Empty);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB.LogAppEvent " + logEvent + " " + valueToSum + " " + (parameters == null ? "" : string.Join(", ", parameters)));
        }

        static void Answer<T>(FacebookDelegate<T> callback, string rawResult, string error = null) where T : IResult
        {
            if (callback != null)
                callback((T)(IResult)new Result(rawResult, error));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Answer(callback, Empty);
            }

            /// <summary>No deferred link: an empty success without a target URL.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback, Empty);
            }

            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Answer(callback, Empty);
            }
        }
    }
}
