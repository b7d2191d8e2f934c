/*
 * Holds the per-mode rules. SetGameMode, called from InitializeLevel after LoadLevel, assigns
 * `levelRequirementsMet` and, for anger management, riot and first-to-finish, subscribes a mode
 * listener. It removes that listener first so it is never added twice. The listeners change
 * objective flags and call FailObjectiveUnfulfilled or WinMassive.
 * CheckObjectivesAndResetIfNecessary re-arms the objectives after a revive, and
 * RemoveGameModesListeners unsubscribes on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

//Game controller
public partial class Game : TabTale.GameView
{
    #region GAME_MODES
    [Inject]
    public PatronAngered patronAngeredSignal{get;set;}
    [Inject]
    public AngryPatronsNewCount angryPatronsNewCount{get;set;}
    [Inject]
    public PatronLeft patronLeftSignal { get; set; }
    [Inject]
    public HungerChanged hungerChanged { get; set; }

    /// <summary>
    /// This level's event score, set from the meal count. Together with the saved event score it is
    /// compared with the prize target and saved at the end.
    /// </summary>
    public int eventScoreEarnedInLevel;
    public int eventScoreEarnedTillNow;

    /// <summary>
    /// Each branch resets its mode's objective flags for the new level. For a mode not listed,
    /// `levelRequirementsMet` is left unchanged.
    /// </summary>
    private void SetGameMode()
    {
        if (level.gameMode == GameDefinitions.GameModes.BASIC)
        {
            levelRequirementsMet = LevelRequirementsMetInBasicMode;
        }
        else if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode); 
            patronAngeredSignal.AddListener(OnPatronAngeredInAngerManagementMode);
            levelRequirementsMet = LevelRequirementsMetInAngerManagementMode;
            
            angerManagementModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.RIOT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            patronAngeredSignal.AddListener(OnPatronAngeredInRiotMode);
            levelRequirementsMet = LevelRequirementsMetInRiotMode;
            angeredPatrons.Clear();
        }
        else if (level.gameMode == GameDefinitions.GameModes.NOWHERE_TO_RUN)
        {
            levelRequirementsMet = LevelRequirementsMetInNowhereToRunMode;
        }
        else if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE)
        {
            levelRequirementsMet = LevelRequirementsMetInBellyRumbleMode;
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            firstToFinishModeObjectiveMet = true;
            levelRequirementsMet = LevelRequirementsMetInFirstToFinishMode;
            patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
            patronLeftSignal.AddListener(OnPatronLeftInFirstToFinishMode);
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            eventScoreEarnedInLevel = 0;
            levelRequirementsMet = LevelRequirementsMetInEndless;
        }
    }

    private void RemoveGameModesListeners()
    {
        if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
        }
        else if (level.gameMode == GameDefinitions.GameModes.RIOT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
        }
    }

    /// <summary>
    /// After a revive, anger management is subscribed again, since its listener removes itself on
    /// the first angry patron. First-to-finish brings back the patron that left. Both hide the
    /// shared x mark.
    /// </summary>
    private void CheckObjectivesAndResetIfNecessary()
    {
        if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
            patronAngeredSignal.AddListener(OnPatronAngeredInAngerManagementMode);
            angerManagementModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            firstToFinishModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
            if (null != patronThatShouldRevive)
            {
                patronThatShouldRevive.PatronReturnsInFirstToFinishMode();
            }
        }
    }

    bool LevelRequirementsMetInBasicMode()
    {
        return true;
    }

    bool LevelRequirementsMetInNowhereToRunMode()
    {
        return true;
    }

    /// <summary>
    /// Met once the saved and current event scores reach the top prize. For example, 150 saved plus
    /// 40 now reaches a target of 180.
    /// </summary>
    bool LevelRequirementsMetInEndless()
    {
        return eventScoreEarnedTillNow + eventScoreEarnedInLevel >= eventMaxPrize;
    }

    #region MODE_FIRST_TO_FINISH
    private Patron patronThatShouldRevive = null;
    private bool firstToFinishModeObjectiveMet = true;
    bool LevelRequirementsMetInFirstToFinishMode()
    {
        return firstToFinishModeObjectiveMet;
    }

    /// <summary>
    /// Any patron leaving fails the objective and records that patron for return on revive. This
    /// listener stays subscribed.
    /// </summary>
    private void OnPatronLeftInFirstToFinishMode(Patron patron)
    {
        firstToFinishModeObjectiveMet = false;
        
        patronThatShouldRevive = patron;
        ShowPatronLeftXMark(patron);
        
        game.FailObjectiveUnfulfilled();
    }
    #endregion

    #region MODE_RIOT
    /// <summary>
    /// A set, so a patron who turns angry more than once is counted once.
    /// </summary>
    private HashSet<Patron> angeredPatrons = new HashSet<Patron>();

	public Transform patronLeftXMark;

    void OnPatronAngeredInRiotMode(Patron patron)
    {
        // The handler unsubscribes itself and ignores the event when the current level is not riot
        // mode.
        if (game.level.gameMode != GameDefinitions.GameModes.RIOT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            return;
        }

        if (patron.data.mood == PatronConfigData.Mood.ANGRY)
        {
            // Add returns false for a patron already counted, so the check mark and the count
            // signal fire once per patron.
            if (angeredPatrons.Add(patron))
            {
                patron.checkMark.gameObject.SetActive(true);
                angryPatronsNewCount.Dispatch(angeredPatrons.Count);
            }

            // Once every patron is angry, a full meal count also wins. The handler then
            // unsubscribes either way, leaving OnIncreaseScore to detect a later win.
            if (angeredPatrons.Count == game.level.patrons.Count)
            {
                if (levelRequirementsMet() && mealsEaten >= game.levelData.maxScore)
                {
                    WinMassive();
                }

                patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            }
        }

    }

    bool LevelRequirementsMetInRiotMode()
    {
        return angeredPatrons.Count == level.patrons.Count;
    }
    #endregion

    #region MODE_ANGER_MANAGEMENT
    private bool angerManagementModeObjectiveMet = true;

    void OnPatronAngeredInAngerManagementMode(Patron patron)
    {
        if (patron.data.mood == PatronConfigData.Mood.ANGRY)
        {
            patron.xMark.gameObject.SetActive(true);
            // The first angry patron fails the mode; later ones are ignored until the listener is
            // added again at level initialization or when the objective is reset.
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
            angerManagementModeObjectiveMet = false;

            game.FailObjectiveUnfulfilled();
        }
    }

    bool LevelRequirementsMetInAngerManagementMode()
    {
        return angerManagementModeObjectiveMet;
    }

    /// <summary>
    /// One shared marker is moved to the departing patron's visual and shown.
    /// </summary>
    void ShowPatronLeftXMark(Patron patron)
    {
        patronLeftXMark.position = patron.visual.transform.position;
        patronLeftXMark.gameObject.SetActive(true);
    }

    #endregion

    #region MODE_BELLY_RUMBLE
    private float startHungerAmmount = 100f;
    /// <summary>
    /// The hunger value read by IncreaseBonusScoreOnEnd for the event-mode end bonus.
    /// </summary>
    private float currentHungerAmmount;
    private float hungerIncreasePerSecond = 10f;
    private float hungerDecreasePerMeal = 12f;
    bool LevelRequirementsMetInBellyRumbleMode()
    {
		return true;
	}

    /// <summary>
    /// Set while tutorial step HUNGER_STEP_1 runs and cleared when it finishes.
    /// </summary>
    private bool ignoreHungerTick;

    private void OnTutorialStepStarted(TutorialLevel.TutorialStep currentStep)
    {
        if (currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
        {
            ignoreHungerTick = true;
        }
    }

    private void OnTutorialStepFinished(TutorialLevel.TutorialStep currentStep)
    {
        if (currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
        {
            ignoreHungerTick = false;
        }
    }
    #endregion
    #endregion
}
