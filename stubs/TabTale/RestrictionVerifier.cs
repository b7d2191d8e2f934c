// Replacement for the publisher SDK's restriction check: a list of restrictions is met when the player has
// at least each one's amount: of progress (State, e.g. collectibles), of an item (Item) or of a currency.
using System;
using System.Collections.Generic;

namespace TabTale
{
    public class RestrictionVerifier
    {
        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        public bool VerifyRestrictions(List<GameElementData> restrictions)
        {
            foreach (GameElementData restriction in restrictions)
            {
                if (Amount(restriction) < restriction.value)
                {
                    return false;
                }
            }
            return true;
        }

        private int Amount(GameElementData restriction)
        {
            Currency currency;
            switch (restriction.type)
            {
                case GameElementType.State:
                    return progressStateModel.GetProgress(restriction.key).value;
                case GameElementType.Item:
                    return inventoryStateModel.GetQuantity(restriction.key);
                default:
                    return Enum.TryParse(restriction.key, out currency) ? currencyStateModel.GetCurrencyAmount(currency) : 0;
            }
        }
    }
}
