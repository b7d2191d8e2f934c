// The game's own context: the SDK replacement's bindings, then what the game needs up front and
// nothing else creates; it then loads the start screen, as a device would.
using strange.extensions.context.impl;
using TabTale;
using UnityEngine;

public class LasagnaContext : SdkContext
{
    public LasagnaContext(ContextView view) : base(view)
    {
    }

    public override void Launch()
    {
        injectionBinder.GetInstance<SignalBoard>();
        injectionBinder.GetInstance<SaveGameChecker>();
        Application.LoadLevel("TapToPlay");
    }
}
