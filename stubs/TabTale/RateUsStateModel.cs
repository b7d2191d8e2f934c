// Replacement for the publisher SDK's rate-us state. The game keeps its own "NeverShow" choice in
// PlayerPrefs and reads nothing from this model, so it holds no state here.
namespace TabTale
{
    public class RateUsStateModel
    {
    }
}
