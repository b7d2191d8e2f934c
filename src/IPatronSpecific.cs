// The behaviour a patron type (baby, wizard, sleeper, alien) adds on top of the common patron.
public interface IPatronSpecific
{
    void Update();

    /// <summary>
    /// True when the hero may beg from this patron now.
    /// </summary>
    bool CanFeed();

    void FeedingUpdate();

    void EndFeeding(bool feedCycleFinished);

    /// <summary>
    /// True when this patron handles the hero's arrival at its seat itself.
    /// </summary>
    bool OverrideArrival();

    void OnGameplayStarted();

    void OnLevelEnded();

    void OnReviveSuccess();
}
