// Replacement for the publisher SDK's config models: each model reads its table, one JSON file of rows
// named after the data class (src/Resources/Config/<Data>.json, e.g. LevelConfigData.json).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace TabTale
{
    public interface IConfigData
    {
        string GetId();
    }

    public class ConfigModel<T> where T : class, IConfigData, new()
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private List<T> configs;

        protected List<T> Configs
        {
            get
            {
                if (configs == null)
                {
                    string file = Views.ResourceFile("Config/" + typeof(T).Name);
                    configs = file == null ? new List<T>() : JsonSerializer.Deserialize<List<T>>(File.ReadAllText(file), Options);
                }
                return configs;
            }
        }

        public List<T> GetAllConfigs()
        {
            return Configs;
        }

        public T GetConfig(string id)
        {
            return Configs.FirstOrDefault(c => c.GetId() == id);
        }
    }
}
