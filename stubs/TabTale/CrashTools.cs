// Stand-in for the publisher SDK's crash reporting tools: each breadcrumb is written to the log (Debug.Log).
using UnityEngine;

namespace TabTale
{
    public interface ICrashTools
    {
        void AddBreadCrumb(string crumb);
    }

    public class CrashTools : ICrashTools
    {
        public void AddBreadCrumb(string crumb)
        {
            Debug.Log("Crash breadcrumb: " + crumb);
        }
    }
}
