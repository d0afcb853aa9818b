// Stand-in for the Firebase Unity SDK (FirebaseApp, DependencyStatus, Firebase.Analytics.FirebaseAnalytics): records, sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        /// <summary>Nothing to install here: the dependencies are always available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    /// <summary>
    /// Carries no name or value here, unlike Firebase's Parameter, which is built from a name and a
    /// string, long or double value; a logged event keeps only how many parameters it had.
    /// </summary>
    public class Parameter
    {
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Events logged while collection was enabled, in order (name and parameters). Nothing is sent.</summary>
        internal static readonly List<KeyValuePair<string, Parameter[]>> events = new List<KeyValuePair<string, Parameter[]>>();
        internal static readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();
        internal static bool collectionEnabled = true;
        internal static TimeSpan minimumSessionDuration = TimeSpan.FromSeconds(10);
        internal static TimeSpan sessionTimeoutDuration = TimeSpan.FromMinutes(30);

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
        }

        public static void SetMinimumSessionDuration(TimeSpan timeSpan)
        {
            minimumSessionDuration = timeSpan;
        }

        public static void SetSessionTimeoutDuration(TimeSpan timeSpan)
        {
            sessionTimeoutDuration = timeSpan;
        }

        public static void SetUserProperty(string name, string property)
        {
            if (!collectionEnabled)
                return;
            if (property == null)
                userProperties.Remove(name);
            else
                userProperties[name] = property;
        }

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!collectionEnabled)
                return;
            events.Add(new KeyValuePair<string, Parameter[]>(name, parameters ?? new Parameter[0]));
        }
    }
}
