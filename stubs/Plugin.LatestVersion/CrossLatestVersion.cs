// Stand-in for Plugin.LatestVersion (not the real library): the store's latest version is env BELVOLIX_STORE_VERSION (unset: the app's own).
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        string CountryCode { get; set; }
        Task<bool> IsUsingLatestVersion();
        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new LatestVersionImplementation();
    }

    internal sealed class LatestVersionImplementation : ILatestVersion
    {
        public string CountryCode { get; set; }

        static AssemblyName App => Assembly.GetEntryAssembly()?.GetName();

        static string InstalledVersion => App?.Version?.ToString() ?? "1.0.0.0";

        static string StoreVersion
        {
            get
            {
                var v = Environment.GetEnvironmentVariable("BELVOLIX_STORE_VERSION");
                return string.IsNullOrWhiteSpace(v) ? InstalledVersion : v.Trim();
            }
        }

        public Task<bool> IsUsingLatestVersion()
        {
            return Task.FromResult(new Version(InstalledVersion) >= new Version(StoreVersion));
        }

        /// <summary>
        /// This only prints a line, while the plugin opens the app's page in the store.
        /// </summary>
        public Task OpenAppInStore()
        {
            Console.WriteLine($"[device] open store market://details?id={App?.Name} (version {StoreVersion})");
            return Task.CompletedTask;
        }
    }
}
