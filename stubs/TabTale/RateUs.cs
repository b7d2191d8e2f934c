// Replacement for the publisher SDK's rate-us service: the player's answer to the rate-us dialog; "Rate" opens
// the game's store page.
using UnityEngine;

namespace TabTale
{
    public enum RateUsDialogResult
    {
        Close,
        Later,
        Rate
    }

    public interface IRateUsService
    {
        void DialogResultEvent(RateUsDialogResult result, bool neverAskAgain);
    }

    public class RateUsService : IRateUsService
    {
        public void DialogResultEvent(RateUsDialogResult result, bool neverAskAgain)
        {
            Debug.Log("Rate us: " + result + (neverAskAgain ? ", never ask again" : ""));
            if (result == RateUsDialogResult.Rate)
            {
                Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
            }
        }
    }
}
