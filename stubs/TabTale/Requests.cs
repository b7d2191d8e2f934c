// Stand-in for the publisher SDK's requests (lives asked for and gifted between friends) and the game server
// keeping them: requests are kept in requests.json in the data folder; requests sent to this player come from
// social.json in the data folder if present.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum RequestType
    {
        askFor,
        gift
    }

    /// <summary>Received (the default of a request read from social.json), AutoReceived (shown once, then Received), Claimed, Sent.</summary>
    public enum RequestStatus
    {
        Received,
        AutoReceived,
        Claimed,
        Sent
    }

    public class RequestStateData
    {
        public string id;
        public string sender;
        public string receiver;
        public RequestType type;
        public RequestStatus status;
    }

    /// <summary>The player's game-server id, which requests are addressed to.</summary>
    public class PlayerInfoService
    {
        [Inject] public SocialStateModel socialStateModel { get; set; }

        public string PlayerId
        {
            get { return socialStateModel.GetPlayerId(); }
        }
    }

    public class RequestStateModel
    {
        private const string FileName = "requests.json";

        private List<RequestStateData> requests;

        public List<RequestStateData> GetAllSharedState()
        {
            if (requests == null)
            {
                Refresh();
            }
            return new List<RequestStateData>(requests);
        }

        /// <summary>An auto-received request that was shown becomes a plain received one.</summary>
        public void MarkReceivedRequest(string id)
        {
            SetStatus(id, RequestStatus.AutoReceived, RequestStatus.Received);
        }

        /// <summary>A received request was acted on (life accepted or sent back) and leaves the inbox.</summary>
        public void ClaimReceivedRequest(string id)
        {
            SetStatus(id, RequestStatus.Received, RequestStatus.Claimed);
            SetStatus(id, RequestStatus.AutoReceived, RequestStatus.Claimed);
        }

        /// <summary>Reads the kept requests and adds those of social.json not seen yet, addressed to this player.</summary>
        internal void Refresh()
        {
            requests = StateFile.Load<List<RequestStateData>>(FileName);
            string playerId = SocialDataFolder.PlayerId;
            bool added = false;
            foreach (RequestStateData request in SocialDataFolder.ReadSocialFile().requests)
            {
                if (string.IsNullOrEmpty(request.id) || requests.Exists(r => r.id == request.id))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(request.receiver))
                {
                    request.receiver = playerId;
                }
                requests.Add(request);
                added = true;
            }
            if (added)
            {
                Save();
            }
        }

        internal void AddSentRequest(string receiver, RequestType type)
        {
            GetAllSharedState();
            RequestStateData request = new RequestStateData();
            request.id = "sent-" + System.Guid.NewGuid().ToString("N");
            request.sender = SocialDataFolder.PlayerId;
            request.receiver = receiver;
            request.type = type;
            request.status = RequestStatus.Sent;
            requests.Add(request);
            Save();
        }

        private void SetStatus(string id, RequestStatus from, RequestStatus to)
        {
            GetAllSharedState();
            RequestStateData request = requests.Find(r => r.id == id && r.status == from);
            if (request != null)
            {
                request.status = to;
                Save();
            }
        }

        private void Save()
        {
            StateFile.Save(FileName, requests);
        }
    }

    public class RequestsManager
    {
        [Inject] public RequestStateModel requestStateModel { get; set; }

        /// <summary>
        /// Sends one request to each friend (never to the player), through the game server at once, and returns
        /// how many are still waiting for the social network's request dialog: always 0 here.
        /// </summary>
        public int SendRequest(List<string> friendIds, RequestType type)
        {
            string playerId = SocialDataFolder.PlayerId;
            int sent = 0;
            foreach (string friendId in friendIds)
            {
                if (string.IsNullOrEmpty(friendId) || friendId == playerId)
                {
                    continue;
                }
                requestStateModel.AddSentRequest(friendId, type);
                sent++;
            }
            Debug.Log("Requests: sent " + sent + " " + type + " request(s)");
            return 0;
        }
    }
}
