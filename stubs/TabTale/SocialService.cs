// Stand-in for the publisher SDK's platform social service (Play Services / Game Center): authentication signs in
// the local player at once; scores, leaderboards and achievements are written to the log.
using System;
using UnityEngine;

namespace TabTale
{
    public interface ISocialService
    {
        bool IsAuthenticated { get; }
        event Action<bool> onAuthenticateEvent;
        void Init();
        void Authenticate();
        void SetPlayerScore(string leaderboardId, long score);
        void ShowLeaderboard();
        void ShowAchievements();
    }

    public class SocialService : ISocialService
    {
        public bool IsAuthenticated { get; private set; }

        public event Action<bool> onAuthenticateEvent;

        public void Init()
        {
            Debug.Log("Social service (stand-in): initialized");
        }

        public void Authenticate()
        {
            IsAuthenticated = true;
            Debug.Log("Social service (stand-in): authenticated the local player");
            if (onAuthenticateEvent != null)
            {
                onAuthenticateEvent(true);
            }
        }

        public void SetPlayerScore(string leaderboardId, long score)
        {
            Debug.Log("Social service (stand-in): score " + score + " on leaderboard " + leaderboardId);
        }

        public void ShowLeaderboard()
        {
            Debug.Log("Social service (stand-in): leaderboard shown");
        }

        public void ShowAchievements()
        {
            Debug.Log("Social service (stand-in): achievements shown");
        }
    }
}
