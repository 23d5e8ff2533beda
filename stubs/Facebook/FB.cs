// Stand-in for the Facebook SDK (FB, FBResult, Facebook.HttpMethod) and Facebook's servers: one account and what it posted, kept in memory; answers arrive on a later engine frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Facebook;
using UnityEngine;

public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }

    /// <summary>
    /// The settings after the app ID are accepted and ignored.
    /// </summary>
    public static void Init(Action onInitComplete, string appId, params object[] ignoredSettings)
    {
        IsInitialized = true;
        EngineLoop.Post(onInitComplete);
    }

    /// <summary>
    /// Logs in when the account grants the permissions asked for.
    /// </summary>
    public static void Login(string scope, Action<FBResult> callback)
    {
        IsLoggedIn = FacebookServer.grantsPermission;
        string granted = JsonSerializer.Serialize(new Dictionary<string, string> { { "granted_scopes", scope } });
        Answer(callback, IsLoggedIn ? granted : null, IsLoggedIn ? null : "The user declined " + scope);
    }

    public static void Logout()
    {
        IsLoggedIn = false;
    }

    /// <summary>
    /// Answers a GET of "/me?fields=..." and a POST of a photo to "me/photos/", or fails while the
    /// network is down.
    /// </summary>
    public static void API(string query, HttpMethod method, Action<FBResult> callback, WWWForm formData = null)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "Not logged in");
        }
        else if (!FacebookServer.online)
        {
            Answer(callback, null, "The network is unreachable");
        }
        else if (method == HttpMethod.GET && query.StartsWith("/me?fields=", StringComparison.Ordinal))
        {
            Dictionary<string, string> account = new Dictionary<string, string> { { "first_name", FacebookServer.firstName } };
            Answer(callback, JsonSerializer.Serialize(query.Substring("/me?fields=".Length).Split(',')
                .Where(account.ContainsKey).ToDictionary(field => field, field => account[field])), null);
        }
        else if (method == HttpMethod.POST && query == "me/photos/" && formData != null)
        {
            byte[] image;
            string message;
            if (!formData.binaryData.TryGetValue("image", out image) || image == null || image.Length == 0)
            {
                Answer(callback, null, "The image is empty");
                return;
            }
            formData.fields.TryGetValue("message", out message);
            Answer(callback, FacebookServer.Keep(FacebookServer.photos, new Post { message = message, image = image }), null);
        }
        else
        {
            Answer(callback, null, "Unknown request " + method + " " + query);
        }
    }

    /// <summary>
    /// Posts a story to the user's feed. The fields after the picture are accepted and ignored.
    /// </summary>
    public static void Feed(string toId, string link, string linkName, string caption, string message, string picture,
        string ignored1, string ignored2, string ignored3, string ignored4, object ignored5, Action<FBResult> callback)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "Not logged in");
            return;
        }
        Post story = new Post { link = link, linkName = linkName, caption = caption, message = message, picture = picture };
        Answer(callback, FacebookServer.Keep(FacebookServer.feed, story), null);
    }

    private static void Answer(Action<FBResult> callback, string text, string error)
    {
        EngineLoop.Post(() => callback(new FBResult(text, error)));
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
    }

    public class Post
    {
        public string id;
        public string message;
        public byte[] image;
        public string link;
        public string linkName;
        public string caption;
        public string picture;
    }

    /// <summary>
    /// The host's part: the one account, and what it posted.
    /// </summary>
    public static class FacebookServer
    {
        public static string firstName;
        public static bool grantsPermission;
        public static bool online = true;
        public static readonly List<Post> photos = new List<Post>();
        public static readonly List<Post> feed = new List<Post>();
        private static int lastId;

        /// <summary>
        /// Keeps the post under a new id and returns the answer that names it.
        /// </summary>
        internal static string Keep(List<Post> posts, Post post)
        {
            post.id = (++lastId).ToString();
            posts.Add(post);
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "id", post.id } });
        }
    }
}
