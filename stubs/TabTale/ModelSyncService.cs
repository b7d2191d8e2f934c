// Stand-in for the publisher SDK's game server sync: there is no game server here, so the state models
// stay in the data folder and no sync ever starts (or times out); an uploaded table row and a data sync
// request go to the log.
using System.Collections;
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
        /// <summary>True when the last sync gave up waiting for the server; no sync runs here.</summary>
        public bool IsTimeOut()
        {
            return false;
        }

        public IEnumerator UploadConfig(IConfigData config)
        {
            Debug.Log("Game server stand-in: config row " + config.GetType().Name + " " + config.GetId() + " uploaded");
            yield break;
        }
    }
}
