// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in signs in the account named by
// the environment settings FB_USER_ID and FB_USER_NAME (read at each sign-in) and reports the
// login cancelled when they are unset; the Graph API answers "/me" with that account's id, name
// and first name, and a picture request with a blank texture.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET }

    public interface ILoginResult
    {
        bool Cancelled { get; }
    }

    public interface IGraphResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        internal string UserName;
    }

    public static class FB
    {
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init()
        {
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string id = Environment.GetEnvironmentVariable("FB_USER_ID");
            string name = Environment.GetEnvironmentVariable("FB_USER_NAME");
            bool cancelled = string.IsNullOrEmpty(id) || string.IsNullOrEmpty(name);
            if (!cancelled)
                AccessToken.CurrentAccessToken = new AccessToken { UserId = id, UserName = name };
            callback(new Result { Cancelled = cancelled });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
            string path = query.Split('?')[0];
            AccessToken token = AccessToken.CurrentAccessToken;
            if (path.EndsWith("/picture"))
                result.Texture = new Texture2D(128, 128);
            else if (path == "/me" && token != null)
            {
                result.ResultDictionary["id"] = token.UserId;
                result.ResultDictionary["name"] = token.UserName;
                result.ResultDictionary["first_name"] = token.UserName.Split(' ')[0];
            }
            callback(result);
        }
    }
}
