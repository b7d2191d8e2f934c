using strange.extensions.context.impl;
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
            Context.firstContext.injectionBinder.GetInstance<MatchStateModel>().StartMatchInLevel(level);
            LevelLoader.LoadLevel();
        }
        for (int frame = 0; frame < 90 && (Play.Scene != "Game" || Game.game == null || Game.game.state != Game.State.BRIEFING); frame++)
        {
            EngineLoop.RunFrames(1);
        }
        return Game.game;
    }

    private static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    [Fact]
    public void LevelIsBuiltFromItsConfigAndTheBriefingStartsTheTimer()
    {
        Game game = Start("1");
        Assert.Equal(Game.State.BRIEFING, game.state);
        Assert.Equal(3, game.allSeats.Count);
        Assert.Equal(3, game.allPatrons.Count);
        Assert.Equal(2, Object.FindObjectsOfType<Watcher>().Length);
        Assert.Equal(game.hero.data.startSeat.sittingSpot.position, game.hero.transform.position);
        Assert.Equal(GameLocalization.Get("objectivesBasic"), Text("ObjectiveText"));
        Transform stars = GameObject.Find("Stars").transform;
        Assert.Equal(new[] { 400f * 2 / 6, 400f * 4 / 6, 400f }, new[] { stars.GetChild(0).localPosition.x, stars.GetChild(1).localPosition.x, stars.GetChild(2).localPosition.x });
        Assert.True(Play.Find<LevelUI>().objectiveMsgAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideIn"));

        Play.Wait(3f);
        Assert.True(Play.Find<LevelUI>().objectiveMsgAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
        Assert.Equal(Game.State.PLAYING, game.state);
        Assert.Equal("00:59", Text("TimerText"));
        Assert.Equal("0", Text("ScoreText"));
    }

    [Fact]
    public void PressingASeatWalksThereReleasingGoesHomeABlockerRefusesAndAForcePressHolds()
    {
        Game game = Start("1");
        Play.Wait(3f);
        Seat seat = game.allSeats[0];
        Input.Press(new Vector2(-3, 0));
        Play.Wait(1f);
        Assert.True(game.hero.isFeeding());
        Assert.Equal(seat.patron, game.hero.data.patron);
        Play.Wait(4f);
        Assert.True(seat.patron.isBlocking());
        Assert.True(game.hero.isStanding());

        Input.Release();
        Play.Wait(1.5f);
        Assert.True(game.hero.isSafe());
        Input.Press(new Vector2(-3, 0));
        Play.Wait(1f);
        Assert.True(game.hero.isStanding());
        Assert.Equal(2, game.mealsEaten);

        Input.Press(new Vector2(7, -7), 1);
        Play.Wait(1f);
        Assert.Equal(seat.patron, game.hero.data.patron);
        Assert.False(game.hero.isWalking());
    }
}
