// Stand-in for the store requests plug-in (namespace Stores.Requests): src imports the namespace and uses nothing from it, so one empty type makes it exist.
namespace Stores.Requests
{
    public static class StoreRequests
    {
    }
}
