// Replacement for the publisher SDK's social network data: the local player's id and the optional social.json in
// the data folder that stands in for the social network (friends, requests sent to the player, event players).
using System;
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>What social.json may hold: the player's friends, requests sent to the player and other event players.</summary>
    public class SocialFileData
    {
        public List<RelationshipStateData> friends = new List<RelationshipStateData>();
        public List<RequestStateData> requests = new List<RequestStateData>();
        public Dictionary<string, List<LeaderboardPlayerData>> eventPlayers = new Dictionary<string, List<LeaderboardPlayerData>>();
    }

    internal static class SocialDataFolder
    {
        public const string SocialFile = "social.json";

        public static string PlayerId
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("LASAGNA_PLAYER_ID");
                return string.IsNullOrEmpty(id) ? "local-player" : id;
            }
        }

        public static SocialFileData ReadSocialFile()
        {
            SocialFileData data = StateFile.Load<SocialFileData>(SocialFile);
            data.friends = data.friends ?? new List<RelationshipStateData>();
            data.requests = data.requests ?? new List<RequestStateData>();
            data.eventPlayers = data.eventPlayers ?? new Dictionary<string, List<LeaderboardPlayerData>>();
            return data;
        }
    }
}
