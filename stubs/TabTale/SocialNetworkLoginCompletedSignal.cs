// Replacement for the publisher SDK's SocialNetworkLoginCompletedSignal (social log-in).
using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>A social network log-in ended: success and the user id.</summary>
    public class SocialNetworkLoginCompletedSignal : Signal<bool, string>
    {
    }
}
