// Stand-in for the Unity engine's UnityEngine.Purchasing namespace: src imports it and uses nothing from it, so one small type makes it exist.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
