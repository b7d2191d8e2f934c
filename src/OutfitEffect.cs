// One effect of an outfit: more game time (always or in one visual style), or a power-up's spawn chance and duration.
public class OutfitEffect
{
    public enum Effect
    {
        POWER_SPAWN_CHANCE,
        GAME_TIME,
        GAME_TIME_BY_VISUAL_STYLE
    }

    public Effect type;
    /// <summary>The power-up an effect names; null (none named) matches no power-up.</summary>
    public PowerupConfigData.Type? power;
    public float value;
    public string visualStyle;
}
