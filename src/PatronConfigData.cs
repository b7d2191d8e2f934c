// A row of the patron table: a patron's type, visual, mood rules, meals, leaving and type-specific timings.
using TabTale;

public class PatronConfigData : IConfigData
{
    public enum Mood
    {
        CALM,
        ANNOYED,
        ANGRY
    }

    /// <summary>
    /// NORMAL patrons have no type-specific behaviour.
    /// </summary>
    public enum Type
    {
        NORMAL,
        BABY,
        WIZARD,
        SLEEPER,
        ALIEN
    }

    public string id;
    public Type type;
    public string visual;
    public Mood initialMood;
    public float mealDuration;
    public int scorePerMeal;
    public bool doublePoints;
    public int numMealsCalmToAnnoyed;
    public int numMealsAnnoyedToAngry;
    public int numMealsTilBlock;
    public float angerCooldown;
    public float blockingDuration;
    public bool canLeave;
    public Range leaveTime = new Range();
    public Range timeToSignal = new Range();
    public float signalDuration;
    public Range timeSpentAsleep = new Range();
    public Range timeSpentAwake = new Range();
    public Range timeSpentInClass = new Range();
    public Range timeSpentInvisible = new Range();

    public string GetId()
    {
        return id;
    }
}
