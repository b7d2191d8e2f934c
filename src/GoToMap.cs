using strange.extensions.signal.impl;

/**
 * Command game to go to the map when player has finished or wants to leave the game
 * 
 * Dispatched from: FinishedFilterCommand, QuitPanelView
 * Executed in: LevelCore.GoToNextLevel
 * 
 * */
public class GoToMap: Signal<GoToMap.ReasonForLeavingLevel>
{
    /// <summary>
    /// Reason passed with GoToMap so the handler can tell a finished level from a failure exit or a
    /// quit.
    /// </summary>
    public enum ReasonForLeavingLevel
    {
        NEXT_LEVEL,
        EXIT_FROM_FAIL,
        QUIT
    }

}
