// Stand-in for the DevelopersToolBox plug-in: src imports the namespace and uses nothing from it, so one empty type makes it exist.
namespace DevelopersToolBox
{
    public static class ToolBox
    {
    }
}
