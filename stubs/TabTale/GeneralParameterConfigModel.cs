// Replacement for the publisher SDK's general parameter table (src/Resources/Config/GeneralParameterConfigData.json):
// named values read as int, float or string, with the caller's default when a name is missing or unreadable.
using System.Globalization;

namespace TabTale
{
    public class GeneralParameterConfigData : IConfigData
    {
        public string id = "";
        public string value = "";

        public string GetId()
        {
            return id;
        }
    }

    public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
    {
        public string GetString(string key, string defaultValue = "")
        {
            GeneralParameterConfigData parameter = GetConfig(key);
            return parameter == null ? defaultValue : parameter.value;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int result;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            float result;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }
    }
}
