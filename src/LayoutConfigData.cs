// A row of the layout table: where the obstacles, touch areas (seats and the safe zone) and decorations of a room stand.
using System.Collections.Generic;
using Assets.Scripts.Lasagna.Infrastructure;
using TabTale;

public class LayoutConfigData : IConfigData
{
    public string id;
    public List<LocatorDescription> obstacleDescriptions = new List<LocatorDescription>();
    public List<LocatorDescription> touchAreaDescriptions = new List<LocatorDescription>();
    public List<LocatorDescription> decorationDescriptions = new List<LocatorDescription>();

    public string GetId()
    {
        return id;
    }
}
