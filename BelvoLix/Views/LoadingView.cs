/*
 * Shows a startup screen with an animation, a title or logo and a gradient background, then waits
 * for app data before replacing the application's main page. OnAppearing applies the theme from
 * cached data, starts the gradient rotation except on Android, and launches WaitUntilDataLoaded.
 * That method refreshes data every 1.5 seconds until AppDataFactory.Current is set, caches and
 * shows the logo, and then routes to DisabledPage, to a privacy overlay, or to AppShell. The anim
 * flag is shared: OnAppearing sets it, OnDisappearing clears it, and the repeat callback of the
 * rotation reads it. IsFinished ends the privacy polling timer once navigation has been scheduled.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;
using BelvoLix.Renderers;
using BelvoLix.CustomViews;
using System.Security.Cryptography;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingView : ContentPage
    {
        /// <summary>
        /// Read by the repeat callback in AnimateAngle. While it is true, the 0–360 rotation starts
        /// again after each 2000 ms run.
        /// </summary>
        private bool anim = false;
        /// <summary>
        /// The privacy timer returns !IsFinished, so setting this to true stops that timer after
        /// the current tick.
        /// </summary>
        private bool IsFinished = false;

        public LoadingView()
        {
            try
            {
                // Turns off iOS accessibility scaling for named font sizes across the whole
                // application. Any exception is swallowed so the page is still built.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            }
            catch { }

            this.InitializeComponent();

            try
            {
                var list = new List<string>() { "grocery" };
                // Orders the list by random Guid keys and takes the first entry. With a single
                // entry the result is always "grocery".
                var AnimationName = list.OrderBy(x => Guid.NewGuid()).ToList().FirstOrDefault();
                lottieView.Animation = AnimationName;
            }
            catch { }

            try
            {
                txtTitle.Text = Infrastructure.GlobalSettings.MERCHANT_NAME;
                // The view model is bound to the page and supplies Logo. If Logo is non-blank, the
                // text title is hidden so that only the logo shows.
                var bind = new LoadingViewViewModel();
                this.BindingContext = bind;

                if (!string.IsNullOrWhiteSpace(bind.Logo))
                {
                    txtTitle.IsVisible = false;
                }
            }
            catch { }
        }

        private async void AnimateAngle()
        {            
            try
            {
                // WhenAll over one task just awaits that Task.Run. The animation goes from 0 to
                // 360, is cast to int, and runs at a 20 ms rate for 2000 ms with linear easing. It
                // repeats while the callback returns anim.
                await Task.WhenAll(
                    Task.Run(() =>
                    {
                        (new Animation(i => gradientBackground.BackgroundGradientAngle = (int)i, 0, 360, null, null)).Commit(this, "CounterAnimation", 20, 2000, Easing.Linear, (a, b) => { }, () => anim);
                    })
                );
            }
            catch { }
        }

        protected override void OnDisappearing()
        {
            // Once anim is cleared, the repeat callback returns false, so the rotation stops at
            // the end of its current cycle.
            anim = false;
            base.OnDisappearing();
        }

        void LoadThemeConfiguration()
        {
            try
            {
                // Uses cached data so the title and colours can be set before the network refresh
                // in WaitUntilDataLoaded finishes. A null cache leaves the defaults in place.
                var conf = Infrastructure.AppDataFactory.LoadDataFromCache();
                if(conf != null)
                {                    
                    try
                    {
                        // The cached merchant name replaces the title only when it is non-blank.
                        if(!string.IsNullOrWhiteSpace(conf.configuration?.merchant?.name))
                        {
                            txtTitle.Text = conf.configuration?.merchant?.name ?? Infrastructure.GlobalSettings.MERCHANT_NAME;
                        }
                    }
                    catch { }

                    if (!string.IsNullOrWhiteSpace(conf.theme))
                    {
                        var th = conf.theme;
                        var start = "";
                        var end = "";
                        // Maps a theme name to a pair of hex colours using exact, case-sensitive
                        // matches. Any other name, for example "blue", falls through to the dark
                        // grey default pair.
                        if (th == "Amber")
                        {
                            start = "#FF8F00";
                            end = "#FFAB00";
                        }
                        else if (th == "Blue")
                        {
                            start = "#1976D2";
                            end = "#1463B2";
                        }
                        else if (th == "Cyan")
                        {
                            start = "#34BDEF";
                            end = "#36AEDA";
                        }
                        else if (th == "DeepOrange")
                        {
                            start = "#F4511E";
                            end = "#D44418";
                        }
                        else if (th == "DeepPurple")
                        {
                            start = "#351548";
                            end = "#A774C7";
                        }
                        else if (th == "Green")
                        {
                            start = "#00C853";
                            end = "#079F49";
                        }
                        else if (th == "Indigo")
                        {
                            start = "#3F51B5";
                            end = "#536DFE";
                        }
                        else if (th == "LightGreen")
                        {
                            start = "#689F38";
                            end = "#598334";
                        }
                        else if (th == "Lime")
                        {
                            start = "#9E9D24";
                            end = "#AEEA00";
                        }
                        else if (th == "Orange")
                        {
                            start = "#EF6C00";
                            end = "#C55F05";
                        }
                        else if (th == "Pink")
                        {
                            start = "#E91E63";
                            end = "#F06292";
                        }
                        else if (th == "Purple")
                        {
                            start = "#8c0c6b";
                            end = "#B11C89";
                        }
                        else if (th == "Teal")
                        {
                            start = "#00897B";
                            end = "#1DE9B6";
                        }
                        else if (th == "Red")
                        {
                            start = "#F64D50";
                            end = "#C82A2D";
                        }
                        else if (th == "DeepBlack")
                        {
                            start = "#000000";
                            end = "#000000";
                        }
                        else if (th == "Black")
                        {
                            start = "#000000";
                            end = "#000000";
                        }
                        else if (th == "BlackCyan")
                        {
                            start = "#000000";
                            end = "#000000";
                        }
                        else if (th == "RedGreen")
                        {
                            start = "#40A22F";
                            end = "#318323";
                        }
                        else if (th == "Yellow")
                        {
                            start = "#FDED40";
                            end = "#EFDF2E";
                        }
                        else if (th == "CyanBlue")
                        {
                            start = "#0C2336";
                            end = "#214663";
                        }
                        else if (th == "Brown")
                        {
                            start = "#CBBBA0";
                            end = "#C0A16C";
                        }
                        else
                        {
                            start = "#212121";
                            end = "#333333";
                        }

                        // The start hex goes to the end colour and the end hex to the start
                        // colour. For "Blue" this gives a start colour of #1463B2 and an end
                        // colour of #1976D2.
                        gradientBackground.BackgroundGradientEndColor = Color.FromHex(start);
                        gradientBackground.BackgroundGradientStartColor = Color.FromHex(end);
                    }
                }
            }
            catch { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Applies the theme before the main-thread work below, so the first frames already
                // show the cached colours.
                LoadThemeConfiguration();
            }
            catch { }

            Device.BeginInvokeOnMainThread(async () =>
            {                
                // anim is set before AnimateAngle runs so that the first repeat check keeps the
                // rotation going.
                anim = true;
                await Task.Delay(20);
                if (DeviceInfo.Platform != DevicePlatform.Android)
                {
                    AnimateAngle();
                }
                // Not awaited, because the method is async void. It runs on its own and ends by
                // replacing Application.Current.MainPage.
                WaitUntilDataLoaded();
            });
        }

        /// <summary>
        /// Called through Task.Run, so the download happens off the UI thread. The only UI changes
        /// are marshalled back with BeginInvokeOnMainThread.
        /// </summary>
        void AssignLogo()
        {
            try
            {
                // Does nothing if a logo is already shown, for example one set through the view
                // model binding.
                if(imgLogo.Source == null)
                {
                    var img = Infrastructure.AppDataFactory.Current.logo ?? "";
                    if (!string.IsNullOrWhiteSpace(img))
                    {
                        var fileName = "";
                        // The file name is the MD5 of the URL's UTF-8 bytes, written as 32 hex
                        // characters. BitConverter produces pairs such as "AB-CD", and the dashes
                        // are stripped, so the same URL always maps to the same cache file.
                        using (var md5 = MD5.Create())
                        {
                            var bytes = System.Text.Encoding.UTF8.GetBytes(img);
                            var hash = md5.ComputeHash(bytes);
                            fileName = BitConverter.ToString(hash).Replace("-", "");
                        }
                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
                            // If the cache file already exists, this method neither downloads nor
                            // sets a source.
                            if (!File.Exists(tempPath))
                            {
                                try
                                {
                                    // Sets TLS 1.2 on ServicePointManager, which affects the whole
                                    // process, before the request is made.
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                    using (var client = new Infrastructure.AppDataFactory.WebClientEx2() { Proxy = null })
                                    {
                                        client.Timeout = 10000;
                                        client.Headers.Add(HttpRequestHeader.UserAgent, "SyleVik");
                                        var data = client.DownloadData(img);
                                        if (data != null)
                                        {
                                            // The bytes are written before ImageSource.FromFile is
                                            // created so that the source points at a complete
                                            // file. Setting the logo also hides the text title.
                                            File.WriteAllBytes(tempPath, data);
                                            var imgSource = ImageSource.FromFile(tempPath);
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                imgLogo.Source = imgSource;
                                                txtTitle.IsVisible = false;
                                            });
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loops until data arrives, then chooses the next page. No step has a timeout, so without
        /// data this method keeps polling.
        /// </summary>
        async void WaitUntilDataLoaded()
        {
            do
            {
                // Starts a refresh only when none is running, so each 1.5 second pass never stacks
                // a second refresh on a running one.
                if (!Infrastructure.AppDataFactory.IsRefreshing)
                {
                    Infrastructure.AppDataFactory.RefreshData();
                }

                await Task.Delay(1500);

                if (Infrastructure.AppDataFactory.Current != null)
                {
                    // Awaited, so any logo download finishes, fails or times out before the loop
                    // checks Current again.
                    await Task.Run(() => AssignLogo());
                }

            } while (Infrastructure.AppDataFactory.Current == null);

            if(Infrastructure.AppDataFactory.Current != null)
            {
                // A disabled merchant sends the user to DisabledPage and ends the method. Android
                // gets a 1 second delay before the page swap, as it does for AppShell.
                if (!Infrastructure.AppDataFactory.Current.enabled)
                {
                    var disabledView = new DisabledPage();
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        await Task.Delay(1000);
                    }
                    Application.Current.MainPage = disabledView;
                    return;
                }
            }


            var PrivacyAnswered = false;
            try
            {                
                // Only the presence of the key matters; its stored value is never read.
                PrivacyAnswered = Preferences.ContainsKey("Datenschutz") ? true : false;
            }
            catch { }
            // The flag is stored on the factory because the timer below polls it. Whatever later
            // sets it to true is what lets this page continue.
            Infrastructure.AppDataFactory.PrivacySet = PrivacyAnswered;

            if (!Infrastructure.AppDataFactory.PrivacySet)
            {
                // Every 200 ms, the timer shows the activity indicator once privacy is set. When
                // both IsCompleted and PrivacySet are true, it schedules the switch to AppShell.
                // IsFinished is set before that hop to the main thread, so the same tick returns
                // false and no second AppShell is created.
                Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
                {
                    try
                    {
                        if (Infrastructure.AppDataFactory.PrivacySet)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if(activity.Opacity == 0)
                                {
                                    activity.Opacity = 1;
                                }
                            });                            
                        }
                    }
                    catch { }

                    if (Infrastructure.AppDataFactory.IsCompleted && Infrastructure.AppDataFactory.PrivacySet)
                    {
                        IsFinished = true;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var appShellView = new AppShell();
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                await Task.Delay(1000);
                            }
                            Application.Current.MainPage = appShellView;
                        });
                    }                    
                    return !IsFinished;
                });

                // Hides the activity indicator and fades in the privacy overlay over 250 ms. The
                // privacyView timer is started before the fade.
                activity.Opacity = 0;
                privacy.Opacity = 0;
                privacy.IsVisible = true;
                privacyView.StartTimer();
                await privacy.FadeTo(1, 250, Easing.CubicIn);
            }
            else
            {
                // Privacy was already answered, so this branch only polls IsCompleted every 200 ms
                // before switching to AppShell.
                do
                {
                    await Task.Delay(200);
                } while (!Infrastructure.AppDataFactory.IsCompleted);

                IsFinished = true;                
                var appShellView = new AppShell();
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await Task.Delay(1000);
                }
                Application.Current.MainPage = appShellView;
            }
        }
    }
}
