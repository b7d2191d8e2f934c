// A row of the watcher beam table: the warning, spread, sweep and close timings and the shape of one beam.
using TabTale;

public class WatcherBeamConfigData : IConfigData
{
    public string id;
    public float warningTime;
    public int numberOfBlinks;
    public float spreadTime;
    public float spreadToSweepDelay;
    public bool picksRandomTable;
    public float startAngle;
    public float sweepAngle;
    public float sweepTime;
    public int numberOfSweeps;
    public float delayBetweenSweeps;
    public float beamCloseDelay;
    public float closeTime;
    public float lengthParam;
    public float widthParam;

    public string GetId()
    {
        return id;
    }
}
