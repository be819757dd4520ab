/*
 * Puts the FB SDK's init and read-permission login behind static calls, each passing its result to
 * an optional callback. The user and the leaderboard are kept in static properties that logging
 * out, or loading while logged out, sets to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    // The game's own Facebook helper over the FB SDK: user, friends' leaderboard and score; stays empty while logged out.
    public class FBUserData
    {
        public int Score { get; set; }
        public Texture2D Picture { get; set; }
    }

    public static class FBHelper
    {
        public static Vector2 DefaultUserPictureSize;
        public static int LeadersMaxCount;

        public static FBUserData User { get; private set; }
        public static List<FBUserData> Leaders { get; private set; }

        public static void Init(Action<bool> onInit)
        {
            // The callback gets FB.IsInitialized as read when the SDK reports that its init has
            // ended; a null callback is allowed.
            FB.Init(() =>
            {
                if (onInit != null)
                    onInit(FB.IsInitialized);
            });
        }

        public static void Login(Action<ILoginResult> callback)
        {
            // Asks only for the public profile and the friends list.
            FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, result =>
            {
                if (callback != null)
                    callback(result);
            });
        }

        public static void Logout()
        {
            FB.LogOut();
            User = null;
            Leaders = null;
        }

        public static void LoadUserData(bool force = true)
        {
            if (!FB.IsLoggedIn)
                User = null;
        }

        public static void LoadLeadersData(Action done = null)
        {
            if (!FB.IsLoggedIn)
                Leaders = null;
            if (done != null)
                done();
        }

        public static void SubmitUserScore()
        {
        }
    }
}
