/*
 * StrangeIoC signal with no payload, notifying listeners on Dispatch.
 */
using strange.extensions.signal.impl;

public class PowerupUpgradedFirstTimeInShop: Signal
{
}
