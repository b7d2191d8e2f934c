// Stand-in for the UBER shader plug-in (namespace UBER): src imports the namespace and uses nothing from it, so one empty type makes it exist.
namespace UBER
{
    public static class UberShaders
    {
    }
}
