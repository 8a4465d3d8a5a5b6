// Stand-in for Firebase Analytics (Firebase.Analytics): collection on or off; LogEvent prints
// the event with its parameters while collection is on. Nothing is sent.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public long Value { get; }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static bool CollectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (CollectionEnabled)
                Debug.Log("analytics: " + name + " " + string.Join(" ", parameters.Select(p => p.Name + "=" + p.Value)));
        }
    }
}
