// A row of the power-up table: one power's duration and spawn weight for each level (index = level number - 1).
using System.Collections.Generic;
using TabTale;

public class PowerupConfigData : IConfigData
{
    public enum Type
    {
        LASAGNA,
        INVISIBILITY,
        POOKIE,
        TIMEFREEZE,
        TOM,
        ODIE
    }

    public Type type;
    public List<float> durations = new List<float>();
    public List<float> weights = new List<float>();

    /// <summary>
    /// Rows are looked up by their type's name.
    /// </summary>
    public string GetId()
    {
        return type.ToString();
    }
}
