// Replacement for the publisher SDK's currency state: the player's balance of each currency, kept in
// CurrencyState.json in the data folder.
using System;
using System.Collections.Generic;

namespace TabTale
{
    public class CurrencyStateModel
    {
        private class State
        {
            public Dictionary<Currency, int> balances = new Dictionary<Currency, int>();
        }

        private const string FileName = "CurrencyState.json";

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        /// <summary>The balance as a currency element (key = the currency's name).</summary>
        public GameElementData GetCurrency(Currency currency)
        {
            return new GameElementData(GameElementType.Currency, currency.ToString(), GetCurrencyAmount(currency));
        }

        public int GetCurrencyAmount(Currency currency)
        {
            int amount;
            return Current.balances.TryGetValue(currency, out amount) ? amount : 0;
        }

        public bool SufficientCurrency(Currency currency, int amount)
        {
            return GetCurrencyAmount(currency) >= amount;
        }

        public bool IncreaseCurrency(Currency currency, int amount)
        {
            Current.balances[currency] = GetCurrencyAmount(currency) + amount;
            StateFile.Save(FileName, Current);
            return true;
        }

        /// <summary>Takes the amount only when the balance covers it.</summary>
        public bool DecreaseCurrency(Currency currency, int amount)
        {
            if (!SufficientCurrency(currency, amount))
            {
                return false;
            }
            Current.balances[currency] = GetCurrencyAmount(currency) - amount;
            StateFile.Save(FileName, Current);
            return true;
        }

        /// <summary>A currency element's key names the currency (e.g. "SOFT"); other keys change nothing.</summary>
        public bool IncreaseCurrency(GameElementData element)
        {
            Currency currency;
            return Enum.TryParse(element.key, out currency) && IncreaseCurrency(currency, element.value);
        }

        public bool DecreaseCurrency(GameElementData element)
        {
            Currency currency;
            return Enum.TryParse(element.key, out currency) && DecreaseCurrency(currency, element.value);
        }
    }
}
