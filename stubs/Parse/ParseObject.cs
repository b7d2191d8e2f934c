// Stand-in for the Parse plug-in (namespace Parse), plain stand-in: src imports the namespace and uses nothing from it, so one empty type makes it exist.
namespace Parse
{
    public class ParseObject
    {
    }
}
