// Stand-in for the Google Play Games plugin: the client configuration builder (nothing here reads
// the configuration), a platform whose sign-in succeeds and which keeps the achievement progress
// and leaderboard scores reported to it (its UIs print what was kept), the multiplayer types the
// builder's delegates name, and the native video-capture types that GetCaptureCapabilitiesResponse
// wraps (no capture service here: the status is an error and there is no capabilities data).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder WithInvitationDelegate(Action<Invitation, bool> d) { return this; }
            public Builder WithMatchDelegate(Action<TurnBasedMatch, bool> d) { return this; }
            public Builder RequestEmail() { return this; }
            public Builder RequestServerAuthCode(bool force_refresh) { return this; }
            public Builder RequestIdToken() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled { get; set; }

        bool _Authenticated;
        Dictionary<string, double> _Achievements = new Dictionary<string, double>();
        Dictionary<string, long> _Scores = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            _Authenticated = true;
            MonoBehaviour.print("PlayGames: signed in");
            callback(true);
        }

        public bool IsAuthenticated()
        {
            return _Authenticated;
        }

        /// <summary>
        /// This and ReportScore succeed with no sign-in check, even before Authenticate, where the
        /// plugin answers false when not signed in.
        /// </summary>
        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            _Achievements[id] = progress;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            _Scores[board] = score;
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            foreach (KeyValuePair<string, double> a in _Achievements)
                MonoBehaviour.print("PlayGames: achievement " + a.Key + " " + a.Value);
        }

        public void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, long> s in _Scores)
                MonoBehaviour.print("PlayGames: leaderboard " + s.Key + " " + s.Value);
        }
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus
        {
            VALID = 1,
            VALID_BUT_STALE = 2,
            ERROR_INTERNAL = -2,
        }
    }

    public static class VideoManager
    {
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
        }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return CommonErrorStatus.ResponseStatus.ERROR_INTERNAL;
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return IntPtr.Zero;
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>
    /// Neither IDisposable nor a finalizer here, so CallDispose is never run, while the plugin's
    /// holder releases its native pointer through CallDispose when disposed.
    /// </summary>
    public abstract class BaseReferenceHolder
    {
        IntPtr _SelfPointer;

        public BaseReferenceHolder(IntPtr pointer)
        {
            _SelfPointer = pointer;
        }

        protected abstract void CallDispose(HandleRef selfPointer);

        protected HandleRef SelfPtr()
        {
            return new HandleRef(this, _SelfPointer);
        }
    }

    public class NativeVideoCapabilities : BaseReferenceHolder
    {
        NativeVideoCapabilities(IntPtr pointer) : base(pointer)
        {
        }

        protected override void CallDispose(HandleRef selfPointer)
        {
        }

        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer.Equals(IntPtr.Zero) ? null : new NativeVideoCapabilities(pointer);
        }
    }
}
