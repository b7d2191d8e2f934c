/// <summary>
/// Pairs a beam configuration with a weight that defaults to 1.
/// </summary>
public class WatcherBeamDescription
{
    public WatcherBeamConfigData config;
    public float weight = 1;
}
