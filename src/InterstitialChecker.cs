/*
 * Decides whether an interstitial ad may be shown by comparing the last finished level index from
 * the map state with a threshold read from the injected general parameters.
 */
using UnityEngine;
using TabTale;
using strange;

public class InterstitialChecker
{
    /// <summary>
    /// Play-session counter, raised and reset by callers such as the level loader.
    /// </summary>
    private int _count = 0;
    private int _levelRequirements = 0;
    private int _sessionsBetweenAds = 1;

    [Inject]
    public GeneralParameterConfigModel generalParameters { set; get; }

    [Inject]
    public MapStateModel mapStateModel { set; get; }

    /// <summary>
    /// PostConstruct makes this run after injection, so generalParameters is already set when the
    /// thresholds are read.
    /// </summary>
    [PostConstruct]
    public void Init()
    {
        _count = 0;
        // 0 is passed as the fallback value for the level threshold.
        _levelRequirements = generalParameters.GetInt("interstitialsAfterLevel", 0);
        _sessionsBetweenAds = generalParameters.GetInt("runtimeSessionsBetweenInterstitials", 1);
     }

    public void IncreasePlaySessionCount()
    {
       _count++;
    }

    public void ResetPlaySessionCount()
    {
        _count = 0;
    }

    public bool ShouldDisplayInterstitial()
    {
        int lastFinishdLevelIndex = mapStateModel.IndexOfLastLevelFinish();

        DevDebug.Log("LAST LEVEL : " + lastFinishdLevelIndex.ToString() + ". Play Interstitial if last level > " + _levelRequirements);

        // Shows an ad once the last finished level number reaches the threshold; with the default
        // threshold 0, no level won already qualifies.
        if (lastFinishdLevelIndex >= _levelRequirements)
        {
            return true;
        }

        return false;
    }
}
