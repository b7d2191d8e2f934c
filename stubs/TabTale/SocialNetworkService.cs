// Stand-in for the publisher SDK's social network (Facebook) service: log-in signs in a local player whose id
// comes from LASAGNA_PLAYER_ID (default "local-player"); the session is kept in the social state in the data folder.
using UnityEngine;

namespace TabTale
{
    public interface ISocialNetworkService
    {
        bool IsInitialized { get; }
        bool IsLoggedIn { get; }
        string UserId { get; }
        string UserName { get; }
        string UserToken { get; }
        string Email { get; }
        string PhotoUrl { get; }
        void Login();
    }

    public class LocalSocialNetworkService : ISocialNetworkService
    {
        [Inject] public SocialStateModel socialStateModel { get; set; }
        [Inject] public SocialSync socialSync { get; set; }
        [Inject] public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

        public bool IsInitialized
        {
            get { return true; }
        }

        public bool IsLoggedIn
        {
            get { return !string.IsNullOrEmpty(socialStateModel.GetState().facebookId); }
        }

        public string UserId
        {
            get { return IsLoggedIn ? socialStateModel.GetPlayerId() : null; }
        }

        public string UserName
        {
            get { return IsLoggedIn ? socialStateModel.GetPlayerName() : null; }
        }

        public string UserToken
        {
            get { return IsLoggedIn ? "local-token-" + UserId : null; }
        }

        public string Email
        {
            get { return IsLoggedIn ? UserId + "@local" : null; }
        }

        public string PhotoUrl
        {
            get { return IsLoggedIn ? socialStateModel.GetProfileImage().value : null; }
        }

        /// <summary>
        /// Log-in here succeeds at once, sending the completed signal before returning, and the
        /// token is built from the player id. With the Facebook SDK, log-in finishes later in a
        /// callback, can be cancelled or fail, and Facebook issues the token.
        /// </summary>
        public void Login()
        {
            string userId = socialStateModel.GetPlayerId();
            Debug.Log("Social log-in (stand-in): signed in local player " + userId);
            socialStateModel.SetFacebookId(userId);
            socialLoginCompletedSignal.Dispatch(true, userId);

            SocialConnectData data = new SocialConnectData();
            data.network = SocialNetwork.Facebook;
            data.userId = UserId;
            data.userName = UserName;
            data.userToken = UserToken;
            data.email = Email;
            data.photoUrl = PhotoUrl;
            data.initiatedByUser = true;
            socialSync.ConnectToNetwork(data);
        }
    }
}
