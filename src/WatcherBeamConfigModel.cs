// The watcher beam table (src/Resources/Config/WatcherBeamConfigData.json).
using TabTale;

/// <summary>
/// Finds one watcher beam's timings and shape by its row id, through the inherited GetConfig
/// lookup.
/// </summary>
public class WatcherBeamConfigModel : ConfigModel<WatcherBeamConfigData>
{
    public WatcherBeamConfigData GetWatcherBeamConfigById(string id)
    {
        return GetConfig(id);
    }
}
