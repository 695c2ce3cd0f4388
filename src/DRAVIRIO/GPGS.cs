/*
 * Sets up Google Play Games on Awake, asking for email, an ID token and a server auth code, with
 * empty invitation and match handlers. The class then wraps sign-in, achievement progress,
 * leaderboard scores and the built-in UIs. Activate must run before the other methods use
 * PlayGamesPlatform.Instance.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace DRAVIRIO
{
    public class GPGS : MonoBehaviour
    {
        protected void Awake()
        {

            var config = new PlayGamesClientConfiguration.Builder()
                 .WithInvitationDelegate((Invitation invitation, bool shouldAutoAccept) =>
                 {
                 })
                 .WithMatchDelegate((TurnBasedMatch match, bool shouldAutoLaunch) =>
                 {
                 })
                 .RequestEmail()
                 .RequestServerAuthCode(false)
                 .RequestIdToken()
                 .Build();


            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

        }

        public void Login(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback);
        }
        
        public bool IsAuthenticate()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public void SendAchievement(string achievement_id, double progress)
        {   
            // Once an achievement is marked complete locally, it is never reported again. The mark
            // is set only after a successful report at 100 progress or more, so partial or failed
            // reports are sent again on the next call.
            if(PlayerPrefs.HasKey(achievement_id + "_complete"))
            {
                return;
            }

            PlayGamesPlatform.Instance.ReportProgress(achievement_id,progress,(bool success) => 
            {
                if (success && progress>=100.0)
				{
                    PlayerPrefs.SetInt(achievement_id + "_complete", 1);
                }   
            });
        }

        public void SendLeaderboard(long score, string board_id)
        {
            // The callback ignores the result, so a failed score report is neither retried nor
            // recorded.
            PlayGamesPlatform.Instance.ReportScore(score, board_id, (bool success) => 
            {
            });
        }

        public void ShowAchievement()
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }

        public void ShowLeaderboard()
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
    }
}
