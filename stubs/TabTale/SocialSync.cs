// Replacement for the publisher SDK's social sync: connecting a network stores its user id in the social state
// and refreshes friends and requests from the data folder (the game server's stand-in), then reports the sync;
// an account's first connection also syncs the state models.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum SocialNetwork
    {
        Facebook,
        PlayServices
    }

    public class SocialConnectData
    {
        public SocialNetwork network;
        public string userId;
        public string userName;
        public string userToken;
        public string email;
        public string photoUrl;
        public bool initiatedByUser;
    }

    public interface ISocialSync
    {
        void RefreshRelationships();
        void RefreshRelationsScores(string levelId);
    }

    public class SocialSync : ISocialSync
    {
        [Inject] public SocialStateModel socialStateModel { get; set; }
        [Inject] public RelationshipStateModel relationshipStateModel { get; set; }
        [Inject] public RequestStateModel requestStateModel { get; set; }
        [Inject] public RelationshipsUpdateSignal relationshipsUpdateSignal { get; set; }
        [Inject] public RelationshipsScoresUpdateSignal relationshipsScoresUpdateSignal { get; set; }
        [Inject] public SocialSyncCompletedSignal socialSyncCompletedSignal { get; set; }
        [Inject] public ModelSyncService modelSyncService { get; set; }

        public void ConnectToNetwork(SocialConnectData data)
        {
            string userId = string.IsNullOrEmpty(data.userId) ? socialStateModel.GetPlayerId() : data.userId;
            Debug.Log("Social sync: connected " + data.network + " user " + userId);
            if (data.network == SocialNetwork.Facebook)
            {
                socialStateModel.SetFacebookId(userId);
            }
            else
            {
                socialStateModel.SetPlayServicesId(userId);
            }
            requestStateModel.Refresh();
            RefreshRelationships();
            socialSyncCompletedSignal.Dispatch();
            if (socialStateModel.AddSyncedAccount(data.network + ":" + userId))
            {
                modelSyncService.Sync();
            }
        }

        public void RefreshRelationships()
        {
            relationshipStateModel.Refresh();
            relationshipsUpdateSignal.Dispatch();
        }

        public void RefreshRelationsScores(string levelId)
        {
            relationshipStateModel.Refresh();
            relationshipsScoresUpdateSignal.Dispatch(new HashSet<string> { levelId });
        }
    }
}
