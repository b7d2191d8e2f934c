/*
 * Argument-less StrangeIoC signal whose Dispatch runs all listeners.
 */
using strange.extensions.signal.impl;

public class PausePanelModalOpen: Signal
{
}
