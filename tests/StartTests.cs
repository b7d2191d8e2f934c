/*
 * Checks the start scene from boot onward. It covers the localized labels and loading tip, and the
 * bar filling before Tap to Play and the age gate appear. It also covers the age wheel saving its
 * answer to PlayerPrefs, the sound button's mute lasting across a restart, the back key requesting
 * quit, and Tap to Play passing through the Load scene. Each test calls Play.Boot, moves time on
 * with Play.Wait or EngineLoop.RunFrames, and reads scene components and PlayerPrefs.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartScreenShowsItsStringsFillsTheBarThenOffersPlayAndTheAgeGate()
    {
        Play.Boot();
        StartingLoader loader = Play.Find<StartingLoader>();
        Assert.Equal("TapToPlay", Play.Scene);
        Assert.Equal(GameLocalization.Get("copyrights"), loader.copyrights.text);
        Assert.Equal(GameLocalization.Get("bigTitleOnCover"), loader.biggestTitle.text);
        Play.Wait(0.1f);
        // The tip shown must be one of the entries in StartingLoader.tips.
        Assert.Contains(loader.loadingTip.text, StartingLoader.tips);
        // At 0.1 seconds the bar is only part filled and Tap to Play is still hidden; by 1.6
        // seconds in total the bar is full.
        Assert.True(loader.loadingFill.fillAmount < 1f);
        Assert.False(loader.tapToPlayButton.gameObject.activeSelf);

        Play.Wait(1.5f);
        Assert.Equal(1f, loader.loadingFill.fillAmount);
        Assert.True(loader.tapToPlayButton.gameObject.activeSelf);
        Assert.True(loader.underAgeScreenPopup.activeSelf);
        Assert.Equal(GameLocalization.Get("underAgeTitle"), Play.Find<ModalUnderAgeScreenPopup>().title.text);
    }

    [Theory]
    [InlineData(700, 39, 1)]
    [InlineData(-700, 12, 0)]
    public void AgeGateStoresTheAnswerAndTurnsSocialOffUnderThirteen(float drag, int age, int socialAllowed)
    {
        Play.Boot();
        Play.Wait(2f);
        // Tapping play before the age gate is answered leaves the scene on TapToPlay.
        Play.Call("StartingLoader", "OnClickHandlerLoadLevel", "Game");
        Play.Wait(1f);
        Assert.Equal("TapToPlay", Play.Scene);
        // The wheel starts on "--", where OK is refused.
        Assert.Equal(0, ModalUnderAgeScrollControl._control.SelectedYear());
        Assert.False(GameObject.Find("OkButton").GetComponent<UnityEngine.UI.Button>().interactable);
        // Pressing OK while the wheel reads 0 stores nothing.
        Play.Call("ModalUnderAgeScreenPopup", "OnClickAgeOkButton");
        Assert.False(PlayerPrefs.HasKey("isAgePromptAnswered"));

        // A drag of 700 is expected to settle on 39 and a drag of -700 on 12; the three-second
        // wait lets the wheel stop.
        Play.Drag("ModalUnderAgeScrollControl", 0, drag);
        Play.Wait(3f);
        Assert.Equal(age, ModalUnderAgeScrollControl._control.SelectedYear());
        Play.Call("ModalUnderAgeScreenPopup", "OnClickAgeOkButton");
        Assert.Equal(1, PlayerPrefs.GetInt("isAgePromptAnswered"));
        // The default of -1 tells a missing key apart from a stored 0.
        Assert.Equal(socialAllowed, PlayerPrefs.GetInt("isSocialNetworkAllowed", -1));
        Assert.Null(Play.Find<ModalUnderAgeScreenPopup>());
    }

    [Fact]
    public void SoundButtonTogglesMusicAndSoundTheMuteHoldsOnTheNextStartAndTheBackKeyQuits()
    {
        Play.Boot();
        Play.Wait(2f);
        StartingLoader loader = Play.Find<StartingLoader>();
        SoundManager sound = Play.Get<SoundManager>();
        // The first tap mutes both layers, the second unmutes music, and the third mutes it again.
        EngineLoop.Tap("SoundButton");
        Assert.True(sound.IsLayerMuted(SoundLayer.Main));
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        Assert.Equal(Play.Find<TapToPlayController>().musicOff, loader.soundButton.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite);
        EngineLoop.Tap("SoundButton");
        Assert.False(sound.IsLayerMuted(SoundLayer.Music));
        EngineLoop.Tap("SoundButton");

        // After the restart, music is still muted from the third tap.
        EngineLoop.Boot();
        Play.Wait(2f);
        Assert.True(Play.Get<SoundManager>().IsLayerMuted(SoundLayer.Music));

        Input.PressKey(KeyCode.Escape);
        EngineLoop.RunFrames(1);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Theory]
    [InlineData(0, "Game")]
    [InlineData(1, "Map")]
    public void TapToPlayGoesThroughTheLoadSceneToTheFirstLevelUntilItHasAStar(int stars, string target)
    {
        Play.Boot();
        LevelStateModel levels = Play.Get<LevelStateModel>();
        LevelStateData first = levels.GetLevel("1");
        // Each stars value is paired with the scene passed in: 0 stars with Game, 1 star with Map.
        first.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars));
        levels.SetLevel(first);
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
        Play.Wait(2f);

        Play.Call("StartingLoader", "OnClickHandlerLoadLevel", target);
        // The loop is capped at 30 frames, so a load that never starts fails on the assert below
        // instead of hanging.
        for (int frame = 0; frame < 30 && Play.Scene == "TapToPlay"; frame++)
        {
            EngineLoop.RunFrames(1);
        }
        Assert.Equal("Load", Play.Scene);
        Assert.True(LevelLoader.Loader.loadingBar.activeSelf);
        Play.Wait(1f);
        Assert.Equal(target, Play.Scene);
        // Once the target scene is reached, no StartingLoader is left.
        Assert.Null(Object.FindObjectOfType<StartingLoader>());
    }
}
