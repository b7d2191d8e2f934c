// A row of the level table: game mode, timer, star scores, layout and visual style, patrons, watcher, principal,
// power-ups, food and tutorial of one level.
using System.Collections.Generic;
using Assets.Scripts.Lasagna.Infrastructure;
using TabTale;

public class LevelConfigData : IConfigData
{
    public string id;
    public GameDefinitions.GameModes gameMode;
    public float timer;
    public int oneStarScore;
    public int twoStarsScore;
    public int threeStarsScore;
    public string layout;
    public string visualStyle;
    public string watcher;
    public List<PatronDescription> patrons = new List<PatronDescription>();
    public LocatorDescription safeZoneDescription;
    public List<string> foodList = new List<string>();
    public float hungerDecreasePerMeal;
    public int maxPatronsBlinking;
    public Range patronDisappearanceStartTime = new Range();
    public Range patronTimeBetweenDisappearances = new Range();

    /// <summary>
    /// Ranges of time before the watcher's beam appears, each with its weight.
    /// </summary>
    public List<Pair<Range, int>> beamAppearTimes = new List<Pair<Range, int>>();
    public Range principalFirstAppearance = new Range();
    public Range principalAppearInterval = new Range();
    public int principalMaxAppearances;
    public float powerupChance;
    public float powerupIntervalMin;
    public float powerupIntervalMax;
    public TutorialLevel.TutorialLevelType tutorialType;
    public List<TutorialLevel.TutorialStep> tutorialSteps = new List<TutorialLevel.TutorialStep>();

    public string GetId()
    {
        return id;
    }
}
