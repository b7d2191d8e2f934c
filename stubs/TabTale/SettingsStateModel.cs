// Replacement for the publisher SDK's settings state: the player's account settings, here whether the
// player is eligible for the promotion offered to payers (set by a paid in-app purchase), kept in
// SettingsState.json in the data folder.
namespace TabTale
{
    public class SettingsStateModel
    {
        private class State
        {
            public bool eligibleForPromotion;
        }

        private const string FileName = "SettingsState.json";

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        public bool EligibleForPromotion()
        {
            return Current.eligibleForPromotion;
        }

        public void SetEligibleForPromotion()
        {
            Current.eligibleForPromotion = true;
            StateFile.Save(FileName, Current);
        }
    }
}
