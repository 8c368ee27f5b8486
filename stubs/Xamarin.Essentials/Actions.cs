// Stand-in for Xamarin.Essentials (not the real library): device actions (map, dial, mail, haptics), printed as "[device] ..." lines.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every action here only prints a "[device]" line and completes at once, unlike
    /// Xamarin.Essentials, which opens the maps, dialer or mail app or vibrates the device.
    /// </summary>
    public enum NavigationMode
    {
        Default
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[device] map {0},{1} {2}", location.Latitude, location.Longitude, options?.Name));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine("[device] dial " + number);
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine($"[device] mail to {string.Join(",", to ?? new string[0])} subject {subject}" + (string.IsNullOrEmpty(body) ? "" : " body " + body));
            return Task.CompletedTask;
        }
    }

    public enum HapticFeedbackType
    {
        LongPress
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type)
        {
            Console.WriteLine("[device] haptic " + type);
        }
    }
}
