/*
 * Fetches the app's configuration and menu from a remote server and keeps it in a static
 * MobileAppData. It saves that data as JSON in the local application data folder and falls back to
 * the file when the fetch fails. RefreshData drives the main path on a background worker:
 * download, apply the day and expiry rules for spin-and-win, save, read the cache if needed, and
 * download images into hashed files. It then queues OnDataLoaded on the main thread, which applies
 * the theme once, and starts LoadStreets. Other workers poll for a spin-and-win entry and fetch
 * the street list, and task-returning methods query order status and post orders and reservations.
 * Nearly every step swallows exceptions, so failures show up only as null fields, empty lists or
 * false results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BelvoLix.ViewModels;
using Newtonsoft.Json;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelvoLix.Infrastructure
{
    /// <summary>
    /// All state here is static, so every caller shares one copy of the loaded data, the street
    /// list, the retry counter and the status flags. Background workers write to that state without
    /// any locking.
    /// </summary>
    public class AppDataFactory
    {
        /// <summary>
        /// Every request URL in this class is built by appending a path to this base address. A
        /// static readonly field is read once, when the class is first used, so changing the
        /// environment variable afterwards has no effect.
        /// </summary>
        private static readonly string AppDataUrl = Environment.GetEnvironmentVariable("BELVOLIX_SERVER_URL") ?? "https://reseller.example";
        /// <summary>
        /// Both constants go into paths and query strings exactly as written, because a const
        /// cannot change at run time.
        /// </summary>
        internal const string ContractNumber = "CONTRACT_NUMBER";
        internal const string ContractPin = "CONTRACT_PIN";

        /// <summary>
        /// _current is the live data behind Current. _cachedData memoises the first non-null model
        /// read from db.json, so later saves to that file are not seen through LoadDataFromCache.
        /// </summary>
        private static MobileAppData _current, _cachedData;

        /// <summary>
        /// WebClient variant that copies Timeout, in milliseconds, onto each request it creates.
        /// The image downloads below set it to 10000, which is 10 seconds.
        /// </summary>
        public class WebClientEx2 : WebClient
        {
            public int Timeout { get; set; }

            /// <summary>
            /// The same value becomes both the response timeout and the stream read/write timeout.
            /// The cast assumes an HTTP or HTTPS address; any other scheme produces a different
            /// request type, and the cast throws.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                var w = base.GetWebRequest(uri);
                w.Timeout = Timeout;
                ((HttpWebRequest)w).ReadWriteTimeout = Timeout;
                return w;
            }
        }

        /// <summary>
        /// A plain get/set over _current, with no change notification and no locking. RefreshData
        /// replaces the value from a worker thread while UI code may be reading it.
        /// </summary>
        public static MobileAppData Current
        {
            get { return _current; }
            set { _current = value; }
        }

        /// <summary>
        /// Post-load adjustments that run on the main thread. Every call re-checks the blank
        /// delivery areas and the win entry's expiry, but item trimming and the theme run only on
        /// the first call that passes the IsInited guard. A null Current makes the call a no-op and
        /// leaves IsInited false, so the one-time part still runs on a later call.
        /// </summary>
        public static void OnDataLoaded()
        {
            try
            {
                if (Current == null) return;

                // A blank or whitespace-only deliveryAreas becomes a single space, so it is
                // non-empty afterwards. A null configuration or company throws into the empty
                // catch, and the value stays unchanged.
                try {
                    if (string.IsNullOrWhiteSpace(Current.configuration.company.deliveryAreas))
                        Current.configuration.company.deliveryAreas = " ";
                } catch {}

                // CLEAR SPIN & WIN REWARD-ITEM VALIDITY
                try {
                    if (Current.winEntry != null) {
                        // ToLocalTime treats an Unspecified-kind ValidThru as UTC and leaves a
                        // Local one unchanged. An expired entry is dropped from memory only,
                        // because nothing is saved in this method.
                        if (Current.winEntry.ValidThru.ToLocalTime() < DateTime.Now) 
                            Current.winEntry = null;
                    }
                } catch {}

                // Once IsInited is true, later loads skip trimming and theming, so a theme change
                // in refreshed data is not applied by this method.
                if (!IsInited)
                {
                    #region TRIM MENU ITEM NAMES
                    try
                    {
                        // ForEach has no per-item guard: an exception on one item ends the loop at
                        // the outer catch, and the remaining items keep their surrounding
                        // whitespace.
                        if (Current != null && Current.menu != null && Current.menu.items != null &&
                            Current.menu.items.Any())
                            Current.menu.items.ForEach(x =>
                            {
                                if (!string.IsNullOrWhiteSpace(x.Name))
                                    x.names.standard = x.names.standard.Trim();
                            });
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Only the exact strings Dark and Light override the app theme. Any other
                        // appMode, including null, leaves UserAppTheme as it was.
                        if (Current.appMode == "Dark")
                        {
                            Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Dark;
                        }
                        else if (Current.appMode == "Light")
                        {
                            Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Light;
                        }
                    }
                    catch
                    {
                    }

                    // This call sits inside the one-time block, so the resource theme is built
                    // from the first data that reaches this method.
                    ChangeTheme();
                    IsInited = true;
                    #endregion
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the app's merged resource dictionaries from a single theme. The dictionaries
        /// are cleared first, so exactly one theme dictionary remains afterwards. A non-blank
        /// overrideThemeName takes precedence over Current.theme. A null Current throws before
        /// anything is cleared, and the empty catch then leaves the existing theme in place.
        /// </summary>
        public static void ChangeTheme(string overrideThemeName = "")
        {
            try
            {
                // The merchant name from the data replaces the global value only when
                // configuration, merchant and name are all non-null. Otherwise the previous global
                // value stays.
                GlobalSettings.MERCHANT_NAME = Current.configuration?.merchant?.name ?? GlobalSettings.MERCHANT_NAME;
                var mergedDic = Xamarin.Forms.Application.Current.Resources.MergedDictionaries;
                mergedDic?.Clear();

                var theme = Current.theme;
                if (!string.IsNullOrWhiteSpace(overrideThemeName))
                    theme = overrideThemeName;

                // Names are compared case-sensitively. For example, a theme of red in lower case
                // matches nothing and reaches the final else, which also picks the red theme. Any
                // unknown or null name ends there too.
                if (theme == "Amber")
                    mergedDic.Add(new Themes.AmberTheme());
                else if (theme == "Blue")
                    mergedDic.Add(new Themes.BlueTheme());
                else if (theme == "Cyan")
                    mergedDic.Add(new Themes.CyanTheme());
                else if (theme == "DeepOrange")
                    mergedDic.Add(new Themes.DeepOrangeTheme());
                else if (theme == "DeepPurple")
                    mergedDic.Add(new Themes.DeepPurpleTheme());
                else if (theme == "Green")
                    mergedDic.Add(new Themes.GreenTheme());
                else if (theme == "Indigo")
                    mergedDic.Add(new Themes.IndigoTheme());
                else if (theme == "LightGreen")
                    mergedDic.Add(new Themes.LightGreenTheme());
                else if (theme == "Lime")
                    mergedDic.Add(new Themes.LimeTheme());
                else if (theme == "Orange")
                    mergedDic.Add(new Themes.OrangeTheme());
                else if (theme == "Pink")
                    mergedDic.Add(new Themes.PinkTheme());
                else if (theme == "Purple")
                    mergedDic.Add(new Themes.PurpleTheme());
                else if (theme == "Teal")
                    mergedDic.Add(new Themes.TealTheme());

                else if (theme == "Red")
                    mergedDic.Add(new Themes.RedTheme());
                else if (theme == "DeepBlack")
                    mergedDic.Add(new Themes.DeepBlackTheme());
                else if (theme == "Black")
                    mergedDic.Add(new Themes.BlackTheme());
                else if (theme == "BlackCyan")
                    mergedDic.Add(new Themes.BlackCyanTheme());
                else if (theme == "RedGreen")
                    mergedDic.Add(new Themes.RedGreenTheme());
                else if (theme == "Brown")
                    mergedDic.Add(new Themes.BrownTheme());
                else if (theme == "Gray")
                    mergedDic.Add(new Themes.GrayTheme());
                else if (theme == "Yellow")
                    mergedDic.Add(new Themes.YellowTheme());
                else if (theme == "CyanBlue")
                    mergedDic.Add(new Themes.CyanBlueTheme());
                else
                    mergedDic.Add(new Themes.RedTheme());

                if (!string.IsNullOrWhiteSpace(overrideThemeName))
                    Xamarin.Forms.Application.Current.Resources = Xamarin.Forms.Application.Current.Resources;
            }
            catch {}
        }

        #region SPIN 2 WIN

        /// <summary>
        /// Counts spin-and-win retries. This class only ever increases it, so the limit of 20
        /// applies across every call to CheckSpinWin in the process.
        /// </summary>
        public static int TryCheckCount = 0;

        /// <summary>
        /// Polls the server for a spin-and-win result on a background worker. While no entry with a
        /// SpinWin value is present, the completion handler calls this method again. Tracing from
        /// zero: the first call fetches, and each empty result increments the count and calls
        /// again, so fetches happen at counts 0 through 19, 20 in total. The call made once the
        /// count reaches 20 returns at the guard.
        /// </summary>
        public static void CheckSpinWin()
        {
            try
            {
                if (TryCheckCount >= 20)
                    return;

                var bw = new BackgroundWorker();
                bw.DoWork += delegate
                {
                    var isFound = false;

                    // Only the device id varies between calls. Here ContractNumber is placed in
                    // the path, whereas the other requests send it as a query parameter.
                    var url = $"{AppDataUrl}/getspinwin/{ContractNumber}?deviceId={GlobalSettings.DEVICE_ID}";
                    try
                    {
                        // A 7-second span is passed to WebClientEx. Because of the 3-second pause
                        // below, each empty or failed attempt waits at least 3 seconds before the
                        // next one begins.
                        using (var wc = new WebClientEx(TimeSpan.FromSeconds(7))
                            .AsSylevik())
                        {
                            wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                            wc.Encoding = System.Text.Encoding.UTF8;

                            var res = wc.DownloadString(url);
                            if (!string.IsNullOrWhiteSpace(res))
                            {
                                // A reply counts only if it deserialises, reports success and
                                // carries a win object. Anything else, including malformed JSON
                                // that throws, leaves isFound false.
                                var m = JsonConvert.DeserializeObject<WinEntryResult>(res);
                                if (m != null
                                    && m.success
                                    && m.win != null)
                                {
                                    // Current is written without a null check. If no data has
                                    // loaded yet, this throws into the catch, and the entry is
                                    // neither stored nor saved.
                                    AppDataFactory.Current.winEntry = m?.win;
                                    // Saving at once puts the win entry into db.json, so a start
                                    // that falls back to the cache still has it until an expiry
                                    // check drops it.
                                    SaveCurrentData();

                                    isFound = true;
                                }
                            }
                        }
                    }
                    catch {}

                    try
                    {
                        // The pause runs on the worker thread, which delays the completion handler
                        // and therefore the next retry. A found entry skips the pause.
                        if (!isFound) System.Threading.Thread.Sleep(3 * 1000);
                    }
                    catch {}
                };

                bw.RunWorkerCompleted += delegate
                {
                    try
                    {
                        // A retry follows when there is no entry or when the entry has no SpinWin
                        // value, so a stored win whose SpinWin is null still counts as not found.
                        // If Current is null, the check throws, the catch ends the chain, and no
                        // further attempt is scheduled.
                        if (AppDataFactory.Current.winEntry == null
                            || AppDataFactory.Current.winEntry.SpinWin == null)
                        {
                            if (TryCheckCount++ < 20)
                                CheckSpinWin();
                        }
                    }
                    catch {}
                };

                // Returns immediately. The fetch, the pause and any retry all happen after this
                // method has returned.
                bw.RunWorkerAsync();
            }
            catch {}
        }

        #endregion

        /// <summary>
        /// IsCompleted is set when any refresh worker finishes, even if neither the download nor
        /// the cache produced data. IsRefreshing is true from the start of RefreshData until its
        /// worker completes.
        /// </summary>
        public static bool IsCompleted { get; set; }
        public static bool PrivacySet { get; set; }
        public static bool IsRefreshing { get; set; }
        /// <summary>
        /// Set by the first OnDataLoaded call that gets through its one-time block; from then on it
        /// skips that block.
        /// </summary>
        public static bool IsInited { get; set; }

        /// <summary>
        /// Starts one refresh cycle and returns at once. Calls are not coalesced: each call starts
        /// its own worker, and overlapping cycles write the same static fields and files.
        /// </summary>
        public static void RefreshData()
        {
            IsRefreshing = true;

            var bw = new BackgroundWorker();
            bw.DoWork += delegate
            {
                // The response is expected to be the whole MobileAppData as JSON. The contract
                // values and the device id are sent as query parameters.
                var url = $"{AppDataUrl}/app?contractNumber={ContractNumber}&contractPIN={ContractPin}&deviceId={GlobalSettings.DEVICE_ID}";
                try
                {
                    using (var wc = new WebClientEx(TimeSpan.FromSeconds(7))
                        .AsSylevik())
                    {
                        wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                        wc.Encoding = System.Text.Encoding.UTF8;

                        var res = wc.DownloadString(url);
                        if (!string.IsNullOrWhiteSpace(res))
                        {
                            // Current is replaced only by a non-null deserialised model. An empty
                            // body, a network error or a timeout keeps the previous Current, which
                            // may still be null and then triggers the cache fallback below.
                            var m = JsonConvert.DeserializeObject<MobileAppData>(res);
                            if (m != null)
                            {
                                Current = m;

                                // CLEAR SPIN & WIN ENTRIES ON NEXT DAY
                                try {
                                    // SpinIgnoreOnDay holds a day in dd.MM.yyyy form. If it
                                    // parses, under the invariant culture and with no extra
                                    // whitespace allowed, to today's date, spin-and-win is
                                    // switched off and the win entry is cleared for this load. A
                                    // value for any other day, or one that fails to parse, leaves
                                    // the server's values unchanged.
                                    if (Current.isSpin2WinEnabled && Preferences.ContainsKey("SpinIgnoreOnDay")) {
                                        var spinIgnoreOnDay = Preferences.Get("SpinIgnoreOnDay", "01.01.2022");
                                        if (!string.IsNullOrWhiteSpace(spinIgnoreOnDay)) {
                                            var parsedDate = DateTime.Today.AddDays(-1);
                                            if (DateTime.TryParseExact(spinIgnoreOnDay, "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedDate) 
                                                && parsedDate.Equals(DateTime.Today)) {
                                                Current.isSpin2WinEnabled = false;
                                                Current.winEntry = null;
                                            }
                                        }
                                    }
                                } catch {}

                                // CLEAR SPIN & WIN REWARD-ITEM VALIDITY
                                try {
                                    if (Current.winEntry != null) {
                                        // This is the same expiry rule as in OnDataLoaded, applied
                                        // before saving so that an expired entry is not written to
                                        // db.json.
                                        if (Current.winEntry.ValidThru.ToLocalTime() < DateTime.Now) 
                                            Current.winEntry = null;
                                    }
                                } catch {}

                                // For one specific merchant name, the server's company address is
                                // replaced with fixed text before saving. MERCHANT_NAME still
                                // holds its value from before this refresh, because ChangeTheme
                                // updates it only later on the main thread. A null configuration
                                // or company throws to the outer catch and skips the save below.
                                if (Current != null 
                                    && GlobalSettings.MERCHANT_NAME == "Valdavel") {
                                    Current.configuration.company.address = "Northside, 1000 & Southside";
                                }

                                // Saves the adjusted model, so db.json reflects the day rule, the
                                // expiry rule and the address replacement rather than the raw
                                // response.
                                SaveCurrentData();
                            }
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    // db.json is read only when nothing is in memory. A failed fetch that follows
                    // earlier data keeps that data instead of reading the file.
                    if (_current == null)
                        _current = LoadDataFromCache();
                }
                catch
                {
                }

                try
                {
                    if (_current != null)
                    {
                        // Images are fetched synchronously on this worker before OnDataLoaded is
                        // queued. The main-thread work therefore starts only after every download
                        // has finished or timed out.
                        LoadImages();
                        // OnDataLoaded changes the Application resources and theme, which belong
                        // to the main thread, so it is queued there. BeginInvoke does not wait, so
                        // the completion handler below may run before it.
                        Device.BeginInvokeOnMainThread(OnDataLoaded);
                    }
                }
                catch
                {
                }
            };
            // RunWorkerCompleted is raised through the synchronization context captured when
            // RunWorkerAsync was called. The flags are set whether or not data arrived.
            // LoadStreets starts only here, so it sees whatever _current ended up holding.
            bw.RunWorkerCompleted += delegate
            {
                IsRefreshing = false;
                IsCompleted = true;
                LoadStreets();
            };

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Turns each image the data refers to into a local file named by the MD5 hash of its URL,
        /// downloading only files that are not already on disk. Category and sub-category images
        /// come first, then menu items, then home images for the Clean or Gallery templates.
        /// Network access is read again before each group. Without internet, the category and item
        /// image fields are blanked and home images are skipped.
        /// </summary>
        public static void LoadImages()
        {
            try
            {
                // ConstrainedInternet counts as available, so a limited connection still
                // downloads. Local, None and Unknown do not count.
                var isNetAvailable = Connectivity.NetworkAccess == NetworkAccess.Internet
                                     || Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;

                if (_current != null)
                {
                    if (_current.menu.categories != null && _current.menu.categories.Any())
                    {
                        if (!isNetAvailable)
                            _current.menu.categories.ForEach(x => { x.image = ""; });

                        // Each category has its own try, so an exception in one category does not
                        // stop the rest.
                        _current.menu.categories.ForEach(x =>
                        {
                            try
                            {
                                // COLLECTION TYPE
                                if (x.subCategories != null && x.subCategories.Any())
                                {
                                    x.subCategories.ForEach(a =>
                                    {
                                        var url = a.ImageUrl;
                                        if (!string.IsNullOrWhiteSpace(url))
                                        {
                                            var hash = "";
                                            using (var md5 = MD5.Create())
                                            {
                                                // The file name is the hex MD5 of the UTF-8 bytes of
                                                // the URL. BitConverter turns the 16 hash bytes into
                                                // 47 characters of dash-separated pairs, and
                                                // removing the dashes leaves 32 upper-case hex
                                                // characters. The same URL therefore always maps to
                                                // the same file, and a changed URL maps to a new
                                                // one.
                                                hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url)))
                                                    .Replace("-", "");
                                            }

                                            if (!string.IsNullOrWhiteSpace(hash))
                                            {
                                                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
                                                // An existing file is reused without any check of
                                                // its age or size, so a changed image behind an
                                                // unchanged URL keeps showing the stored copy.
                                                if (!File.Exists(fullPath))
                                                {
                                                    try
                                                    {
                                                        // Sets the process-wide ServicePointManager protocol
                                                        // to TLS 1.2 alone, which affects later connections
                                                        // throughout the process, not just this download.
                                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                                                        // A null Proxy makes the request use no proxy. The
                                                        // request also gets a 10-second timeout and a fixed
                                                        // User-Agent header.
                                                        using (var wc = new WebClientEx2 {Proxy = null})
                                                        {
                                                            wc.Timeout = 10000;
                                                            wc.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                                            var stream = wc.DownloadData(url);
                                                            if (stream != null)
                                                            {
                                                                // ImageSource is assigned only after the bytes are
                                                                // written, and it points at the local file rather
                                                                // than the URL.
                                                                File.WriteAllBytes(fullPath, stream);
                                                                a.ImageSource = ImageSource.FromFile(fullPath);
                                                            }
                                                            else
                                                            {
                                                                a.image = "";
                                                                a.ImageSource = null;
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // Any download or write failure clears both the
                                                        // image field and ImageSource, so the element ends
                                                        // up with no image.
                                                        a.image = "";
                                                        a.ImageSource = null;
                                                    }
                                                }
                                                else
                                                {
                                                    a.ImageSource = ImageSource.FromFile(fullPath);
                                                }
                                            }
                                        }
                                    });
                                }

                                // The category's own image goes through the same hash, file check
                                // and download steps as its sub-categories.
                                var imageUrl = x.ImageUrl;
                                if (!string.IsNullOrWhiteSpace(imageUrl))
                                {
                                    var hash = "";
                                    using (var md5 = MD5.Create())
                                    {
                                        hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(imageUrl)))
                                            .Replace("-", "");
                                    }

                                    if (!string.IsNullOrWhiteSpace(hash))
                                    {
                                        var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
                                        if (!File.Exists(fullPath))
                                        {
                                            try
                                            {
                                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                                
                                                using (var wc = new WebClientEx2 {Proxy = null})
                                                {
                                                    wc.Timeout = 10000;
                                                    wc.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                                    var stream = wc.DownloadData(imageUrl);
                                                    if (stream != null)
                                                    {
                                                        File.WriteAllBytes(fullPath, stream);
                                                        x.ImageSource = ImageSource.FromFile(fullPath);
                                                    }
                                                    else
                                                    {
                                                        x.image = "";
                                                        x.ImageSource = null;
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                x.image = "";
                                                x.ImageSource = null;
                                            }
                                        }
                                        else
                                        {
                                            x.ImageSource = ImageSource.FromFile(fullPath);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        });
                    }

                    // Connectivity is read again here, so a connection lost or regained during the
                    // category downloads changes how items are handled.
                    isNetAvailable = Connectivity.NetworkAccess == NetworkAccess.Internet
                                     || Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;

                    #region PARSE IMAGES
                    // Offline, every item's image field is blanked. A null items list throws here,
                    // and the outer catch ends LoadImages, which skips the home images as well.
                    if (!isNetAvailable)
                        _current.menu.items.ForEach(x => { x.image = ""; });

                    if (isNetAvailable && _current.menu.items != null && _current.menu.items.Any())
                    {
                        // Only items whose image field is non-blank are considered, but the
                        // download uses ImageUrl, which is a separate property.
                        _current.menu.items
                            .FindAll(x => !string.IsNullOrWhiteSpace(x.image))
                            .ForEach(x =>
                            {
                                // The per-item try keeps one failing item from stopping the
                                // others.
                                try
                                {
                                    var url = x.ImageUrl;
                                    if (!string.IsNullOrWhiteSpace(url))
                                    {
                                        var hash = "";
                                        using (var md5 = MD5.Create())
                                        {
                                            hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url)))
                                                .Replace("-", "");
                                        }

                                        if (!string.IsNullOrWhiteSpace(hash))
                                        {
                                            var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
                                            if (!File.Exists(fullPath))
                                            {
                                                try
                                                {
                                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                                    
                                                    using (var wc = new WebClientEx2 {Proxy = null})
                                                    {
                                                        wc.Timeout = 10000;
                                                        wc.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                                        var stream = wc.DownloadData(url);
                                                        if (stream != null)
                                                        {
                                                            File.WriteAllBytes(fullPath, stream);
                                                            x.ImageSource = ImageSource.FromFile(fullPath);
                                                        }
                                                        else
                                                        {
                                                            x.image = "";
                                                            x.ImageSource = null;
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    x.image = "";
                                                    x.ImageSource = null;
                                                }
                                            }
                                            else
                                            {
                                                x.ImageSource = ImageSource.FromFile(fullPath);
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            });
                    }
                    #endregion

                    isNetAvailable = Connectivity.NetworkAccess == NetworkAccess.Internet
                                     || Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;
                    #region LOAD HOME IMAGES
                    // Home images are only written to disk. Nothing in this region updates a model
                    // field or an ImageSource.
                    if (isNetAvailable)
                    {
                        // Only the exact template names Clean and Gallery download anything. Any
                        // other template downloads nothing here.
                        if (_current.homeTemplate == "Clean")
                        {
                            try
                            {
                                // A null background becomes an empty string and skips the
                                // download. The Clean template caches just this one image.
                                var backgroundUrl = _current.background ?? "";

                                if (!string.IsNullOrWhiteSpace(backgroundUrl))
                                {
                                    var hash = "";
                                    using (var md5 = MD5.Create())
                                    {
                                        hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(backgroundUrl)))
                                            .Replace("-", "");
                                    }

                                    if (!string.IsNullOrWhiteSpace(hash))
                                    {
                                        var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
                                        if (!File.Exists(fullPath))
                                        {
                                            try
                                            {
                                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                                
                                                using (var wc = new WebClientEx2 {Proxy = null})
                                                {
                                                    wc.Timeout = 10000;
                                                    wc.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                                    var stream = wc.DownloadData(backgroundUrl);
                                                    if (stream != null)
                                                        File.WriteAllBytes(fullPath, stream);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        else if (_current.homeTemplate == "Gallery")
                        {
                            // Collects URLs from three CMS lists: background slides, special
                            // information and middle settings. Once any item in a list has a
                            // non-blank Image, the list adds the ImageUrl of every item, so blank
                            // values can enter; they are removed below.
                            var imageUrls = new List<string>();

                            try
                            {
                                if (_current.configuration?.cms?.BackgroundSlides?.Items != null
                                    && _current.configuration.cms.BackgroundSlides.Items.Any(a => 
                                        !string.IsNullOrWhiteSpace(a.Image)))
                                        _current.configuration?.cms?.BackgroundSlides?.Items.ForEach(a => 
                                            imageUrls.Add(a.ImageUrl));
                            }
                            catch {}

                            try
                            {
                                if (_current.configuration?.cms?.SpecialInformationSettings?.Items != null
                                    && _current.configuration.cms.SpecialInformationSettings.Items.Any(a => 
                                        !string.IsNullOrWhiteSpace(a.Image)))
                                        _current.configuration?.cms?.SpecialInformationSettings?.Items.ForEach(a => 
                                            imageUrls.Add(a.ImageUrl));   
                            }
                            catch {}

                            try
                            {
                                if (_current.configuration?.cms?.MiddleSettings?.Items != null
                                    && Current.configuration.cms.MiddleSettings.Items.Any(a => 
                                        !string.IsNullOrWhiteSpace(a.Image)))
                                        _current.configuration?.cms?.MiddleSettings?.Items.ForEach(a => 
                                            imageUrls.Add(a.ImageUrl));
                            }
                            catch { }

                            // Drops blank URLs. Duplicates remain, but a repeated URL hashes to
                            // the same file, and the second pass finds it already on disk.
                            imageUrls.RemoveAll(x => string.IsNullOrWhiteSpace(x));

                            if (imageUrls.Any())
                            {
                                imageUrls.ForEach(url =>
                                {
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(url))
                                        {
                                            var hash = "";
                                            using (var md5 = MD5.Create())
                                            {
                                                hash = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url)))
                                                    .Replace("-", "");
                                            }
    
                                            if (!string.IsNullOrWhiteSpace(hash))
                                            {
                                                var fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), hash);
                                                if (!File.Exists(fullPath))
                                                {
                                                    try
                                                    {
                                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                                        
                                                        using (var wc = new WebClientEx2 {Proxy = null})
                                                        {
                                                            wc.Timeout = 10000;
                                                            wc.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                                            var stream = wc.DownloadData(url);
                                                            if (stream != null)
                                                                File.WriteAllBytes(fullPath, stream);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                });
                            }
                        }
                    }
                    #endregion
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fetches the street list on a background worker, only when app data exists; otherwise it
        /// does nothing. No completion handler is attached, so callers cannot tell when Streets was
        /// updated and read whatever list is there.
        /// </summary>
        public static void LoadStreets()
        {
            if (_current != null)
            {
                var bw = new BackgroundWorker();
                bw.DoWork += delegate
                {
                    var url = $"{AppDataUrl}/streets?contractNumber={ContractNumber}&contractPIN={ContractPin}";
                    try
                    {
                        // Unlike the other requests, this WebClientEx is created without a
                        // TimeSpan.
                        using (var wc = new WebClientEx()
                            .AsSylevik())
                        {
                            wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                            wc.Encoding = System.Text.Encoding.UTF8;

                            var res = wc.DownloadString(url);
                            if (!string.IsNullOrWhiteSpace(res))
                            {
                                var m = JsonConvert.DeserializeObject<StreetsResult>(res);
                                // A null or empty results list does not replace Streets, so a
                                // reply with no streets keeps the previous list and file.
                                if (m != null && m.results != null && m.results.Any())
                                {
                                    Streets = m.results ?? new List<StreetData>();
                                    SaveStreets();
                                }
                            }
                        }
                    }
                    catch {}

                    try
                    {
                        // The cache is read only if Streets is still empty after the fetch, so
                        // data already in memory is never overwritten by the file.
                        if (Streets == null || !Streets.Any())
                            Streets = LoadStreetsFromCache();
                    }
                    catch {}
                };

                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Overwrites streets.json with the whole list. A null list writes nothing, and an empty
        /// list writes an empty JSON array.
        /// </summary>
        public static void SaveStreets()
        {
            try
            {
                var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "streets.json");

                if (Streets != null)
                {
                    File.WriteAllText(settingsFile, JsonConvert.SerializeObject(Streets));
                }
            }
            catch
            {
            }
        }

        public static void SaveCurrentData()
        {
            try
            {
                // db.json is the single cache file for the app model, and each save replaces its
                // contents completely.
                var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "db.json");

                if (_current != null)
                {
                    // ReferenceLoopHandling.Ignore skips a property whose value loops back to an
                    // object already being serialised, instead of throwing.
                    var serializedData = JsonConvert.SerializeObject(_current, Formatting.None,
                        new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                    // A write failure is swallowed and not reported to the caller.
                    File.WriteAllText(settingsFile, serializedData);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads streets.json and always returns a list. A missing file, blank text, a JSON null or
        /// a parse error all give an empty list rather than null.
        /// </summary>
        public static List<StreetData> LoadStreetsFromCache()
        {
            List<StreetData> result = null;
            try
            {
                var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "streets.json");
                if (File.Exists(settingsFile))
                {
                    var text = File.ReadAllText(settingsFile);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        var deserialized = JsonConvert.DeserializeObject<List<StreetData>>(text);
                        if (deserialized != null)
                            result = deserialized;
                    }
                }
            }
            catch
            {
            }

            return result ?? new List<StreetData>();
        }

        /// <summary>
        /// Shared street list that starts empty. LoadStreets replaces the reference from a worker
        /// thread, and readers get whichever list was assigned last.
        /// </summary>
        public static List<StreetData> Streets = new List<StreetData>();

        /// <summary>
        /// One street with its postal code, region and city, filled from the streets reply or from
        /// the cache file.
        /// </summary>
        public class StreetData
        {
            public string Street { get; set; }
            public string PostalCode { get; set; }
            public string Region { get; set; }
            public string City { get; set; }
        }

        /// <summary>
        /// Shape of the streets reply; the list sits under the JSON key results.
        /// </summary>
        public class StreetsResult
        {
            public List<StreetData> results { get; set; }
        }

        /// <summary>
        /// A reply that carries only a success flag; SendReservation uses it.
        /// </summary>
        public class ServiceSuccessResult
        {
            public bool success { get; set; }
        }

        /// <summary>
        /// Reply to a pushed order: the order id, a transaction URL and a numeric confirmation
        /// value, alongside the success flag.
        /// </summary>
        public class PushOrderResult
        {
            public bool success { get; set; }
            public string orderId { get; set; }
            public string transactionUrl { get; set; }
            public int confirmationValue { get; set; }
        }

        /// <summary>
        /// Returns the model from db.json, memoised in _cachedData. After a non-null model has been
        /// read, later calls return that same object. While the file is missing or unreadable, each
        /// call tries again. The next-day spin-and-win rule is applied only when the file is
        /// actually read.
        /// </summary>
        public static MobileAppData LoadDataFromCache()
        {
            if (_cachedData != null)
                return _cachedData;

            MobileAppData result = null;
            try
            {
                var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "db.json");
                if (File.Exists(settingsFile))
                {
                    var text = File.ReadAllText(settingsFile);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        var deserialized = JsonConvert.DeserializeObject<MobileAppData>(text);
                        if (deserialized != null)
                            result = deserialized;
                    }
                }
            }
            catch
            {
            }

            // The result is stored even when it is null, so the early return above skips the file
            // only after real data has been loaded.
            _cachedData = result;

            // CLEAR SPIN & WIN ENTRIES ON NEXT DAY
            try {
                if (_cachedData != null) {
                    // The same SpinIgnoreOnDay rule as in RefreshData, so data restored from the
                    // cache respects an ignore day set for today.
                    if (_cachedData.isSpin2WinEnabled && Preferences.ContainsKey("SpinIgnoreOnDay")) {
                        var spinIgnoreOnDay = Preferences.Get("SpinIgnoreOnDay", "01.01.2022");
                        if (!string.IsNullOrWhiteSpace(spinIgnoreOnDay)) {
                            var parsedDate = DateTime.Today.AddDays(-1);
                            if (DateTime.TryParseExact(spinIgnoreOnDay, "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedDate) 
                                && parsedDate.Equals(DateTime.Today)) {
                                _cachedData.isSpin2WinEnabled = false;
                                _cachedData.winEntry = null;
                            }
                        }
                    }
                }
            } catch {}
            
            return _cachedData;
        }

        /// <summary>
        /// Order status payload. Status and ConfirmationValue are numeric codes that this class
        /// does not interpret, and it also carries creation and transfer dates.
        /// </summary>
        public class StatusData
        {
            public string Id { get; set; }
            public int Status { get; set; }
            public int ConfirmationValue { get; set; }
            public string ConfirmationMessage { get; set; }
            public bool IsOnTheWay { get; set; }
            public DateTime TransferDate { get; set; }
            public DateTime CreationDate { get; set; }
        }

        /// <summary>
        /// Holds a success flag, the status data and a message; it sits under the result key of the
        /// order status reply.
        /// </summary>
        public class ServiceResult
        {
            public bool Success { get; set; }
            public StatusData Data { get; set; }
            public string Message { get; set; }
        }

        public class StatusServiceResult
        {
            public ServiceResult result { get; set; }
        }

        /// <summary>
        /// Runs a blocking WebClient request on a thread-pool task. A blank id, a network error, a
        /// timeout or an unreadable reply all give a result whose inner Success is false and whose
        /// Data is null.
        /// </summary>
        public static Task<StatusServiceResult> GetOrderStatus(string orderId)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(orderId))
                {
                    return new StatusServiceResult
                    {
                        result = new ServiceResult
                        {
                            Success = false
                        }
                    };
                }

                var url = $"{AppDataUrl}/orderstatus?contractNumber={ContractNumber}&contractPIN={ContractPin}&orderId={orderId}";
                try
                {
                    // Order requests allow 15 seconds, longer than the 7 used for app data and
                    // spin-and-win.
                    using (var wc = new WebClientEx(TimeSpan.FromSeconds(15))
                        .AsSylevik())
                    {
                        wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                        wc.Encoding = System.Text.Encoding.UTF8;

                        var res = wc.DownloadString(url);
                        if (!string.IsNullOrWhiteSpace(res))
                        {
                            // Any reply that deserialises is returned as it is, even if its result
                            // is null or reports failure, so callers have to check both levels.
                            var m = JsonConvert.DeserializeObject<StatusServiceResult>(res);
                            if (m != null)
                                return m;
                        }
                    }
                }
                catch { }

                return new StatusServiceResult
                {
                    result = new ServiceResult
                    {
                        Success = false
                    }
                };
            });
        }

        /// <summary>
        /// Posts the order as JSON and returns the server's reply. A null model, a failure, or an
        /// empty or unreadable reply gives success false with no order id.
        /// </summary>
        public static Task<PushOrderResult> PushOrder(PushOrderModel model)
        {
            return Task.Run(() =>
            {
                if (model == null)
                {
                    return new PushOrderResult
                    {
                        success = false
                    };
                }

                var url = $"{AppDataUrl}/pushorder";
                try
                {
                    using (var wc = new WebClientEx(TimeSpan.FromSeconds(15))
                        .AsSylevik())
                    {
                        wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                        wc.Encoding = System.Text.Encoding.UTF8;
                        
                        // UploadString with POST sends the serialised model as the body with the
                        // JSON content type set above, and returns the response body as text.
                        var res = wc.UploadString(new Uri(url), "POST", JsonConvert.SerializeObject(model));
                        if (!string.IsNullOrWhiteSpace(res))
                        {
                            var m = JsonConvert.DeserializeObject<PushOrderResult>(res);
                            if (m != null)
                                return m;
                        }
                    }
                }
                catch { }

                return new PushOrderResult
                {
                    success = false
                };
            });
        }

        /// <summary>
        /// Posts a reservation and reduces the reply to its success flag. Every failure, including
        /// a null model or an unreadable reply, returns false, so false alone does not show whether
        /// the server was reached.
        /// </summary>
        public static Task<bool> SendReservation(ReservationModel model)
        {
            return Task.Run(() =>
            {
                if (model == null)
                    return false;

                var url = $"{AppDataUrl}/createreservation";
                try
                {
                    using (var wc = new WebClientEx(TimeSpan.FromSeconds(15))
                        .AsSylevik())
                    {
                        wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                        wc.Encoding = System.Text.Encoding.UTF8;

                        var res = wc.UploadString(new Uri(url), "POST", JsonConvert.SerializeObject(model));
                        if (!string.IsNullOrWhiteSpace(res))
                        {
                            var m = JsonConvert.DeserializeObject<ServiceSuccessResult>(res);
                            if (m != null)
                                return m.success;
                        }
                    }
                }
                catch { }

                return false;
            });
        }
    }
}
