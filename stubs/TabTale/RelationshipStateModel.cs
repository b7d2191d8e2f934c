// Stand-in for the publisher SDK's relationship (friends) state: the player's friends, their names, pictures
// (blank unless given), highest levels and level scores come from social.json in the data folder if present.
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>One friend; scores maps a level id (the level's index as text) to the friend's best score.</summary>
    public class RelationshipStateData
    {
        public string id;
        public string name = "";
        public string picture = "";
        public int maxLevel;
        public Dictionary<string, int> scores = new Dictionary<string, int>();
    }

    public class RelationshipStateModel
    {
        private List<RelationshipStateData> friends;

        public List<RelationshipStateData> GetAllSharedState()
        {
            if (friends == null)
            {
                Refresh();
            }
            return new List<RelationshipStateData>(friends);
        }

        public string GetFriendName(string id)
        {
            RelationshipStateData friend = GetFriend(id);
            return friend == null ? "" : friend.name;
        }

        public string GetFriendImage(string id)
        {
            RelationshipStateData friend = GetFriend(id);
            return friend == null ? "" : friend.picture;
        }

        public int GetFriendMaxLevel(string id)
        {
            RelationshipStateData friend = GetFriend(id);
            return friend == null ? 0 : friend.maxLevel;
        }

        internal void Refresh()
        {
            friends = SocialDataFolder.ReadSocialFile().friends.FindAll(f => !string.IsNullOrEmpty(f.id));
        }

        private RelationshipStateData GetFriend(string id)
        {
            return GetAllSharedState().Find(f => f.id == id);
        }
    }
}
