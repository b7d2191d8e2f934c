// Replacement for the publisher SDK's social state model: the player's id (LASAGNA_PLAYER_ID, default
// "local-player"), name, picture and connected network ids, kept in social_state.json in the data folder.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public class SocialStateData
    {
        public string facebookId;
        public string playServicesId;
        public string playerName = "";
        public string photoUrl = "";
        public List<string> syncedAccounts = new List<string>();
    }

    public class SocialStateModel
    {
        private const string FileName = "social_state.json";

        private SocialStateData state;

        public SocialStateData GetState()
        {
            if (state == null)
            {
                state = StateFile.Load<SocialStateData>(FileName);
            }
            return state;
        }

        public string GetPlayerId()
        {
            return SocialDataFolder.PlayerId;
        }

        public string GetPlayerName()
        {
            return GetState().playerName ?? "";
        }

        public void SetPlayerName(string name)
        {
            GetState().playerName = name;
            Save();
        }

        public AssetData GetProfileImage()
        {
            AssetData image = new AssetData();
            image.id = "profileImage";
            image.value = GetState().photoUrl ?? "";
            return image;
        }

        internal void SetFacebookId(string id)
        {
            GetState().facebookId = id;
            Save();
        }

        internal void SetPlayServicesId(string id)
        {
            GetState().playServicesId = id;
            Save();
        }

        /// <summary>False when the account was synced before.</summary>
        internal bool AddSyncedAccount(string account)
        {
            if (GetState().syncedAccounts.Contains(account))
            {
                return false;
            }
            GetState().syncedAccounts.Add(account);
            Save();
            return true;
        }

        private void Save()
        {
            StateFile.Save(FileName, GetState());
        }
    }
}
