// Replacement for the publisher SDK's store: buys an item or an item group. Items priced in game currency
// (their costs) are paid from the player's balances and granted at once; items with an in-app purchase id
// go through billing (whose stand-in never takes a payment, so they fail). The result comes to the
// callback given to Done.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public enum BuyItemResultCode
    {
        Error,
        Success,
        InsufficientCurrency,
        InAppPurchaseFailed,
        RestrictionsNotMet
    }

    public class BuyItemResult
    {
        public BuyItemResultCode resultCode;
        public string id = "";
    }

    /// <summary>The coming result of a purchase: Done's callback runs once it is known (at once if it is).</summary>
    public class BuyItemPromise
    {
        private BuyItemResult result;
        private readonly List<Action<BuyItemResult>> callbacks = new List<Action<BuyItemResult>>();

        public BuyItemPromise Done(Action<BuyItemResult> callback)
        {
            if (result != null)
            {
                callback(result);
            }
            else
            {
                callbacks.Add(callback);
            }
            return this;
        }

        public void Resolve(BuyItemResult value)
        {
            result = value;
            foreach (Action<BuyItemResult> callback in callbacks.ToList())
            {
                callback(value);
            }
            callbacks.Clear();
        }
    }

    public interface IStoreManager
    {
        BuyItemPromise BuyItem(string itemId);

        BuyItemPromise BuyItemGroup(string groupId);
    }

    public class StoreManager : IStoreManager
    {
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public ItemGroupConfigModel itemGroupConfigModel { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public SettingsStateModel settingsStateModel { get; set; }

        [Inject]
        public RestrictionVerifier restrictionVerifier { get; set; }

        [Inject]
        public IBillingService billingService { get; set; }

        [Inject]
        public RewardService rewardService { get; set; }

        /// <summary>Pays the item's price and grants its quantity.</summary>
        public BuyItemPromise BuyItem(string itemId)
        {
            BuyItemPromise promise = new BuyItemPromise();
            ItemConfigData item = itemConfigModel.GetItem(itemId);
            if (item == null)
            {
                promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.Error, id = itemId });
                return promise;
            }
            Pay(item, itemId, promise, () => rewardService.GrantItem(item.id, item.quantity));
            return promise;
        }

        /// <summary>
        /// A group with a pack-cost item is a pack: that item's price buys all the group's other items. Any
        /// other group sells its next item not owned yet (lowest index first), which is then the one in use.
        /// </summary>
        public BuyItemPromise BuyItemGroup(string groupId)
        {
            BuyItemPromise promise = new BuyItemPromise();
            ItemGroupConfigData group = itemGroupConfigModel.GetConfig(groupId);
            List<ItemConfigData> items = group == null ? new List<ItemConfigData>()
                : group.items.Select(id => itemConfigModel.GetItem(id)).Where(i => i != null).OrderBy(i => i.index).ToList();
            ItemConfigData packCost = items.FirstOrDefault(i => i.itemType == ItemType.PackCost);
            if (packCost != null)
            {
                Pay(packCost, groupId, promise, () =>
                {
                    foreach (ItemConfigData item in items.Where(i => i != packCost))
                    {
                        rewardService.GrantItem(item.id, item.quantity);
                    }
                });
                return promise;
            }
            ItemConfigData next = items.FirstOrDefault(i => !inventoryStateModel.HasItem(i.id));
            if (next == null)
            {
                promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.Error, id = groupId });
                return promise;
            }
            Pay(next, groupId, promise, () =>
            {
                foreach (ItemConfigData item in items.Where(i => i != next))
                {
                    inventoryStateModel.SetItemUnUsed(item.id);
                }
                rewardService.GrantItem(next.id, next.quantity);
                inventoryStateModel.SetItemInUse(next.id);
            });
            return promise;
        }

        private void Pay(ItemConfigData price, string id, BuyItemPromise promise, Action grant)
        {
            if (!restrictionVerifier.VerifyRestrictions(price.restrictions))
            {
                promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.RestrictionsNotMet, id = id });
                return;
            }
            if (price.iapConfigId != "" && price.iapConfigId != "EMPTY")
            {
                billingService.PurchaseItem(price.iapConfigId, purchase =>
                {
                    if (!purchase.success)
                    {
                        promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.InAppPurchaseFailed, id = id });
                        return;
                    }
                    grant();
                    settingsStateModel.SetEligibleForPromotion();
                    promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.Success, id = id });
                });
                return;
            }
            if (!price.costs.All(CanPay))
            {
                promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.InsufficientCurrency, id = id });
                return;
            }
            foreach (GameElementData cost in price.costs)
            {
                if (cost.type == GameElementType.Item)
                {
                    inventoryStateModel.DecreaseQuantity(cost.key, cost.value);
                }
                else
                {
                    currencyStateModel.DecreaseCurrency(cost);
                }
            }
            grant();
            promise.Resolve(new BuyItemResult { resultCode = BuyItemResultCode.Success, id = id });
        }

        private bool CanPay(GameElementData cost)
        {
            Currency currency;
            if (cost.type == GameElementType.Item)
            {
                return inventoryStateModel.GetQuantity(cost.key) >= cost.value;
            }
            return Enum.TryParse(cost.key, out currency) && currencyStateModel.SufficientCurrency(currency, cost.value);
        }
    }
}
