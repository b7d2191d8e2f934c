using strange.extensions.signal.impl;
/**
 * The hero is currently wearing the costume
 * */
public class CostumeWorn: Signal<Costume>
{
}
