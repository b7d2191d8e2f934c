// Replacement for the publisher SDK's event table (src/Resources/Config/EventConfigData.json): each timed event's
// name, period (startTime to endTime, on the machine's clock), level range, banner assets, texts and prizes.
using System;
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>A prize: for a rank prize, value is the worst rank that wins it; for a progression prize, the score to reach.</summary>
    public class EventPrizeData
    {
        public int value;
        public GameElementData prize;
    }

    public class EventConfigData : IConfigData
    {
        public string id;
        public string name;
        public DateTime startTime;
        public DateTime endTime;
        /// <summary>The lowest and the highest level index (exclusive) an event level is picked from, as text.</summary>
        public List<string> levels = new List<string>();
        public List<AssetData> assets = new List<AssetData>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<EventPrizeData> rankPrizes = new List<EventPrizeData>();
        public List<EventPrizeData> progressionPrizes = new List<EventPrizeData>();

        public string GetId()
        {
            return id;
        }
    }

    /// <summary>Each getter returns a new list, which callers may sort.</summary>
    public class EventConfigModel : ConfigModel<EventConfigData>
    {
        public string GetName(string id)
        {
            EventConfigData config = GetConfig(id);
            return config == null ? "" : config.name;
        }

        public List<string> GetLevels(string id)
        {
            EventConfigData config = GetConfig(id);
            return config == null ? new List<string>() : new List<string>(config.levels);
        }

        public List<AssetData> GetAssets(string id)
        {
            EventConfigData config = GetConfig(id);
            return config == null ? new List<AssetData>() : new List<AssetData>(config.assets);
        }

        public List<EventPrizeData> GetRankPrizes(string id)
        {
            EventConfigData config = GetConfig(id);
            return config == null ? new List<EventPrizeData>() : new List<EventPrizeData>(config.rankPrizes);
        }

        public List<EventPrizeData> GetProgressionPrizes(string id)
        {
            EventConfigData config = GetConfig(id);
            return config == null ? new List<EventPrizeData>() : new List<EventPrizeData>(config.progressionPrizes);
        }
    }
}
