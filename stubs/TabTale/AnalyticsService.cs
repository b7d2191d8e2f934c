// Stand-in for the publisher SDK's analytics service: each event is written to the log (Debug.Log).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Analytics
{
    public interface IAnalyticsService
    {
        /// <summary>Bit mask of the analytics back ends events go to.</summary>
        long Targets { get; set; }
        void LogEvent(string eventName, IDictionary<string, object> eventParams, bool timed);
    }

    public class AnalyticsService : IAnalyticsService
    {
        public long Targets { get; set; }

        public void LogEvent(string eventName, IDictionary<string, object> eventParams, bool timed)
        {
            string values = eventParams == null ? "" : string.Join(", ", eventParams.Select(p => p.Key + "=" + Describe(p.Value)));
            Debug.Log("Analytics event " + eventName + (timed ? " (timed)" : "") + ": " + values);
        }

        private static string Describe(object value)
        {
            IDictionary<string, object> dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                return "{" + string.Join(", ", dictionary.Select(p => p.Key + "=" + Describe(p.Value))) + "}";
            }
            IEnumerable<object> list = value as IEnumerable<object>;
            if (list != null && !(value is string))
            {
                return "[" + string.Join(", ", list.Select(Describe)) + "]";
            }
            return value == null ? "null" : value.ToString();
        }
    }
}
