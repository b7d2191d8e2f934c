// Stand-in for the Firebase analytics plug-in (namespace Firebase.Analytics), plain stand-in: src imports it and calls nothing; an event is written to the log.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("FirebaseAnalytics event: " + name);
        }
    }
}
