/*
 * Forwards each of three public calls to a signal dispatch. The reward view listens to the
 * open-finished signal to show its reward screen, and to the sound signal to start the shake loop.
 */
using UnityEngine;
using TabTale;

public class MysteryBoxAnimatorDispatch : GameView
{

    #region Injections

    [Inject]
    public MysteryBoxIsOpenFinished mysteryBoxIsOpenFinished { get; set; }

    [Inject]
    public UnlocGiftBoxAnimOpenFinished unlocGiftBoxAnimOpenFinished { get; set; }

    [Inject]
    public PlaySoundInAnimation playSoundInAnimation { get; set; }

    #endregion

    public void OpenBoxFinish()
    {
        mysteryBoxIsOpenFinished.Dispatch();
    }

    public void UnlockGiftBoxAnimFinish()
    {
        unlocGiftBoxAnimOpenFinished.Dispatch();
    }

    public void PlayFXSoundInAnimation()
    {
        playSoundInAnimation.Dispatch();
    }
}
