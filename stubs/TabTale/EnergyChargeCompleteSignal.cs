// Replacement for the publisher SDK's energy charge complete signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>Lives were added (one by the refill timer, or a charge).</summary>
    public class EnergyChargeCompleteSignal : Signal
    {
    }
}
