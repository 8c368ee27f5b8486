/*
 * Runs each test against a real back end and a real app process. Server starts the ResellerServer
 * back end in-process on a temporary copy of the merchant data. Phone starts the Android head as a
 * console program pointed at that server, with its own data directory. Tests write text commands
 * to the phone's input and wait for text in its combined output, and each wait looks only at
 * output after the echo of the last command sent. Server's Get and Post read and change back-end
 * state, such as orders and their status, which the phone then shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(MaxParallelThreads = 2)]

namespace BelvoLix.Tests
{
    // The back-end stand-in, in-process on a free loopback port, on a temp copy of merchant.json.
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// One client is shared by all servers. Each call blocks on .Result, since the tests run
        /// synchronously.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();
        readonly WebApplication app;
        /// <summary>
        /// Each server gets its own file, so tests running in parallel do not share back-end data.
        /// </summary>
        readonly string dataFile = Path.Combine(Path.GetTempPath(), "belvolix-" + Guid.NewGuid().ToString("N") + ".json");
        bool stopped;

        /// <summary>
        /// edit changes the parsed merchant data before it is written, as tests do to close the
        /// shop or switch the home template.
        /// </summary>
        public Server(Action<JsonNode> edit = null)
        {
            var data = JsonNode.Parse(File.ReadAllText(MerchantFile));
            edit?.Invoke(data);
            File.WriteAllText(dataFile, data.ToJsonString());
            // Port 0 lets the back end take a free port. Its first URL becomes the base of every
            // request and the phone's server address.
            app = ResellerServer.Program.Start(0, dataFile, TextWriter.Null);
            Url = app.Urls.First();
        }

        public string Url { get; }

        public static string MerchantFile
        {
            get
            {
                var file = Path.Combine(AppContext.BaseDirectory, "merchant.json");
                // Looks for merchant.json next to the test binaries, then for
                // stubs/ResellerServer/merchant.json in each parent folder going up. When none
                // exists, the last path tried is returned, and reading it in the constructor
                // fails.
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); !File.Exists(file) && dir != null; dir = dir.Parent)
                    file = Path.Combine(dir.FullName, "stubs", "ResellerServer", "merchant.json");
                return file;
            }
        }

        public JsonNode Get(string path) => JsonNode.Parse(Http.GetStringAsync(Url + path).Result);

        public JsonNode Post(string path)
        {
            var response = Http.PostAsync(Url + path, null).Result;
            Assert.True(response.IsSuccessStatusCode, path + " -> " + response.StatusCode);
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            // stopped keeps the app from being disposed twice, which happens when a test stops the
            // server early and its using block disposes it again. Deleting a file that is already
            // gone does not throw.
            if (!stopped)
                ((IDisposable)app).Dispose();
            stopped = true;
            File.Delete(dataFile);
        }
    }

    // The app as the real program (the Android head run as a console phone) in a child process.
    public sealed class Phone : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly Server server;
        /// <summary>
        /// Counts how often each echo line was sent, so a wait can find the latest echo of a
        /// repeated command.
        /// </summary>
        readonly Dictionary<string, int> sent = new Dictionary<string, int>();
        bool ownDir;
        /// <summary>
        /// Holds the output length at the time the last wait 0.5 was sent, or -1 before any was
        /// sent.
        /// </summary>
        int waitMark = -1;
        /// <summary>
        /// Holds the echo of the last command that Until searches for: "&gt; ", the command and a
        /// newline.
        /// </summary>
        string last;

        const string Address = "{\"PostalCode\":\"1060\",\"Street\":\"Gumpendorfer Straße\",\"StreetNumber\":\"5\",\"City\":\"Wien\",\"FirstName\":\"Max\",\"LastName\":\"Muster\",\"Phone\":\"0664 1234567\"}";

        // accepted: the privacy consent was given before; address: a saved delivery address (Gumpendorfer Straße 5, 1060 Wien).
        public Phone(Server server, string dataDir = null, bool accepted = true, string storeVersion = null, bool address = false)
        {
            this.server = server;
            ownDir = dataDir == null;
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("belvolix-").FullName;
            // Consent, a new device id and, optionally, the saved address are written only into a
            // fresh directory; a restart reuses the existing file.
            if (accepted && ownDir)
                File.WriteAllText(Path.Combine(DataDir, "preferences.txt"), "Datenschutz=True\nDeviceId=" + Guid.NewGuid() + "\n" + (address ? "AddressData=" + Uri.EscapeDataString(Address) + "\n" : ""));
            // When DOTNET_HOST_PATH is set, the app runs on the same dotnet host as the tests.
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                StandardInputEncoding = new UTF8Encoding(false), StandardOutputEncoding = Encoding.UTF8
            };
            info.ArgumentList.Add(typeof(BelvoLix.Droid.MainActivity).Assembly.Location);
            info.Environment["BELVOLIX_SERVER_URL"] = server.Url;
            // The app's data goes under DataDir, where the tests read orders.json and
            // preferences.txt.
            info.Environment["XDG_DATA_HOME"] = DataDir;
            // An inherited BELVOLIX_STORE_VERSION is dropped, so only storeVersion sets it.
            info.Environment.Remove("BELVOLIX_STORE_VERSION");
            if (storeVersion != null)
                info.Environment["BELVOLIX_STORE_VERSION"] = storeVersion;
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            process.BeginErrorReadLine();
            // Standard output is read in raw chunks rather than lines, so text without a trailing
            // newline still reaches the buffer. Both streams append to the same builder under its
            // lock.
            new Thread(() =>
            {
                var buffer = new char[4096];
                int n;
                while ((n = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (output) output.Append(buffer, 0, n);
            }) { IsBackground = true }.Start();
        }

        public string DataDir { get; }

        public string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>
        /// 9 is the length of DeviceId=, so the rest of the line is the id.
        /// </summary>
        public string DeviceId => File.ReadLines(Path.Combine(DataDir, "preferences.txt")).First(l => l.StartsWith("DeviceId=")).Substring(9);

        public void Send(string command)
        {
            last = "> " + command + "\n";
            sent[last] = sent.TryGetValue(last, out var n) ? n + 1 : 1;
            process.StandardInput.WriteLine(command);
        }

        // Waits until text shows in the output after the echo of the last command (its n-th echo when it was sent n times);
        // while the phone is idle, lets its main loop run on with short waits.
        public string WaitFor(string text, int seconds = 20) => Until(s => s.Contains(text), "'" + text + "'", seconds);

        public string WaitForMatch(string pattern, int seconds = 20) => Until(s => Regex.IsMatch(s, pattern), "/" + pattern + "/", seconds);

        string Until(Func<string, bool> done, string what, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            var seen = -1;
            var quiet = DateTime.UtcNow;
            while (true)
            {
                var all = Output;
                var start = last == null ? 0 : -1;
                // Finds the n-th echo of the last command, where n is its send count. With tap -
                // sent twice, the search starts after the first match and returns the second, so
                // the output of the first tap does not satisfy the wait. If an echo is not there
                // yet, after is empty and polling goes on. With nothing sent, the whole output
                // counts.
                for (var k = 0; last != null && k < sent[last] && (k == 0 || start >= 0); k++)
                    start = all.IndexOf(last, start + 1, StringComparison.Ordinal);
                var after = start < 0 ? "" : all.Substring(start);
                if (done(after))
                    return after;
                // Fails with all output so far when time runs out or the app has exited.
                if (DateTime.UtcNow > end || process.HasExited)
                    throw new XunitException($"{what} not shown within {seconds}s after '{last?.Trim()}'. Output:\n{all}");
                if (all.Length != seen)
                {
                    seen = all.Length;
                    quiet = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - quiet > TimeSpan.FromMilliseconds(500) && (waitMark < 0 || all.IndexOf("> wait 0.5", waitMark, StringComparison.Ordinal) >= 0))
                {
                    waitMark = all.Length;
                    process.StandardInput.WriteLine("wait 0.5");
                }
                Thread.Sleep(50);
            }
        }

        public string Do(string command, string text, int seconds = 20)
        {
            Send(command);
            return WaitFor(text, seconds);
        }

        // Ends this run and starts the app again on the same data.
        public Phone Restart(string storeVersion = null)
        {
            // Ownership of the directory moves to the new phone. ownDir is cleared so that Dispose
            // keeps the files, and the new instance gets the old flag back after its constructor.
            // That constructor skipped writing preferences because a directory was passed.
            var dir = ownDir;
            ownDir = false;
            Dispose();
            return new Phone(server, DataDir, storeVersion: storeVersion) { ownDir = dir };
        }

        // Opens the order tab and answers the order-type page that opens by itself.
        public string OpenMenu(string orderType = "Abholung")
        {
            WaitFor("== HomeView");
            // The first tab switch passes through a loading page, so it gets 30 seconds.
            Do("tab Bestellen", "== OrderTypeSelectorModalPage (modal)", 30);
            // Mineralwasser is a menu item, used as the sign that the menu is shown.
            return Do("tap " + orderType, "Mineralwasser");
        }

        public void Dispose()
        {
            try
            {
                // Kills the whole process tree and waits up to 5 seconds. An
                // InvalidOperationException here is ignored, so the directory is still removed.
                process.Kill(true);
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            if (ownDir)
                Directory.Delete(DataDir, true);
        }
    }
}
