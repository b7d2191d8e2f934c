using strange.extensions.signal.impl;

/**
 * Watcher started normal beam live concept
 * */
public class WatcherSpreadingNormalBeam: Signal
{
}
