// Replacement for the publisher SDK's social state model: the player's id (LASAGNA_PLAYER_ID, default
// "local-player"), name, picture and connected network ids, kept in social_state.json in the data folder.
using UnityEngine;

namespace TabTale
{
    public class SocialStateData
    {
        public string facebookId;
        public string playServicesId;
        public string playerName = "";
        public string photoUrl = "";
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

        private void Save()
        {
            StateFile.Save(FileName, GetState());
        }
    }
}
