// Replacement for the publisher SDK's energy system: the player's lives. Playing consumes them; while
// below the maximum they come back one at a time, one every "EnergyChargeSeconds" (general parameter) by
// the machine's clock; a charge (paid with coins, a gift) adds them at once. Kept in EnergyState.json in
// the data folder. "MaxEnergy" (general parameter) sets the maximum.
using System;

namespace TabTale
{
    public class EnergySystemService
    {
        private class State
        {
            public int amount = -1;
            // When the refill under way started; lives come back one per interval from here.
            public DateTime chargeStart;
        }

        private const string FileName = "EnergyState.json";

        [Inject]
        public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

        [Inject]
        public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

        private State state;

        public int MaxEnergy
        {
            get { return generalParameterConfigModel.GetInt("MaxEnergy", 5); }
        }

        public int EnergyAmount
        {
            get { return Current.amount; }
        }

        public bool IsEnergyEmpty
        {
            get { return EnergyAmount <= 0; }
        }

        public bool IsEnergyFull
        {
            get { return EnergyAmount >= MaxEnergy; }
        }

        public bool IsEnergyPartial
        {
            get { return !IsEnergyEmpty && !IsEnergyFull; }
        }

        private TimeSpan ChargeInterval
        {
            get { return TimeSpan.FromSeconds(Math.Max(1, generalParameterConfigModel.GetInt("EnergyChargeSeconds", 1800))); }
        }

        /// <summary>The state with the lives the clock has brought back since it was last read.</summary>
        private State Current
        {
            get
            {
                if (state == null)
                {
                    state = StateFile.Load<State>(FileName);
                    if (state.amount < 0)
                    {
                        state.amount = MaxEnergy;
                        Save();
                    }
                }
                if (state.amount < MaxEnergy)
                {
                    DateTime now = DateTime.Now;
                    int charged = (int)Math.Min(MaxEnergy - state.amount, Math.Max(0, (now - state.chargeStart).Ticks / ChargeInterval.Ticks));
                    if (charged > 0)
                    {
                        state.amount += charged;
                        state.chargeStart = state.amount >= MaxEnergy ? now : state.chargeStart + TimeSpan.FromTicks(ChargeInterval.Ticks * charged);
                        Save();
                        energyChargeCompleteSignal.Dispatch();
                    }
                }
                return state;
            }
        }

        /// <summary>Takes lives if there are that many; the refill clock starts when they drop from full.</summary>
        public bool ConsumeEnergy(int amount)
        {
            State current = Current;
            if (amount < 0 || current.amount < amount)
            {
                return false;
            }
            if (current.amount >= MaxEnergy)
            {
                current.chargeStart = DateTime.Now;
            }
            current.amount -= amount;
            Save();
            return true;
        }

        /// <summary>Adds lives up to the maximum; notify sends EnergyChargeCompleteSignal.</summary>
        public void ChargeEnergy(int amount, bool notify = true)
        {
            State current = Current;
            current.amount = Math.Min(MaxEnergy, current.amount + Math.Max(0, amount));
            if (current.amount >= MaxEnergy)
            {
                current.chargeStart = DateTime.Now;
            }
            Save();
            if (notify)
            {
                energyChargeCompleteSignal.Dispatch();
            }
        }

        /// <summary>Time until the next life comes back, as minutes:seconds (or the given TimeSpan format); "" when full.</summary>
        public string TimeLeftUntilNextCharge(string format)
        {
            State current = Current;
            if (current.amount >= MaxEnergy)
            {
                return "";
            }
            TimeSpan left = current.chargeStart + ChargeInterval - DateTime.Now;
            if (left < TimeSpan.Zero)
            {
                left = TimeSpan.Zero;
            }
            return left.ToString(format ?? @"mm\:ss");
        }

        private void Save()
        {
            StateFile.Save(FileName, state);
        }
    }
}
