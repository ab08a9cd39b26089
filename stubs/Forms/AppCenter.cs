// Stand-in for Microsoft.AppCenter, Analytics, Crashes and Push (not served): a plain analytics
// and push service that records Start and custom properties and delivers pushes.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }
        public static IDictionary<string, object> CustomProperties { get; private set; } = new Dictionary<string, object>();

        /// <summary>
        /// The AppCenter SDK starts each listed service with the secret. This stub ignores both
        /// arguments and only sets Configured.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }

        public static void SetCustomProperties(CustomProperties customProperties)
        {
            CustomProperties = new Dictionary<string, object>(customProperties.Properties);
        }
    }

    public class CustomProperties
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        public CustomProperties Set(string key, string value)
        {
            Properties[key] = value;
            return this;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}

namespace Microsoft.AppCenter.Push
{
    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public IDictionary<string, string> CustomData;
    }

    public static class Push
    {
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;

        /// <summary>A push arriving from the service.</summary>
        public static void Deliver(PushNotificationReceivedEventArgs push)
        {
            PushNotificationReceived?.Invoke(null, push);
        }
    }
}
