using strange.extensions.context.impl;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class LevelEndTests
{
    // Starts a level the way LevelTests does and waits until its play begins.
    private static Game Start(string level)
    {
        Play.Boot();
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        Play.Wait(2f);
        Get<MatchStateModel>().StartMatchInLevel(level);
        LevelLoader.LoadLevel();
        Until(() => Game.game != null && Game.game.state == Game.State.PLAYING, 10f);
        return Game.game;
    }

    private static T Get<T>()
    {
        return Context.firstContext.injectionBinder.GetInstance<T>();
    }

    private static void Until(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameStep)
        {
            EngineLoop.RunFrames(1);
        }
    }

    private static string[] Popups()
    {
        return ModalityManager.OpenModals.Select(view => view.Handle.Path.Substring(view.Handle.Path.LastIndexOf('/') + 1)).ToArray();
    }

    [Fact]
    public void PauseStopsTheLevelKeepsTheTogglesResumesAfterTheCountdownAndQuitCostsALife()
    {
        Game game = Start("3");
        SoundManager sound = Get<SoundManager>();
        Play.Call("LevelUI", "OnClickHandlerPause");
        Assert.Equal(new[] { "PausePanel" }, Popups());
        Assert.Equal(0, Time.timeScale);
        Play.Call("ModalPopupPausePanel", "OnClickHandlerToggleMusic");
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        Play.Call("ModalPopupPausePanel", "OnClickHandlerResume");
        Play.Wait(1f);
        Assert.Equal(new[] { "BigCountdown" }, Popups());
        Assert.Equal(0, Time.timeScale);
        Play.Wait(3f);
        Assert.Empty(Popups());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Game.State.PLAYING, game.state);

        Input.PressKey(KeyCode.Escape);
        Play.Wait(0.6f);
        Assert.Equal(new[] { "PausePanel" }, Popups());
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        int lives = Get<EnergySystemService>().EnergyAmount;
        Play.Call("ModalPopupPausePanel", "OnClickHandlerQuit");
        Until(() => Play.Scene == "Map", 5f);
        Assert.Equal("Map", Play.Scene);
        Assert.Equal(lives - 1, Get<EnergySystemService>().EnergyAmount);
        Assert.Equal(MatchStatus.Lost, Get<LevelStateModel>().GetLevel("3").status);
    }
}
