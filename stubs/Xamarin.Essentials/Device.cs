// Stand-in for Xamarin.Essentials (not the real library): device info, network, location, geocoding; the device stand-in sets the location.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("Xamarin.Forms.Platform.Android")]

namespace Xamarin.Essentials
{
    /// <summary>
    /// Platform and network access are fixed at Android and Internet here, and the last known
    /// location and placemark are values set internally, with the placemark returned for any
    /// coordinates, unlike Xamarin.Essentials, which queries the device.
    /// </summary>
    public sealed class DevicePlatform
    {
        public static readonly DevicePlatform Android = new DevicePlatform("Android");
        public static readonly DevicePlatform iOS = new DevicePlatform("iOS");

        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum NetworkAccess
    {
        None,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        internal static Location LastKnown { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(LastKnown);
    }

    public class Placemark
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string Thoroughfare { get; set; }
        public string PostalCode { get; set; }
    }

    public static class Geocoding
    {
        internal static Placemark CurrentPlacemark { get; set; }

        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var p = CurrentPlacemark;
            return Task.FromResult(p == null ? Enumerable.Empty<Placemark>() : new[] { p });
        }
    }
}
