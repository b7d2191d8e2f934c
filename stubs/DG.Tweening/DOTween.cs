// Stand-in for the DOTween plug-in (namespace DG.Tweening): src imports the namespace and calls nothing from it, so one empty type makes it exist.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
