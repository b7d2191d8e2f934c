// Replacement for the publisher SDK's first win in level signal.
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>The first win in a level: the level's number.</summary>
    public class FirstWinInLevelSignal : Signal<int>
    {
    }
}
