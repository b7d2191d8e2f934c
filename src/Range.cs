// A span of values read from the level tables, e.g. a patron's time before leaving; both ends included.
public class Range
{
    public float min;
    public float max;

    public Range()
    {
    }

    public Range(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    /// <summary>
    /// A random value between min and max.
    /// </summary>
    public float GetRandom()
    {
        return UnityEngine.Random.Range(min, max);
    }
}
