using System;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Evrera.Net;
using Facebook.Unity;

/// <summary>
/// Wraps the Facebook SDK for the windows: start-up, login, the user's friend list handed on as a
/// model (id, picUrl, friend), the app invite and the address of a profile picture.
/// </summary>
public class FBManager : BaseSingleton<FBManager>
{
    private static readonly List<string> _permissions = new List<string>() { "public_profile", "user_friends" };

    /// <summary>
    /// onInit runs once the SDK is ready, at once when it already is.
    /// </summary>
    public void Init(Action onInit)
    {
        if (FB.IsInitialized)
        {
            if (onInit != null)
                onInit();
            return;
        }

        FB.Init(() =>
        {
            if (onInit != null)
                onInit();
        });
    }

    public void LoginFB(FacebookDelegate<ILoginResult> onResult)
    {
        FB.LogInWithReadPermissions(_permissions, onResult);
    }

    /// <summary>
    /// friend holds the friends' ids joined by commas. On an error it only logs, and onFriends is
    /// not called.
    /// </summary>
    public void GetMyFriendList(FBEvent onFriends)
    {
        FB.API("/me?fields=id,friends", HttpMethod.GET, (IGraphResult res) =>
        {
            if (!string.IsNullOrEmpty(res.Error))
            {
                MonoConsole.log("facebook friends err : " + res.Error);
                return;
            }

            string id = res.ResultDictionary["id"].ToString();
            List<string> friendIds = new List<string>();
            object friends;
            if (res.ResultDictionary.TryGetValue("friends", out friends))
            {
                IDictionary<string, object> page = friends as IDictionary<string, object>;
                object data;
                if (page != null && page.TryGetValue("data", out data) && data is IEnumerable<object>)
                {
                    foreach (object friend in (IEnumerable<object>)data)
                    {
                        IDictionary<string, object> f = friend as IDictionary<string, object>;
                        if (f != null && f.ContainsKey("id"))
                            friendIds.Add(f["id"].ToString());
                    }
                }
            }

            BaseModel m = new BaseModel();
            m["id"] = id;
            m["picUrl"] = GetPictureURL(id);
            m["friend"] = string.Join(",", friendIds.ToArray());
            if (onFriends != null)
                onFriends(m);
        });
    }

    public void FacebookInvite(string message, string title)
    {
        FB.AppRequest(message, title: title, callback: (IAppRequestResult res) =>
        {
            if (!string.IsNullOrEmpty(res.Error))
                MonoConsole.log("facebook invite err : " + res.Error);
        });
    }

    public string GetPictureURL(string facebookId)
    {
        return "https://graph.facebook.com/" + facebookId + "/picture?type=square";
    }
}
