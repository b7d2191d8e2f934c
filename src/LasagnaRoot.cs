// The boot scene's root object: starts the game's context when it wakes and is kept
// across scene loads.
using strange.extensions.context.impl;

public class LasagnaRoot : ContextView
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        context = new LasagnaContext(this);
    }
}
