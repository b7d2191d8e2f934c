using strange.extensions.signal.impl;
using TabTale;

/**
 * Request app view to switch to mode that the card is in full screen
 * */
public class CharacterSelectionShowBig : Signal<ItemConfigData, string>
{
    
}
