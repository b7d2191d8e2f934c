// A row of the map table: the level ids in map order, the item group each level's gift unlocks and the end screen
// pictures.
using System.Collections.Generic;
using TabTale;

public class MapConfigData : IConfigData
{
    public string id;
    public List<string> levelNames = new List<string>();

    /// <summary>
    /// Level id to the item group its gift box unlocks.
    /// </summary>
    public Dictionary<string, string> unlocks = new Dictionary<string, string>();

    /// <summary>
    /// End screen pictures (sprite names), one picked at random for each way a level ends.
    /// </summary>
    public List<string> threeStarWinsImageNames = new List<string>();
    public List<string> lessThanThreeStarWinsImageNames = new List<string>();
    public List<string> loseOnBustedImageNames = new List<string>();
    public List<string> loseOnTimeOutImageNames = new List<string>();
    public List<string> loseOnAllPatronsLeftImageNames = new List<string>();
    public List<string> loseOnObjectiveFailedImageNames = new List<string>();

    public string GetId()
    {
        return id;
    }
}
