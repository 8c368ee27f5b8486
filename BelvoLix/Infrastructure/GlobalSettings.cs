/*
 * Static settings: a merchant name that can be changed, and a device id that is created as a new
 * GUID on first read and stored in Preferences.
 */
using System;
using Xamarin.Essentials;

namespace BelvoLix.Infrastructure
{
    public static class GlobalSettings
    {
        public static string MERCHANT_NAME { get; set; } = "BelvoLix";

        public static string DEVICE_ID
        {
            get
            {
                if (!Preferences.ContainsKey("DeviceId"))
                {
                    Preferences.Set("DeviceId", Guid.NewGuid().ToString());
                }
                // Later reads return the stored value, so the id stays the same across launches as
                // long as preferences are kept.
                return Preferences.Get("DeviceId", "");
            }
        }
    }
}
