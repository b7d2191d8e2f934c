/*
 * Finds which in-use inventory item is an outfit, caches its outfit config and answers gameplay
 * modifiers from that config's effects. GetActiveOutfit must run first: WearOutfit and the
 * GetModed methods read only the cached activeOutfit and return 0, false or make no change while
 * it is null. WearOutfit puts the outfit prefab under the hero's visual/Outfit child and gives its
 * animator to the hero.
 */
using System;
using UnityEngine;
using TabTale;
using System.Collections.Generic;
using System.Linq;

public class OutfitService
{

	[Inject] public OutfitConfigModel outfitConfigModel { get; set; } 

	[Inject] public InventoryStateModel inventoryStateModel { get; set; }

	[Inject] public ItemConfigModel itemConfigModel { get; set; }

	private OutfitConfigData activeOutfit;

	public OutfitConfigData GetActiveOutfit()
	{
		// The cache is cleared on each call, so an outfit that is no longer in use stops applying.
		activeOutfit = null;
		string outfitItemId = null;
		List<ItemData> inUseItems = inventoryStateModel.GetItemsInUse();
		foreach(var itm in inUseItems)
		{ 
			var properties = itemConfigModel.GetProperties(itm.itemConfigId);
			// An item counts as an outfit if any property has id "isOutfit", whatever its value;
			// if several in-use items match, the last one wins.
			var match = properties.FirstOrDefault(x => x.id == "isOutfit");
			if (match != null)
			{
				outfitItemId = itm.itemConfigId;
			}
		}
		if (outfitItemId == null)
			return null;
		
		List<OutfitConfigData> outfits = outfitConfigModel.GetAllOutfitConfigs();
		activeOutfit = outfits.FirstOrDefault(x => x.itemConfigId == outfitItemId);
		if (activeOutfit == null)
		{
			Debug.LogError("THERE SOULD BE AN OUTFIT BECAUSE ITEM-OUTFIT IS FOUND inUse IN THE INVENTORY [[ ItemConfigId : " + outfitItemId + "]]");
		}
		else
		{
			Debug.Log("<color=aqua>" + activeOutfit.id + " on Hero</color>");
		}
		return activeOutfit;
	}

	public void WearOutfit(Hero hero)
	{
		if(activeOutfit == null)
			return;
		var asset = itemConfigModel.GetAsset(activeOutfit.itemConfigId, "outfit");
		if (asset != null)
		{
			// The prefab is loaded from "prefabs/" plus the asset value; its animator comes from
			// the prefab's first child.
			GameObject hat = UnityEngine.Object.Instantiate(Resources.Load("prefabs/" + asset.value), Vector3.zero, Quaternion.identity) as GameObject;
			Animator ani = hat.transform.GetChild(0).GetComponent<Animator>();
			Transform v = hero.gameObject.transform.Find("visual");
			hat.transform.parent = v.Find("Outfit");
			hat.transform.localPosition = Vector3.zero;
			hat.transform.Rotate(0.0f,180.0f,0.0f);
			hero.outfitAnimator = ani;
		}
		else
		{
			Debug.LogWarning("There is no asset for outfit => " + activeOutfit.id);
		}

	}

	public int GetModedPowerDuration(PowerupConfigData.Type powerType)
	{
		int moded = 0;
		if (activeOutfit == null)
			return moded;
		
		// Sums every effect whose power matches, whatever the effect type; each value is cut to an
		// int, so 2.7 and 1.5 give 3.
		foreach (var effect in activeOutfit.effects)
		{
			if (effect.power == powerType)
			{
				moded += (int)effect.value;
			}
		}
		return moded;
	}
	
	public void GetModedPowerupChance(Powerup pow)
	{
		if (activeOutfit == null)
			return;

		foreach (var effect in activeOutfit.effects)
		{
			if (effect.type == OutfitEffect.Effect.POWER_SPAWN_CHANCE)
			{
				if (effect.power == pow.powerType)
				{
					// The weight changes in place, so calling this twice on one Powerup compounds
					// the change: 10 with value 1.5 becomes 15, then 22.5.
					pow.weight *= effect.value;
				}
			}
		}
	}

	public int GetModedGameTime()
	{
		int moded = 0;
		if (activeOutfit == null)
			return moded;
		foreach (var effect in activeOutfit.effects)
		{
			if (effect.type == OutfitEffect.Effect.GAME_TIME)
			{
				moded += (int)effect.value;
			}
			if (effect.type == OutfitEffect.Effect.GAME_TIME_BY_VISUAL_STYLE)
			{
				// The style bonus counts only when the current level's visual style matches the
				// effect's.
				if (Game.game.level.visualStyle == effect.visualStyle)
				{
					moded += (int)effect.value;
				}
			}
		}
		return moded;
	}

	public int GetModedHugerTime()
	{
		int moded = 0;
		if (activeOutfit == null)
			return moded;
		return moded;
	}

	public bool GetModedRevive()
	{
		bool moded = false;
		if (activeOutfit == null)
			return moded;
		return moded;
	}

	public bool GetModedDoubleGold()
	{
		bool moded = false;
		if (activeOutfit == null)
			return moded;
		return moded;
	}
	
}
