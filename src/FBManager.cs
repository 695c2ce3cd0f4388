/*
 * Facebook sign-in for the login screen and the avatars of Facebook users. Login saves the signed-in
 * id as LOGIN_ID, hands the avatar to Login and logs in to the game server as "fb" with the first
 * name; a cancelled sign-in does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : MonoBehaviour
{
    public void Init()
    {
        FB.Init();
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (ILoginResult result) =>
        {
            if (result.Cancelled || !FB.IsLoggedIn)
            {
                return;
            }
            string id = AccessToken.CurrentAccessToken.UserId;
            PlayerPrefs.SetString("LOGIN_ID", id);
            RequestAvatar(id, global::Login.UpdateAvatar);
            FB.API("/me?fields=first_name", HttpMethod.GET, (IGraphResult me) =>
            {
                global::Login.DoLogin("fb", id, me.ResultDictionary["first_name"] as string);
            });
        });
    }

    public void RequestAvatar(string id, Action<Texture2D> callback)
    {
        FB.API("/" + id + "/picture?type=large", HttpMethod.GET, (IGraphResult result) =>
        {
            callback(result.Texture);
        });
    }
}
