/*
 * Applies item purchases and rewards to the injected currency and inventory models, dispatching a
 * currency-changed signal after each currency change. Buy upgrades the item first and then deducts
 * each cost whose check passes against the soft balance. ClaimFree and GetRewardVideo instead add
 * an item's cost entries as currency. BuyPack runs Buy on every item of a group.
 */
using System;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

public class Store
{

		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }

		[Inject]
		public ItemGroupConfigModel itemGroupConfigModel { get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }

		[Inject]
		public CurrencyStateModel currencyStateModel { get; set; }

		[Inject]
		public CurrencyStateChanged currencyStateChanged { get; set; }

		[Inject]
		public ItemServices itemServices { get; set; }

	
	
	public bool Buy(ItemGroupConfigData groupData,string itemID)
	{
		ItemConfigData itemData = itemConfigModel.GetItem (itemID);
		// The upgrade runs before the cost loop, and its result only enters the final combined
		// return value.
		bool levelIncreased = itemServices.UpgradeToNextLevel (groupData, itemData);

		
		bool hasMoney = false;
		// The balance is read once, so every cost is compared with the starting soft balance, not
		// with what remains after earlier deductions.
		int currentCurrencyAmount = currencyStateModel.GetCurrency(Currency.SOFT).value;
		
		foreach (GameElementData cost in itemData.costs) {
			int costValue = 0;
			// Cost keys must parse to a Currency name. For non-SOFT keys costValue stays 0, so the
			// check passes: with a balance of 50, a SOFT cost of 80 is skipped, while a HARD cost
			// of 80 compares 50 >= 0 and is passed to DecreaseCurrency.
			Currency costKey = (Currency)Enum.Parse(typeof(Currency),cost.key);
			if (costKey == Currency.SOFT) {
				costValue = cost.value;
			}
			if(currentCurrencyAmount >= costValue){
				hasMoney = currencyStateModel.DecreaseCurrency(cost);
				currencyStateChanged.Dispatch();
			}
		}

		// hasMoney holds only the result of the last deduction attempted, and it is false if none
		// ran.
		return (hasMoney && levelIncreased);
	}

	public bool BuyAsIAP(string groupID,string itemID)
	{
		return true;
	}

	public bool ClaimFree(string itemID)
	{
		ItemConfigData itemData = itemConfigModel.GetItem (itemID);


		// Certain item ids open a social page in the browser before the reward is applied.
		switch (itemData.id) {
		case "FollowFb": Application.OpenURL ("https://www.facebook.com/examplegames/"); break;
		case "FollowInstagram": Application.OpenURL ("https://www.instagram.com/examplegames/"); break;
		case "FollowTwitter": Application.OpenURL ("https://twitter.com/examplegames"); break;
		case "LikeFb": Application.OpenURL ("https://www.facebook.com/examplegames/"); break;
		default:
			break;
		}


		bool gotCurrency = false;
		bool gotItem = false;

		// Only the first claim rewards anything; for an owned item both flags stay false and the
		// method returns false.
		if (!inventoryStateModel.HasItem (itemID)) {
			foreach (GameElementData cost in itemData.costs) {

				// Costs are added rather than subtracted, so a free item's cost list acts as its
				// reward.
				gotCurrency = currencyStateModel.IncreaseCurrency (cost);
				currencyStateChanged.Dispatch ();
			}

			gotItem = inventoryStateModel.IncreaseQuantity (itemID, 1);
			inventoryStateModel.SetItemInUse (itemID);

		}

		return (gotCurrency && gotItem);

		
	}

	public bool GetRewardVideo(string itemID){

		bool gotCurrency = false;
		bool gotItem = false;
		
		ItemConfigData itemData = itemConfigModel.GetItem (itemID);

		foreach (GameElementData cost in itemData.costs) {
			
			gotCurrency = currencyStateModel.IncreaseCurrency (cost);
			currencyStateChanged.Dispatch ();
		}


		// Only the last increase result is returned, and it is false when the item has no costs.
		return (gotCurrency);
	}

	public void BuyPack(string groupID)
	{
		Debug.LogError ("+++ BuyPack: " + groupID);
		// after bought IAP -> add 
		ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig (groupID);
		// Buy's result is ignored, so each item is handled independently of the others.
		foreach (string itemID in groupData.items) {
			Buy (groupData, itemID);
		}
	}
	
}
