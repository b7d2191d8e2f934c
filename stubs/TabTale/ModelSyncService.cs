// Stand-in for the publisher SDK's game server sync: there is no game server here, so the state models
// stay in the data folder; a sync (run when an account connects for the first time) finds nothing newer and
// completes after a second, never timing out; a data sync request goes to the log, and an uploaded table
// row to the log and to server/config/<DataClass>/<id>.json in the data folder.
using System.Collections;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TabTale
{
    /// <summary>The game's database on the server.</summary>
    public interface IGameDB
    {
    }

    public class GameDB : IGameDB
    {
    }

    public interface ISyncService
    {
        void SyncData();
    }

    public class SyncService : ISyncService
    {
        public void SyncData()
        {
            Debug.Log("Game server stand-in: state kept in the data folder, nothing to sync");
        }
    }

    public class ModelSyncService
    {
        private static readonly JsonSerializerOptions RowOptions = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        [Inject]
        public IRoutineRunner routineRunner { get; set; }

        [Inject]
        public ModelSyncStartSignal modelSyncStartSignal { get; set; }

        [Inject]
        public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

        /// <summary>Syncs the state models with the account's copy on the server.</summary>
        public void Sync()
        {
            routineRunner.StartCoroutine(Syncing());
        }

        private IEnumerator Syncing()
        {
            modelSyncStartSignal.Dispatch();
            yield return new WaitForSecondsRealtime(1f);
            modelSyncCompletedSignal.Dispatch();
        }

        /// <summary>True when the last sync gave up waiting for the server; no sync runs here.</summary>
        public bool IsTimeOut()
        {
            return false;
        }

        public IEnumerator UploadConfig(IConfigData config)
        {
            Debug.Log("Game server stand-in: config row " + config.GetType().Name + " " + config.GetId() + " uploaded");
            string folder = Path.Combine(Application.persistentDataPath, "server", "config", config.GetType().Name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, config.GetId() + ".json"), JsonSerializer.Serialize(config, config.GetType(), RowOptions));
            yield break;
        }
    }
}
