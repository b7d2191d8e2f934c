/*
 * Per-level runtime state built from a level config. The timer and the three star score thresholds
 * are copied in, and the star, revive and index counters start at zero.
 */
using System.Collections.Generic;
using TabTale;

public class LevelData
{
    public LevelConfigData config;
    
    public float levelTimeLeft;

    public int maxScore = 0;
    public int maxStars = 0;

    public int currentStarIndex = 0;
    public int starsEarned = 0; // actual stars

    public float delayBeforeAnimOutObjectiveMsg = 1.2f;
    public int reviveCounter = 0;
    public int currentTime;

    /// <summary>
    /// Thresholds for one, two and three stars in that order; maxStars is its count, 3, minScore
    /// the first entry and maxScore the last.
    /// </summary>
    public List<int>
        pointsUntilNextStar = new List<int>();
    
    public int minScore = 10;

    public float powerUpTime = 15.0f;

    public LevelData(LevelConfigData config)
    {
        this.config = config;

        levelTimeLeft = config.timer;

        pointsUntilNextStar.Add(config.oneStarScore);
        pointsUntilNextStar.Add(config.twoStarsScore);
        pointsUntilNextStar.Add(config.threeStarsScore);

        maxStars = pointsUntilNextStar.Count;

        minScore = pointsUntilNextStar[0];
        maxScore = pointsUntilNextStar[maxStars - 1];

        currentStarIndex = 0;

        starsEarned = 0;
        
        reviveCounter = 0;

        // Casting truncates the timer, e.g. 45.9 seconds becomes 45.
        currentTime = (int)levelTimeLeft;
    }
}
