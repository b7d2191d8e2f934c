/*
 * Shows a blocking "updating game progress" dialog while model sync runs and reloads the map once
 * the sync finishes. The dialog only appears in the Map or Game scenes. Because it is not
 * destroyed on scene load, it stays up across scene changes until the completion signal removes
 * it.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SaveGameChecker
{    
    [Inject]
    public ModelSyncStartSignal startModelSyncSignal { get; set; }

    [Inject]
    public ModelSyncCompletedSignal completeModalSyncSignal { get; set; }

    [Inject]
    public ModelSyncService modelSyncService { get; set; }

    private GameObject dialogObject;

    /// <summary>
    /// Runs after injection, so both signals are already set when the listeners are added.
    /// </summary>
    [PostConstruct]
    public void Init()
    {
        startModelSyncSignal.AddListener(OnSyncStart);
        completeModalSyncSignal.AddListener(OnSyncComplete); 
    }

    private void OnSyncStart() 
    {
        Debug.LogWarning(">>>> Progress updater: UPDATE STARTED");

        Scene currentScene = SceneManager.GetActiveScene();

        if ((currentScene.name == "Map") || (currentScene.name == "Game"))
        {
            // The null check keeps a second start signal from creating a duplicate dialog.
            if (dialogObject == null)
            {
                GameObject prefab = Resources.Load("UpdatingGameProgress") as GameObject;
                dialogObject = GameObject.Instantiate(prefab);
                dialogObject.SetActive(true);

                // Expects the prefab to hold a TextPlate child with a Text child; the label is
                // localized when the dialog is created.
                dialogObject.transform.FindChild("TextPlate").FindChild("Text").gameObject.GetComponent<Text>().text = GameLocalization.Get("updatingGameProgress");

                GameObject.DontDestroyOnLoad(dialogObject);
            }
        }
    }


    private void OnSyncComplete()
    {
        Debug.LogWarning(">>>> Progress updater: UPDATE COMPLETED");

        Scene currentScene = SceneManager.GetActiveScene();

        Debug.LogWarning(">>>> Progress updater, scene: " + currentScene.name);

        // The dialog is destroyed whatever scene is active, so one opened in Map is still removed
        // if completion arrives elsewhere.
        if (dialogObject != null)
        {
            UnityEngine.Object.Destroy(dialogObject);
            dialogObject = null;
        }

        if ((currentScene.name == "Map") || (currentScene.name == "Game"))
        {
            // The map is reloaded only when the sync did not time out and the active scene is Map
            // or Game.
            if (!modelSyncService.IsTimeOut())
            {
                Debug.LogWarning(">>>> Progress updater: not time out, load map");
                LevelLoader.LoadMap(); 
            }
        }
    }
    
}
