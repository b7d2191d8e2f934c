// Stand-in for the publisher SDK's relationship score state: the friends' scores of one level, taken from the
// friends in social.json (see RelationshipStateModel).
using System.Collections.Generic;

namespace TabTale
{
    public class RelationshipScoreData
    {
        public string playerId;
        public int score;
    }

    /// <summary>The scores of one level (id = the level's index as text).</summary>
    public class RelationshipScoreStateData
    {
        public string id;
        public List<RelationshipScoreData> scores = new List<RelationshipScoreData>();
    }

    public class RelationshipScoreStateModel
    {
        [Inject] public RelationshipStateModel relationshipStateModel { get; set; }

        /// <summary>The friends' scores of the level, or null when no friend has one.</summary>
        public RelationshipScoreStateData GetSharedStateItem(string levelId)
        {
            RelationshipScoreStateData item = new RelationshipScoreStateData();
            item.id = levelId;
            foreach (RelationshipStateData friend in relationshipStateModel.GetAllSharedState())
            {
                int score;
                if (friend.scores != null && friend.scores.TryGetValue(levelId, out score))
                {
                    item.scores.Add(new RelationshipScoreData { playerId = friend.id, score = score });
                }
            }
            return item.scores.Count == 0 ? null : item;
        }
    }
}
