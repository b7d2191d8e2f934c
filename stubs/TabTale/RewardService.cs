// Replacement for the publisher SDK's reward service: collects a reward (picks its prize by the reward
// tables: by weight, or the next in a daily sequence), grants what the prize holds and records it in the
// reward state. It also grants what CollectGameElementsSignal and DoubleUpMysteryBoxSignal carry, and opens
// mystery boxes (OpenMysteryBoxSignal): one box leaves the inventory, its prize is rolled from the reward
// named by the box item's type key, granted, and shown in the mystery box reward view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class RewardService
    {
        private const string MysteryBoxRewardView = "Prefabs/MysteryBox/MysteryBoxRewardView";

        [Inject]
        public RewardConfigModel rewardConfigModel { get; set; }

        [Inject]
        public RewardItemConfigModel rewardItemConfigModel { get; set; }

        [Inject]
        public RewardStateModel rewardStateModel { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public CollectGameElementsSignal collectGameElementsSignal { get; set; }

        [Inject]
        public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }

        [Inject]
        public DoubleUpMysteryBoxSignal doubleUpMysteryBoxSignal { get; set; }

        [Inject]
        public MysteryBoxOpenedSignal mysteryBoxOpenedSignal { get; set; }

        private readonly Random random = new Random();

        [PostConstruct]
        public void AddListeners()
        {
            collectGameElementsSignal.AddListener(GrantElements);
            openMysteryBoxSignal.AddListener(OpenMysteryBox);
            doubleUpMysteryBoxSignal.AddListener(OnDoubleUpMysteryBox);
            MarkDayPassedSinceFirstStart();
        }

        /// <summary>
        /// Daily rewards can be collected from the day after the game's first start: keeps that day
        /// ("firstStartDay") and writes the PlayerPrefs string "oneDayPass" ("true"/"false") at each start.
        /// </summary>
        private void MarkDayPassedSinceFirstStart()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (!UnityEngine.PlayerPrefs.HasKey("firstStartDay"))
            {
                UnityEngine.PlayerPrefs.SetString("firstStartDay", today);
            }
            bool passed = string.CompareOrdinal(today, UnityEngine.PlayerPrefs.GetString("firstStartDay", today)) > 0;
            UnityEngine.PlayerPrefs.SetString("oneDayPass", passed ? "true" : "false");
        }

        /// <summary>The prizes of a reward, in order.</summary>
        public List<RewardItemConfigData> RewardsList(string rewardConfigId)
        {
            return rewardItemConfigModel.GetRewardItems(rewardConfigId);
        }

        /// <summary>False for a daily reward already collected today, or a reward with no prizes.</summary>
        public bool EligbleForReward(string rewardConfigId)
        {
            RewardConfigData reward = rewardConfigModel.GetConfig(rewardConfigId);
            if (RewardsList(rewardConfigId).Count == 0)
            {
                return false;
            }
            return reward == null || !reward.daily || rewardStateModel.GetLastClaimTime(rewardConfigId).Date < DateTime.Now.Date;
        }

        /// <summary>Picks the reward's prize, grants it and records it; returns what was granted (empty when nothing).</summary>
        public List<GameElementData> CollectReward(string rewardConfigId)
        {
            RewardItemConfigData prize = PickPrize(rewardConfigId);
            if (prize == null)
            {
                return new List<GameElementData>();
            }
            GrantElements(prize.rewards);
            rewardStateModel.ClaimReward(rewardConfigId, prize.id);
            return prize.rewards;
        }

        /// <summary>
        /// Grants game elements: a currency element adds to that currency, an item element grants the item,
        /// a state element adds to that progress value (e.g. a collectible).
        /// </summary>
        public void GrantElements(List<GameElementData> elements)
        {
            foreach (GameElementData element in elements)
            {
                switch (element.type)
                {
                    case GameElementType.Item:
                        GrantItem(element.key, element.value);
                        break;
                    case GameElementType.State:
                        progressStateModel.IncreaseProgress(element.key, element.value);
                        break;
                    default:
                        currencyStateModel.IncreaseCurrency(element);
                        break;
                }
            }
        }

        /// <summary>A currency item (type Currency, type key SOFT or HARD) adds that much currency; any other goes to the inventory.</summary>
        public void GrantItem(string itemId, int quantity)
        {
            ItemConfigData item = itemConfigModel.GetItem(itemId);
            Currency currency;
            if (item != null && item.itemType == ItemType.Currency && Enum.TryParse(item.itemTypeKey, out currency))
            {
                currencyStateModel.IncreaseCurrency(currency, quantity);
            }
            else
            {
                inventoryStateModel.IncreaseQuantity(itemId, quantity);
            }
        }

        private RewardItemConfigData PickPrize(string rewardConfigId)
        {
            List<RewardItemConfigData> prizes = RewardsList(rewardConfigId);
            if (prizes.Count == 0)
            {
                return null;
            }
            RewardConfigData reward = rewardConfigModel.GetConfig(rewardConfigId);
            if (reward != null && reward.selection == RewardSelection.Sequential)
            {
                return prizes[Math.Min(rewardStateModel.GetRewardIndexHistory(rewardConfigId).Count, prizes.Count - 1)];
            }
            int roll = random.Next(Math.Max(1, prizes.Sum(p => Math.Max(0, p.weight))));
            foreach (RewardItemConfigData prize in prizes)
            {
                roll -= Math.Max(0, prize.weight);
                if (roll < 0)
                {
                    return prize;
                }
            }
            return prizes[prizes.Count - 1];
        }

        private void OpenMysteryBox(ItemConfigData box)
        {
            if (!inventoryStateModel.DecreaseQuantity(box.id, 1))
            {
                UnityEngine.Debug.LogWarning("No " + box.id + " to open");
                return;
            }
            RewardItemConfigData prize = PickPrize(box.itemTypeKey);
            if (prize == null)
            {
                UnityEngine.Debug.LogError("Mystery box " + box.id + ": reward " + box.itemTypeKey + " has no prizes");
                return;
            }
            GrantElements(prize.rewards);
            rewardStateModel.ClaimReward(box.itemTypeKey, prize.id);
            MysteryBoxData data = new MysteryBoxData { rewardItemId = prize.id, rewards = prize.rewards };
            modalityManager.Add(new AppModalHandle(MysteryBoxRewardView, IModalMaskType.Masked), data, true, true);
            mysteryBoxOpenedSignal.Dispatch(data);
        }

        private void OnDoubleUpMysteryBox(MysteryBoxData data)
        {
            GrantElements(data.rewards);
        }
    }
}
