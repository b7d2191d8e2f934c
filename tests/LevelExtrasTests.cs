/*
 * Plays whole levels to check the extras built on top of the core loop: power-ups on seats,
 * mystery box drops, the token that summons Tom and Odie's distraction, worn outfits, special
 * patrons and the no-food tutorial. Every test calls Start first. It boots the app, answers the
 * age prompt and seeds Unity's random generator. It then runs the optional setup, starts the match
 * and waits for the briefing. The tests steer play through simulated presses, direct calls of UI
 * handlers and signal dispatches, then read state from the static Game.game and from scene
 * objects.
 */
using strange.extensions.context.impl;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelExtrasTests
{
    // Starts a level through the match model, as the map does, and waits for the briefing.
    private static Game Start(string level, System.Action setup = null)
    {
        Play.Boot();
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        // Seeding UnityEngine.Random keeps every value drawn from it the same on each run, so the
        // timed waits below see the same level each time.
        Random.InitState(5);
        Play.Wait(2f);
        // The setup runs after boot and before StartMatchInLevel, so any config or inventory
        // values it changes are already set when the level is built.
        setup?.Invoke();
        Play.Get<MatchStateModel>().StartMatchInLevel(level);
        LevelLoader.LoadLevel();
        // Game.game is static, so the test waits for the Game scene, a non-null game and the
        // BRIEFING state before it reads any level objects.
        Play.WaitUntil(() => Play.Scene == "Game" && Game.game != null && Game.game.state == Game.State.BRIEFING, 3f);
        return Game.game;
    }

    [Theory]
    [InlineData(PowerupConfigData.Type.TIMEFREEZE)]
    [InlineData(PowerupConfigData.Type.LASAGNA)]
    public void APowerUpSpawnsOnAFreeSeatIsPickedUpByWalkingRunsWithItsBarBlinksAndEnds(PowerupConfigData.Type type)
    {
        Game game = Start("1");
        // Three seconds carry the level past its briefing into PLAYING, as the timer test in
        // LevelTests shows.
        Play.Wait(3f);
        // Power-ups appear on their own during play, and up to 13 s is allowed for one to land on
        // a seat.
        Play.WaitUntil(() => game.allSeats.Any(s => s.pickup is Powerup), 13f);
        Seat seat = game.allSeats.First(s => s.pickup is Powerup);
        Powerup power = (Powerup)seat.pickup;
        Assert.True(power.gameObject.activeSelf);
        // The power-up must sit on a seat other than the hero's, so the press below is a real walk
        // to it.
        Assert.NotEqual(game.hero.data.seat, seat);
        // Overwriting the type lets the one spawned pickup test each of the two kinds given by the
        // InlineData rows.
        power.powerType = type;
        int blinks = 0;
        Play.Get<PowerUpBlink>().AddListener(p => blinks++);
        // The bar is checked through the parent of its fill image, because that parent is the
        // object that is shown and hidden.
        GameObject bar = Play.Find<LevelUI>().powerUpBarFill.transform.parent.gameObject;

        // Pressing the seat sends the hero there, and reaching the pickup starts it, hides it and
        // clears the seat.
        Input.Press(seat.transform.position);
        Play.WaitUntil(() => game.powerupManager.activePower != null, 3f);
        Assert.Same(power, game.powerupManager.activePower);
        Assert.False(power.gameObject.activeSelf);
        Assert.Null(seat.pickup);
        Assert.True(bar.activeSelf);
        // LASAGNA doubles the hero's feeding speed factor (2), while TIMEFREEZE leaves it at 1.
        Assert.Equal(type == PowerupConfigData.Type.LASAGNA ? 2f : 1f, game.hero.feedingSpeedupFactor());
        Input.Release();
        string clock = Play.Text("TimerText");
        Play.Wait(3f);
        // Three seconds later the timer text is unchanged only under TIMEFREEZE, while under
        // LASAGNA it has counted down.
        Assert.Equal(type == PowerupConfigData.Type.TIMEFREEZE, clock == Play.Text("TimerText"));
        // Blinking has not begun yet, because the blinks checked below arrive later in the power's
        // duration.
        Assert.Equal(0, blinks);
        // A meal while it runs: the begging time, halved under LASAGNA, still holds the hero's eating clip.
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        // The console is captured during the meal so that the log can be searched for a "Begging
        // time" message afterwards.
        System.Console.SetOut(log);
        // Point (-3, 0) is the seat of level 1's first patron, the kid that LevelTests feeds the
        // same way.
        Input.Press(new Vector2(-3, 0));
        Play.WaitUntil(() => game.mealsEaten > 0, power.duration);
        Input.Release();
        // The console is restored before the asserts, so that their failure output is written to
        // the real console.
        System.Console.SetOut(console);
        Assert.Equal(1, game.mealsEaten);
        Assert.DoesNotContain("Begging time", log.ToString());
        // The blinks must come while activePower is still set, and only then does the power end
        // within 3 s and take the bar with it.
        Play.WaitUntil(() => blinks > 0, power.duration);
        Assert.NotNull(game.powerupManager.activePower);
        Play.WaitUntil(() => game.powerupManager.activePower == null, 3f);
        Assert.Null(game.powerupManager.activePower);
        Assert.False(bar.activeSelf);
    }

    [Fact]
    public void AMysteryBoxDropsOnAFreeSeatAndWalkingThereCollectsItIntoTheInventory()
    {
        Game game = Start("1", () =>
        {
            // Config values are strings. A drop chance of 100 with a premium weight of 0 lets the
            // test expect the campaign box within its 16 s wait.
            Play.Get<GeneralParameterConfigModel>().GetConfig("mysteryBoxCampaignDropChance").value = "100";
            Play.Get<GeneralParameterConfigModel>().GetConfig("mysteryBoxPremiumWeight").value = "0";
        });
        Play.Wait(3f);
        // Mystery boxes are PickupPoolObject pickups, unlike the Powerup ones found by the test
        // above.
        Play.WaitUntil(() => game.allSeats.Any(s => s.pickup is PickupPoolObject), 16f);
        Seat seat = game.allSeats.First(s => s.pickup is PickupPoolObject);
        Pickup box = seat.pickup;
        // The Christmas campaign runs (GeneralParameterConfigData): its drop chance and its kind of box.
        Assert.Equal("mysteryChristmas", box.pickupType);
        Assert.True(box.gameObject.activeSelf);

        Input.Press(seat.transform.position);
        Play.WaitUntil(() => seat.pickup == null, 3f);
        Assert.False(box.gameObject.activeSelf);
        Assert.Equal(1, game.mysteryBoxesCollectedInLevel);
        // The inventory counts the collected box under "MysteryBox", not under the campaign
        // pickupType checked above.
        Assert.Equal(1, Play.Get<InventoryStateModel>().GetQuantity("MysteryBox"));
    }

    [Fact]
    public void SummonTomSpendsATokenTomDancesWithTheDiscoBarAndOdieDistractsTheWatcher()
    {
        // The SummonTom token is granted in setup, so level 6 starts with the Tom button shown and
        // a counter of 1.
        Game game = Start("6", () => Play.Get<InventoryStateModel>().SetQuantity("SummonTom", 1));
        Play.Wait(3f);
        LevelUI ui = Play.Find<LevelUI>();
        Assert.True(ui.tomButton.activeSelf);
        Assert.Equal("1", ui.powerUpCounter.text);
        Animator jon = Object.FindObjectOfType<Watcher>().animator;
        Tom tom = Object.FindObjectOfType<Tom>();

        // The handler is called directly instead of through a tap, and the token is spent at once.
        Play.Call("LevelUI", "OnClickHandlerPowerUp");
        Assert.Equal(0, Play.Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Assert.True(ui.discoBar.gameObject.activeSelf);
        Assert.False(ui.tomButton.activeSelf);
        Play.Wait(4f);
        // Four seconds in, Tom has walked to x = -2.4 (compared to 2 decimals) and dances, while
        // the watcher, Jon, dances too.
        Assert.Equal(-2.4f, tom.transform.position.x, 2);
        Assert.True(tom.animator.GetCurrentAnimatorStateInfo(0).IsName("DanceClassic"));
        Assert.True(jon.GetCurrentAnimatorStateInfo(0).IsName("Dancing"));
        // The disco bar is part way through at this point, between 0.3 and 0.7 of its fill.
        Assert.InRange(Object.FindObjectOfType<DiscoBar>().fillCircle.fillAmount, 0.3f, 0.7f);
        // After 9 s in all, the dance is over: the disco bar is hidden, Jon is idle again and the
        // counter reads 0.
        Play.Wait(5f);
        Assert.False(ui.discoBar.gameObject.activeSelf);
        Assert.True(jon.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.Equal("0", ui.powerUpCounter.text);

        int arrived = 0;
        Play.Get<OdieArrived>().AddListener(() => arrived++);
        // ODIE is started by dispatching its configured Powerup straight to PowerUpStarted,
        // without waiting for it to spawn on a seat.
        Play.Get<PowerUpStarted>().Dispatch(game.powerupManager.powers.First(p => p.powerType == PowerupConfigData.Type.ODIE));
        Play.Wait(3f);
        Assert.Equal(1, arrived);
        // Once Odie has arrived, Jon is distracted; 6 s later he is idle while Odie is still
        // running.
        Assert.True(jon.GetCurrentAnimatorStateInfo(0).IsName("Distracted"));
        Play.Wait(6f);
        Assert.True(jon.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.True(game.odie.animator.GetCurrentAnimatorStateInfo(0).IsName("Run"));
    }

    [Theory]
    [InlineData("CostumeClassic", 0, 5f)]
    [InlineData("CostumeChef", 10, 10f)]
    public void AWornOutfitAddsGameTimeAndChangesPowerUpWeightAndDuration(string costume, int bonus, float odieWeight)
    {
        Game game = Start("1", () =>
        {
            Play.Get<ItemServices>();
            InventoryStateModel inventory = Play.Get<InventoryStateModel>();
            // The default costume is taken off before the tested one is granted and worn. For the
            // CostumeClassic row, this puts the same costume back on.
            inventory.SetItemUnUsed("CostumeClassic");
            inventory.IncreaseQuantity(costume, 1);
            inventory.SetItemInUse(costume);
        });
        Play.Wait(3f);
        Assert.Equal(costume, game.activeOutfit.itemConfigId);
        // Total level time is the base 60 s plus the outfit's bonus: 60 for CostumeClassic and 70
        // for CostumeChef.
        Assert.Equal(60 + bonus, game.levelTotalTime);
        // Three seconds after the briefing the timer shows one second under the total: 60 gives
        // 00:59 and 70 gives 01:09.
        Assert.Equal(bonus == 0 ? "00:59" : "01:09", Play.Text("TimerText"));
        // CostumeChef raises ODIE's weight from 5 to 10, while POOKIE keeps 5 under both outfits.
        Assert.Equal(odieWeight, game.powerupManager.powers.First(p => p.powerType == PowerupConfigData.Type.ODIE).weight);
        Assert.Equal(5f, game.powerupManager.powers.First(p => p.powerType == PowerupConfigData.Type.POOKIE).weight);
        // The game-time effect names no power, so LASAGNA keeps its own duration.
        Assert.Equal(8f, game.powerupManager.powers.First(p => p.powerType == PowerupConfigData.Type.LASAGNA).duration);
    }

    [Fact]
    public void SpecialPatronsSleepVanishCryToAlertTheWatcherAndTeleportAfterAMeal()
    {
        Game game = Start("50");
        Play.Wait(3f);
        // Patrons are found by their config id, because the seat order in level 50 is not used
        // here.
        System.Func<string, Patron> patron = id => Object.FindObjectsOfType<Patron>().First(p => p.config.id == id);
        Patron alien = patron("Alien"), baby = patron("Baby"), sleeper = patron("Sleeper"), wizard = patron("Wizard");
        // Single asserts that level 50 has exactly one empty seat, which is where the alien is
        // expected to appear.
        Seat alienSeat = alien.seat, free = game.allSeats.Single(s => s.patron == null);
        // Feeding the alien is what starts its teleport, and the press is held through the rest of
        // the test.
        Input.Press(alienSeat.transform.position);

        Play.Wait(2f);
        // Two seconds in, the sleeper sleeps and the wizard is hidden, and neither can be fed; the
        // baby is announcing.
        Assert.True(sleeper.animator.GetCurrentAnimatorStateInfo(0).IsName("Sleeping"));
        Assert.False(sleeper.specific.CanFeed());
        Assert.False(wizard.visual.gameObject.activeSelf);
        Assert.False(wizard.specific.CanFeed());
        Assert.True(baby.animator.GetCurrentAnimatorStateInfo(0).IsName("Announcing"));
        Play.Wait(1.5f);
        // After 1.5 s more, the baby cries, shows its crying effect and has drawn the watcher's
        // beam onto itself.
        Assert.True(baby.animator.GetCurrentAnimatorStateInfo(0).IsName("Crying"));
        Assert.True(baby.cryingFX.gameObject.activeSelf);
        Assert.Same(baby, game.watcherBeam.lastTargetedPatron);
        // The teleport lasts as long as its effect, 1 s out and 1 s in: the alien has not moved yet.
        Assert.Same(alienSeat, alien.seat);

        // At 5.5 s in all, the sleeper has woken, the wizard is back, the baby has calmed and the
        // alien has teleported.
        Play.Wait(2f);
        Assert.True(sleeper.specific.CanFeed());
        Assert.True(wizard.visual.gameObject.activeSelf);
        Assert.True(baby.animator.GetCurrentAnimatorStateInfo(0).IsName("Sitting"));
        Assert.False(baby.cryingFX.gameObject.activeSelf);
        // Both sides of the seat link move: the alien points at the free seat, the free seat
        // points back at it, and the old seat is empty.
        Assert.Same(free, alien.seat);
        Assert.Same(alien, free.patron);
        Assert.Null(alienSeat.patron);
        Assert.Equal(free.transform.position, alien.transform.position);
    }

    [Fact]
    public void TheNoFoodTutorialPointsAtTheBlockingPatronPausesTillTheOverlayIsTappedThenResumes()
    {
        Game game = Start("51");
        Play.Wait(3f);
        TutorialLevel tutorial = Object.FindObjectOfType<TutorialLevel>();
        // The kid sits on the seat at x = -3, and feeding it to its limit makes it block and
        // brings up the tutorial.
        Patron kid = game.allSeats.First(s => s.transform.position.x == -3f).patron;
        Input.Press(kid.seat.transform.position);
        Play.WaitUntil(() => tutorial.overlayMask.gameObject.activeSelf, 8f);
        Assert.True(kid.isBlocking());
        Assert.Equal("This icon means that the patrons gave you all their food!", tutorial.baloonText.text);

        Play.Wait(1.5f);
        // The tutorial pauses the game by setting Time.timeScale to 0 while its overlay shows.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(tutorial.TutorialGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shown"));
        Assert.Equal(0.4f, tutorial.overlayMask.color.a, 3);
        Assert.True(tutorial.tutorialArrow.gameObject.activeSelf);
        // The arrow points at the blocking kid, offset 0.08 to the right of its x.
        Assert.Equal(kid.transform.position.x + 0.08f, tutorial.tutorialArrow.position.x, 3);
        Play.Wait(0.5f);
        // Although Time.timeScale is 0, the arrow's scale has changed half a second later.
        Assert.NotEqual(1f, tutorial.tutorialArrow.localScale.x);

        // Tapping the overlay resumes play: time scale 1, overlay and arrow hidden, and the
        // tutorial animator back to Hidden.
        Play.Call("TutorialLevel", "OnClickHandlerOverlay");
        Play.Wait(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(tutorial.overlayMask.gameObject.activeSelf);
        Assert.False(tutorial.tutorialArrow.gameObject.activeSelf);
        Assert.True(tutorial.TutorialGameAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
        Assert.Equal(-50f, tutorial.tomHead.transform.position.z);
    }
}
