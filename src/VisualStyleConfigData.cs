// A row of the visual style table: the background and, for each layout item, patron visual, watcher visual and
// food, the prefab variants one is picked from.
using System.Collections.Generic;
using TabTale;

public class VisualStyleConfigData : IConfigData
{
    public string id;
    public string background;
    public Dictionary<string, List<string>> obstaclesToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> touchPositionsToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> decorationToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> patronToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> watcherToChoices = new Dictionary<string, List<string>>();
    public Dictionary<string, List<string>> foodToChoices = new Dictionary<string, List<string>>();
    public List<string> safeZoneChoices = new List<string>();
    public List<string> principaChoices = new List<string>();

    public string GetId()
    {
        return id;
    }
}
