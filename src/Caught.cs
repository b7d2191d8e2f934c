using strange.extensions.signal.impl;

/** Hero caught by watcher or monster angry */
public class Caught: Signal
{
}
