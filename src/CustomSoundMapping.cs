// The game's sounds: each entry lists the sound names (variants) the sound manager picks from.
using System.Collections.Generic;

/// <summary>
/// The game's sounds. Each entry is a public mutable list, so adding a name to an entry gives that
/// sound another variant.
/// </summary>
public class CustomSoundMapping
{
    /// <summary>
    /// The one shared instance that callers read entries from, e.g. Map.MenuTap. Readonly fixes
    /// only the reference; the lists inside it can still be changed, and every user of Map sees
    /// such changes.
    /// </summary>
    public static readonly CustomSoundMapping Map = new CustomSoundMapping();

    /// <summary>
    /// Each list here holds exactly one name, spelled the same as its field. A renamed field
    /// therefore keeps its old sound name unless the string changes too.
    /// </summary>
    public List<string> AlienBeam = new List<string> { "AlienBeam" };
    public List<string> BabyCry = new List<string> { "BabyCry" };
    public List<string> CoinCounterLoop = new List<string> { "CoinCounterLoop" };
    public List<string> CoinPops = new List<string> { "CoinPops" };
    public List<string> FoodSplat = new List<string> { "FoodSplat" };
    public List<string> FreezeTime = new List<string> { "FreezeTime" };
    /// <summary>
    /// GameMusic, MusicMenu, MusicStartScreen and the MusicPowerup entries name music tracks rather
    /// than short effects.
    /// </summary>
    public List<string> GameMusic = new List<string> { "GameMusic" };
    public List<string> GarfieldBeggingLoop = new List<string> { "GarfieldBeggingLoop" };
    public List<string> GarfieldEats = new List<string> { "GarfieldEats" };
    public List<string> GarfieldWalkingLoop = new List<string> { "GarfieldWalkingLoop" };
    public List<string> GiftOpen = new List<string> { "GiftOpen" };
    public List<string> GiftShakeLoop = new List<string> { "GiftShakeLoop" };
    /// <summary>
    /// The Level entries cover how a level ends: busted, the timer warning, and a big or a small
    /// win.
    /// </summary>
    public List<string> LevelBusted = new List<string> { "LevelBusted" };
    public List<string> LevelTimerWarning = new List<string> { "LevelTimerWarning" };
    public List<string> LevelWinBig = new List<string> { "LevelWinBig" };
    public List<string> LevelWinSmall = new List<string> { "LevelWinSmall" };
    public List<string> MapStarsAnimation = new List<string> { "MapStarsAnimation" };
    public List<string> MenuClose = new List<string> { "MenuClose" };
    public List<string> MenuTap = new List<string> { "MenuTap" };
    /// <summary>
    /// The five MusicPowerup entries each hold one power-up's track name, distinct from that
    /// power-up's Powerup or character sound entries.
    /// </summary>
    public List<string> MusicMenu = new List<string> { "MusicMenu" };
    public List<string> MusicPowerupGhost = new List<string> { "MusicPowerupGhost" };
    public List<string> MusicPowerupLasagna = new List<string> { "MusicPowerupLasagna" };
    public List<string> MusicPowerupOdie = new List<string> { "MusicPowerupOdie" };
    public List<string> MusicPowerupPookie = new List<string> { "MusicPowerupPookie" };
    public List<string> MusicPowerupTom = new List<string> { "MusicPowerupTom" };
    public List<string> MusicStartScreen = new List<string> { "MusicStartScreen" };
    public List<string> NermalCatch = new List<string> { "NermalCatch" };
    public List<string> NermalEnter = new List<string> { "NermalEnter" };
    public List<string> NermalLeave = new List<string> { "NermalLeave" };
    public List<string> NermalSignal = new List<string> { "NermalSignal" };
    public List<string> ObjectiveAppear = new List<string> { "ObjectiveAppear" };
    public List<string> ObjectiveClose = new List<string> { "ObjectiveClose" };
    public List<string> PatronAngerStart = new List<string> { "PatronAngerStart" };
    public List<string> PatronBlockDeny = new List<string> { "PatronBlockDeny" };
    public List<string> PatronLeaveStopped = new List<string> { "PatronLeaveStopped" };
    /// <summary>
    /// PowerupSpawn, PowerupSupercat and PowerupTaken name sounds for power-up events, separate
    /// from the power-up music above.
    /// </summary>
    public List<string> PowerupSpawn = new List<string> { "PowerupSpawn" };
    public List<string> PowerupSupercat = new List<string> { "PowerupSupercat" };
    public List<string> PowerupTaken = new List<string> { "PowerupTaken" };
    public List<string> Revive = new List<string> { "Revive" };
    /// <summary>
    /// Star1 to Star3 and StarFeedBar1 to StarFeedBar3 are numbered one to three, one entry per
    /// star.
    /// </summary>
    public List<string> Star1 = new List<string> { "Star1" };
    public List<string> Star2 = new List<string> { "Star2" };
    public List<string> Star3 = new List<string> { "Star3" };
    public List<string> StarFeedBar1 = new List<string> { "StarFeedBar1" };
    public List<string> StarFeedBar2 = new List<string> { "StarFeedBar2" };
    public List<string> StarFeedBar3 = new List<string> { "StarFeedBar3" };
    /// <summary>
    /// TapLevelOnMap and MapStarsAnimation name sounds on the map screen, alongside the Menu
    /// entries used by its buttons.
    /// </summary>
    public List<string> TapLevelOnMap = new List<string> { "TapLevelOnMap" };
    public List<string> TomAppear = new List<string> { "TomAppear" };
    public List<string> TomLeave = new List<string> { "TomLeave" };
    /// <summary>
    /// The Watcher and Wizard entries end the table; like the others, each holds one name only.
    /// </summary>
    public List<string> WatcherBeamRetract = new List<string> { "WatcherBeamRetract" };
    public List<string> WatcherBeamSpread = new List<string> { "WatcherBeamSpread" };
    public List<string> WatcherSignal = new List<string> { "WatcherSignal" };
    public List<string> WizardPoof = new List<string> { "WizardPoof" };
    /// <summary>
    /// A new sound needs a new field here, holding at least one name for a sound to pick.
    /// </summary>
    public List<string> WizardVanish = new List<string> { "WizardVanish" };
}
