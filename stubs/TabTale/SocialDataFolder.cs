// Replacement for the publisher SDK's local storage of social and game-server state: JSON files in the data
// folder (Application.persistentDataPath), plus the optional social.json that stands in for the social network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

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

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static string PlayerId
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("LASAGNA_PLAYER_ID");
                return string.IsNullOrEmpty(id) ? "local-player" : id;
            }
        }

        public static T Load<T>(string fileName) where T : class, new()
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            if (!File.Exists(path))
            {
                return new T();
            }
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), options) ?? new T();
        }

        public static void Save<T>(string fileName, T value)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), JsonSerializer.Serialize(value, options));
        }

        public static SocialFileData ReadSocialFile()
        {
            SocialFileData data = Load<SocialFileData>(SocialFile);
            data.friends = data.friends ?? new List<RelationshipStateData>();
            data.requests = data.requests ?? new List<RequestStateData>();
            data.eventPlayers = data.eventPlayers ?? new Dictionary<string, List<LeaderboardPlayerData>>();
            return data;
        }
    }
}
