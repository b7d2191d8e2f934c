// Stand-in for the PoolManager plug-in (namespace PathologicalGames): src imports the namespace and uses nothing from it, so one empty type makes it exist.
namespace PathologicalGames
{
    public static class PoolManager
    {
    }
}
