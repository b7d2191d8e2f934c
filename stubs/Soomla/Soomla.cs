// Stand-in for the Soomla plug-in (namespaces Soomla.Store, Soomla.Profile): src imports them and uses nothing from them, so one empty type each makes them exist.
namespace Soomla.Store
{
    public static class StoreInventory
    {
    }
}

namespace Soomla.Profile
{
    public static class SoomlaProfile
    {
    }
}
