// A row of the watcher table: the watcher's visual and the beams it sweeps normally and when alerted, with weights.
using System.Collections.Generic;
using Assets.Scripts.Lasagna.Infrastructure;
using TabTale;

public class WatcherConfigData : IConfigData
{
    public string id;
    public string visualName;
    public List<WeightedItem> normalBeams = new List<WeightedItem>();
    public List<WeightedItem> alertBeams = new List<WeightedItem>();

    public string GetId()
    {
        return id;
    }
}
