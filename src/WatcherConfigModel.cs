// The watcher table (src/Resources/Config/WatcherConfigData.json).
using TabTale;

public class WatcherConfigModel : ConfigModel<WatcherConfigData>
{
}
