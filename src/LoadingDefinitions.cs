/*
 * Fills the shared objectives table with the localized objective text for each of the seven game
 * modes.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class LoadingDefinitions : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        // The Count check stops a later Start, such as on reloading this scene, from adding the
        // same keys again; text is read once here, so later language changes are not reflected.
        if (GameDefinitions.objectives.Count == 0)
        {
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BASIC, GameLocalization.Get("objectivesBasic"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.ANGER_MANAGEMENT, GameLocalization.Get("objectivesAngerManagement"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.BELLY_RUMBLE, GameLocalization.Get("objectivesBellyRumble"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.FIRST_TO_FINISH, GameLocalization.Get("objectivesFirstToFinish"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.NOWHERE_TO_RUN, GameLocalization.Get("objectivesNowhereToRun"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.RIOT, GameLocalization.Get("objectivesRiot"));
            GameDefinitions.objectives.Add(GameDefinitions.GameModes.EVENT_MODE, GameLocalization.Get("objectivesEventMode"));
        }
    }

    // Update is called once per frame
    void Update ()
    {
	}
}
