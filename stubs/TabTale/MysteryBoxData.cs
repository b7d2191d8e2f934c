// Replacement for the publisher SDK's mystery box data: the prize rolled for an opened box (its reward
// item id) and what it grants.
using System.Collections.Generic;

namespace TabTale
{
    public class MysteryBoxData
    {
        public string rewardItemId = "";
        public List<GameElementData> rewards = new List<GameElementData>();
    }
}
