/*
 * Registers with the back-button service while alive and answers each back press by opening a
 * modal. It opens the quit-app modal on level 1 while the last finished level index is below 1,
 * and the pause panel otherwise. Every press is reported as handled.
 */
using UnityEngine;
using TabTale;

public class LevelNativeBackHandler : GameView, IBackButtonListener
{
    [Inject]
    public IBackButtonService backButtonService { set; get; }

    [Inject]
    public PausePanelModalOpen pausePanelModalOpen { set; get; }

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { set; get; }

    [Inject]
    public MapStateModel mapStateModel { set; get; }

    void Start()
    {
        base.Start();
        backButtonService.AddListener(this);
    }

    /// <summary>
    /// Removing the listener here keeps the service from holding a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        base.OnDestroy();
        backButtonService.RemoveListener(this);
    }

    public void SubscribeToBackButtonEvent() {}
    public void UnSubscribeFromBackButtonEvent() {}

    public bool HandleBackButtonPress()
    {
        //IF TUTORIAL AND FIRST FINISH LEVEL
        if (Game.game.level.id == "1" && mapStateModel.IndexOfLastLevelFinish() < 1)
        {
            quitAppModalOpen.Dispatch();
            return true;
        }

        pausePanelModalOpen.Dispatch();

        return true;
    }
}
