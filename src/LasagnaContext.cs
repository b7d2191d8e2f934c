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

    /// <summary>The ad board listens before the ad stand-ins, which answer a request at once.</summary>
    protected override void mapBindings()
    {
        injectionBinder.GetInstance<SignalBoard>();
        base.mapBindings();
    }

    public override void Launch()
    {
        injectionBinder.GetInstance<SaveGameChecker>();
        Application.LoadLevel("TapToPlay");
    }
}
