/*
 * Plays the core level loop end to end: building level 1 and its briefing, the hero's walks
 * between seats, feeding and its score, stars and coin drops, the watcher's beam, alert beams near
 * the sweep edge, and each mode's rule for ending a level. Start enters the Game scene through the
 * starting loader's handler for level "1", and through the match model and LevelLoader for any
 * other level. It then runs single frames until the briefing begins. Tests drive play with
 * simulated presses and signal dispatches, and they listen to the game's signals to count ends,
 * failures, saves and coin drops.
 */
using strange.extensions.context.impl;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    // Starts a level the way tap-to-play does (level "1"), or through the match model for the others.
    private static Game Start(string level)
    {
        Play.Boot();
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
        Play.Wait(2f);
        if (level == "1")
        {
            Play.Call("StartingLoader", "OnClickHandlerLoadLevel", "Game");
        }
        else
        {
            Play.Get<MatchStateModel>().StartMatchInLevel(level);
            LevelLoader.LoadLevel();
        }
        // The loop stops after 90 frames at most. If the briefing has not begun by then, whatever
        // Game.game holds is returned unchecked.
        for (int frame = 0; frame < 90 && (Play.Scene != "Game" || Game.game == null || Game.game.state != Game.State.BRIEFING); frame++)
        {
            EngineLoop.RunFrames(1);
        }
        return Game.game;
    }

    [Fact]
    public void LevelIsBuiltFromItsConfigAndTheBriefingStartsTheTimer()
    {
        Game game = Start("1");
        Assert.Equal(Game.State.BRIEFING, game.state);
        // Level 1 is built with 3 seats, 3 patrons and 2 watchers, and the hero starts on its
        // start seat's sitting spot.
        Assert.Equal(3, game.allSeats.Count);
        Assert.Equal(3, game.allPatrons.Count);
        Assert.Equal(2, Object.FindObjectsOfType<Watcher>().Length);
        Assert.Equal(game.hero.data.startSeat.sittingSpot.position, game.hero.transform.position);
        Assert.Equal(GameLocalization.Get("objectivesBasic"), Play.Text("ObjectiveText"));
        Transform stars = GameObject.Find("Stars").transform;
        // The three star markers sit at x = 100, 200 and 400 along the score bar.
        Assert.Equal(new[] { 100f, 200f, 400f }, new[] { stars.GetChild(0).localPosition.x, stars.GetChild(1).localPosition.x, stars.GetChild(2).localPosition.x });
        Assert.True(Play.Find<LevelUI>().objectiveMsgAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideIn"));

        // Three seconds later the objective message has slid away, play has begun and the 60 s
        // timer reads 00:59.
        Play.Wait(3f);
        Assert.True(Play.Find<LevelUI>().objectiveMsgAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
        Assert.Equal(Game.State.PLAYING, game.state);
        Assert.Equal("00:59", Play.Text("TimerText"));
        Assert.Equal("0", Play.Text("ScoreText"));
    }

    [Fact]
    public void PressingASeatWalksThereReleasingGoesHomeABlockerRefusesAndAForcePressHolds()
    {
        Game game = Start("1");
        Play.Wait(3f);
        Seat seat = game.allSeats[0];
        // (-3, 0) is the seat of allSeats[0], and holding the press there feeds its patron.
        Input.Press(new Vector2(-3, 0));
        Play.Wait(1f);
        Assert.True(game.hero.isFeeding());
        Assert.Equal(seat.patron, game.hero.data.patron);
        Play.Wait(4f);
        // After 5 s of feeding, the patron has given all its food and blocks, so the hero stands
        // beside it.
        Assert.True(seat.patron.isBlocking());
        Assert.True(game.hero.isStanding());

        // Releasing the press sends the hero back home, where he is safe.
        Input.Release();
        Play.Wait(1.5f);
        Assert.True(game.hero.isSafe());
        // A new press on the blocking patron does not feed: the hero stands and the meal count
        // stays at 2.
        Input.Press(new Vector2(-3, 0));
        Play.Wait(1f);
        Assert.True(game.hero.isStanding());
        Assert.Equal(2, game.mealsEaten);

        // Pressed with the extra argument 1, the hero stays at the same patron and does not walk.
        Input.Press(new Vector2(7, -7), 1);
        Play.Wait(1f);
        Assert.Equal(seat.patron, game.hero.data.patron);
        Assert.False(game.hero.isWalking());
    }

    [Fact]
    public void FeedingFillsTheBarLaunchesFoodCountsMealsAndStarsDropsCoinsAngersAndPatronsLeave()
    {
        Game game = Start("1");
        Play.Wait(3f);
        List<int> drops = new List<int>();
        Play.Get<LevelDropSoftCurrency>().AddListener((patron, amount) => drops.Add(amount));
        Input.Press(new Vector2(-3, 0));
        Play.Wait(1.5f);
        Assert.True(game.feedBar.gameObject.activeSelf);
        Assert.InRange(game.feedBar.fillCircle.fillAmount, 0.2f, 0.5f);
        Play.WaitUntil(() => Object.FindObjectOfType<Food>() != null, 1f);
        Assert.NotNull(Object.FindObjectOfType<Food>());
        // Two meals give 100 points and the first star, while ScoreText shows the meal count "2",
        // not the points.
        Play.WaitUntil(() => game.mealsEaten == 2, 3f);
        Assert.Equal(100, game.score);
        Assert.Equal(1, game.levelData.starsEarned);
        Assert.Equal("2", Play.Text("ScoreText"));

        // The grumpy patron sits on allSeats[2], which is reached by pressing (0, 3).
        Patron grumpy = game.allSeats[2].patron;
        Input.Press(new Vector2(0, 3));
        Play.WaitUntil(() => grumpy.isAngry(), 6f);
        Assert.True(grumpy.isAngry());
        Input.Release();
        // Fed until angry, grumpy adds 4 meals to the 2 from before, for 6 in all and a second
        // star.
        Assert.Equal(6, game.mealsEaten);
        Assert.Equal(2, game.levelData.starsEarned);
        // Every coin drop is 5 or 25, and together they add up to the coins collected in the
        // level.
        Assert.Equal(game.softCurrencyCollectedInLevel, drops.Sum());
        Assert.All(drops, amount => Assert.Contains(amount, new[] { 5, 25 }));

        // The angry patron leaves within 40 s and is removed from allPatrons, while play goes on.
        Play.WaitUntil(() => !grumpy.gameObject.activeSelf, 40f);
        Assert.Equal(2, game.allPatrons.Count);
        Assert.Equal(Game.State.PLAYING, game.state);
    }

    [Theory]
    [InlineData("patron", Game.State.WAITING_FOR_REVIVE)]
    [InlineData("home", Game.State.PLAYING)]
    [InlineData("invisible", Game.State.PLAYING)]
    public void TheWatchersSweepingBeamCatchesTheHeroOutsideTheSafeSeatUnlessInvisible(string where, Game.State after)
    {
        Game game = Start("1");
        List<Game.LevelEndCause> failures = new List<Game.LevelEndCause>();
        int saved = 0;
        Play.Get<LevelFailed>().AddListener(failures.Add);
        Play.Get<HeroSavedFromBeam>().AddListener(() => saved++);
        // The 27 s wait brings the beam's sweep close; the "home" row stays on the safe seat.
        Play.Wait(27f);
        if (where != "home")
        {
            Input.Press(new Vector2(-3, 0));
        }
        if (where == "invisible")
        {
            // A bare Powerup set to INVISIBILITY for 30 s is dispatched directly, which makes the
            // hero invisible while he stands at the patron.
            Powerup ghost = new GameObject("Ghost").AddComponent<Powerup>();
            ghost.powerType = PowerupConfigData.Type.INVISIBILITY;
            ghost.duration = 30;
            Play.Get<PowerUpStarted>().Dispatch(ghost);
        }
        Play.WaitUntil(() => game.watcherBeam.normalBeam.cone.beamActive, 8f);
        Assert.True(game.watcherBeam.GetComponentInParent<Watcher>().isWatching());
        Play.Wait(6f);
        Assert.Equal(after, game.state);
        // Only the caught hero fails, with exactly one FAIL_CAUGHT and a move to
        // WAITING_FOR_REVIVE; HeroSavedFromBeam fires only for the invisible hero.
        Assert.Equal(where == "patron" ? new[] { Game.LevelEndCause.FAIL_CAUGHT } : new Game.LevelEndCause[0], failures);
        Assert.Equal(where == "invisible", saved > 0);
    }

    [Fact]
    public void AnAlertAimedPastTheSweepEdgeSweepsInInsteadOfJumpingToTheFarSide()
    {
        Game game = Start("50");
        // Level 50's free seat (3, 3) is about 31 degrees off the watcher, past the 30 degree half sweep.
        Seat far = game.allSeats.Single(s => s.patron == null);
        Patron baby = game.allPatrons.Select(t => t.GetComponent<Patron>()).First(p => p.config.id == "Baby");
        // Moving the baby onto the far seat makes the alert aim at that angle.
        baby.transform.position = far.transform.position;
        Play.Get<AlertWatcher>().Dispatch(baby);
        Play.WaitUntil(() => game.watcherBeam.alertBeam.cone.beamActive, 8f);
        Play.Wait(1f);
        // localEulerAngles.z reads in [0, 360), so a turn toward the far side would read near 329
        // or above. A reading between 0.1 and 31 shows the beam swept in from its edge.
        Assert.InRange(game.watcherBeam.transform.localEulerAngles.z, 0.1f, 31f);
    }

    [Theory]
    [InlineData("1", "", "FAIL_TIME_OUT", 0)]
    [InlineData("1", "kid", "WIN_SMALL", 1)]
    [InlineData("6", "grumpy", "WIN_BIG", 3)]
    [InlineData("2", "grumpy", "FAIL_OBJECTIVE_UNFULFILLED", 2)]
    [InlineData("3", "", "FAIL_OBJECTIVE_UNFULFILLED", 0)]
    [InlineData("4", "", "FAIL_ALL_PATRONS_LEFT", 0)]
    [InlineData("5", "", "FAIL_TIME_OUT", 0)]
    public void EachModesRuleEndsTheLevelWithItsStarsAndTheEndIsHandedOn(string level, string play, string end, int stars)
    {
        Game game = Start(level);
        List<string> ends = new List<string>();
        int handedOn = 0;
        Play.Get<LevelWon>().AddListener(big => ends.Add(big ? "WIN_BIG" : "WIN_SMALL"));
        Play.Get<LevelFailed>().AddListener(cause => ends.Add(cause.ToString()));
        Play.Get<ShowEndScreen>().AddListener(cause => handedOn++);
        Play.Get<ReviveStart>().AddListener((reason, time, cache) => handedOn++);
        Play.Wait(3f);
        if (play != "")
        {
            // "kid" feeds the Kid until two meals are eaten and then lets go; "grumpy" feeds
            // Grumpy for the rest of the level.
            Patron patron = game.allPatrons.Select(t => t.GetComponent<Patron>()).First(p => p.config.id == (play == "kid" ? "Kid" : "Grumpy"));
            Input.Press(patron.seat.transform.position);
        }
        if (play == "kid")
        {
            Play.WaitUntil(() => game.mealsEaten == 2, 6f);
            Input.Release();
        }
        // The wait of up to 70 s covers the full 60 s level time, so time-out ends are reached.
        Play.WaitUntil(() => ends.Count > 0, 70f);
        // Exactly one end is reported, whether it comes from LevelWon or LevelFailed.
        Assert.Equal(new[] { end }, ends);
        Assert.Equal(stars, game.levelData.currentStarIndex);
        Assert.Equal(Game.State.PLAYING_END_ANIMATIONS, game.state);
        // After the end animations, exactly one of ShowEndScreen and ReviveStart fires to take
        // over from the level.
        Play.Wait(Game.levelEndAnimationDuration + 0.2f);
        Assert.Equal(1, handedOn);
    }
}
