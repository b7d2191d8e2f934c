// Replacement for the publisher SDK's inventory state: the quantity of each item the player owns and
// whether it is in use (a worn costume, a chosen dance), kept in InventoryState.json in the data folder.
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class ItemData
    {
        public string itemConfigId = "";
        public int quantity;
        public bool inUse;
    }

    public class InventoryStateModel
    {
        private class State
        {
            public List<ItemData> items = new List<ItemData>();
        }

        private const string FileName = "InventoryState.json";

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        /// <summary>The owned item, or null when the player has none.</summary>
        public ItemData GetItem(string itemId)
        {
            return Current.items.FirstOrDefault(i => i.itemConfigId == itemId && i.quantity > 0);
        }

        public bool HasItem(string itemId)
        {
            return GetItem(itemId) != null;
        }

        public int GetQuantity(string itemId)
        {
            ItemData item = GetItem(itemId);
            return item == null ? 0 : item.quantity;
        }

        public bool IncreaseQuantity(string itemId, int amount)
        {
            if (amount < 0)
            {
                return false;
            }
            Entry(itemId).quantity += amount;
            Save();
            return true;
        }

        /// <summary>Takes the amount only when the player owns that many.</summary>
        public bool DecreaseQuantity(string itemId, int amount)
        {
            if (amount < 0 || GetQuantity(itemId) < amount)
            {
                return false;
            }
            Entry(itemId).quantity -= amount;
            Save();
            return true;
        }

        public bool SetQuantity(string itemId, int quantity)
        {
            if (quantity < 0)
            {
                return false;
            }
            Entry(itemId).quantity = quantity;
            Save();
            return true;
        }

        public bool ItemInUse(string itemId)
        {
            ItemData item = GetItem(itemId);
            return item != null && item.inUse;
        }

        /// <summary>Only an owned item can be put in use.</summary>
        public bool SetItemInUse(string itemId)
        {
            ItemData item = GetItem(itemId);
            if (item == null)
            {
                return false;
            }
            item.inUse = true;
            Save();
            return true;
        }

        public bool SetItemUnUsed(string itemId)
        {
            ItemData item = GetItem(itemId);
            if (item == null)
            {
                return false;
            }
            item.inUse = false;
            Save();
            return true;
        }

        public List<ItemData> GetItemsInUse()
        {
            return Current.items.Where(i => i.quantity > 0 && i.inUse).ToList();
        }

        private ItemData Entry(string itemId)
        {
            ItemData item = Current.items.FirstOrDefault(i => i.itemConfigId == itemId);
            if (item == null)
            {
                item = new ItemData { itemConfigId = itemId };
                Current.items.Add(item);
            }
            return item;
        }

        private void Save()
        {
            StateFile.Save(FileName, Current);
        }
    }
}
