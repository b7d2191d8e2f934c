using strange.extensions.signal.impl;

/**
 * Watcher started alert beam live concept
 * */
public class WatcherSpreadingAlertBeam: Signal
{
}
