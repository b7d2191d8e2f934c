using strange.extensions.signal.impl;

/**
 * The super watcher, which is invincible was still taken down. Note: he will instantly get up and add 50% points to his timer.
 * */
public class SuppressedWatcherAlert: Signal
{
    
}
