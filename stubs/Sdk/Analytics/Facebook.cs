// Stand-in for the Facebook Unity SDK's Facebook.Unity.FB (init and app events): records, sends nothing.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public sealed class FB
    {
        /// <summary>App events logged after Init, in order: name, value to sum and parameters. Nothing is sent.</summary>
        internal static readonly List<KeyValuePair<string, object[]>> events = new List<KeyValuePair<string, object[]>>();
        internal static int activations;

        public static bool IsInitialized { get; private set; }

        /// <summary>Initialises at once and calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>Counts an app activation (an app launch or return to the app).</summary>
        public static void ActivateApp()
        {
            if (IsInitialized)
                activations++;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
                return;
            events.Add(new KeyValuePair<string, object[]>(logEvent, new object[] { valueToSum, Copy(parameters) }));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
                return;
            events.Add(new KeyValuePair<string, object[]>("fb_mobile_purchase", new object[] { logPurchase, currency, Copy(parameters) }));
        }

        private static Dictionary<string, object> Copy(Dictionary<string, object> parameters)
        {
            return parameters == null ? null : new Dictionary<string, object>(parameters);
        }
    }
}
