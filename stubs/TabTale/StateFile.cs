// Replacement for the publisher SDK's state storage: each state model keeps its state in one JSON file in
// the data folder (Application.persistentDataPath), read on first use and written on every change.
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace TabTale
{
    public static class StateFile
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static T Load<T>(string name) where T : new()
        {
            string path = Path.Combine(Application.persistentDataPath, name);
            if (!File.Exists(path))
            {
                return new T();
            }
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) ?? new T();
        }

        public static void Save<T>(string name, T state)
        {
            string path = Path.Combine(Application.persistentDataPath, name);
            File.WriteAllText(path, JsonSerializer.Serialize(state, Options));
        }
    }
}
