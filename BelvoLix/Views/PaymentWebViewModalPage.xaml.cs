/*
 * Shows a payment web page in a modal with a title and subtitle, and polls the current order's
 * status while the page is visible. OnAppearing starts a five-second timer that runs UpdateStatus
 * on a BackgroundWorker. The worker fetches the order status and stores a changed status on the
 * main thread. Once the status is nonzero, it closes this modal and opens the order status page.
 * OnDisappearing clears the flag that the timer callback returns, which ends the polling.
 */
using BelvoLix.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.ComponentModel;
using System;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentWebViewModalPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Returned by the timer callback; while true the timer keeps firing, and OnDisappearing
        /// sets it false so the next tick stops it.
        /// </summary>
        bool _shouldUpdate;
        /// <summary>
        /// Set before the first navigation to the status page and never reset, so later ticks that
        /// still see a nonzero status do not pop and push again.
        /// </summary>
        bool isStatusOpened = false;

        public PaymentWebViewModalPage()
        {
            // Turns off accessibility scaling of named font sizes for the whole iOS application,
            // not only this page.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<iOS>(), false);

            InitializeComponent();

            try
            {
                // Tablets get a page sheet and other idioms a form sheet; the empty catch ignores
                // any failure of these iOS-specific calls.
                On<iOS>().SetModalPresentationStyle(Device.Idiom == TargetIdiom.Tablet ? UIModalPresentationStyle.PageSheet : UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch { }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one always uses a form sheet, fills the
        /// labels, loads the url into the web view and wires the close button.
        /// </summary>
        public PaymentWebViewModalPage(string title, string subTitle, string url)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<iOS>(), false);


            InitializeComponent();

            try
            {
                On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
                On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch { }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }

            lblTitle.Text = title;
            lblSubTitle.Text = subTitle;
            webView.Source = url;

            // TouchEffect runs the command on tap, so closing goes through OnCloseCommand.
            Xamarin.CommunityToolkit.Effects.TouchEffect.SetCommand(btnClose, new Command(() => OnCloseCommand()));
        }

        protected override void OnAppearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
            base.OnAppearing();
            _shouldUpdate = true;
            // The first status check runs five seconds after the page appears.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                UpdateStatus();
                return _shouldUpdate;
            });
        }

        void UpdateStatus()
        {
            // A new worker per tick keeps the blocking .Result wait off the UI thread.
            var backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += (a, b) =>
            {
                try
                {
                    var ret = AppDataFactory.GetOrderStatus(CurrentState.CurrentOrder.OrderId).Result;
                    if (ret != null && ret.result != null && ret.result.Success && ret.result.Data != null)
                    {
                        bool updated = false;
                        if (CurrentState.CurrentOrder != null)
                        {
                            // A status counts as changed when none is stored yet or its Status
                            // value differs from the fetched one.
                            if (CurrentState.CurrentOrder.Status == null ||
                                CurrentState.CurrentOrder.Status.Status != ret.result.Data.Status)
                            {
                                updated = true;
                            }
                        }

                        if (updated)
                        {
                            // Updating and saving the order runs on the main thread; failures
                            // there are ignored.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    CurrentState.CurrentOrder.Status = ret.result.Data;
                                    CurrentState.SaveOrders();
                                }
                                catch
                                {
                                }
                            });
                        }

                        // Any status other than 0 ends the payment step, while 0 leaves polling
                        // running.
                        if (ret.result.Data.Status != 0)
                        {
                            try
                            {
                                if (!isStatusOpened)
                                {
                                    isStatusOpened = true;

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // This modal is popped first so the status page replaces
                                        // it rather than stacking above it.
                                        await Shell.Current.Navigation.PopModalAsync();
                                        await Shell.Current.Navigation.PushModalAsync(new OrderStatusPage(CurrentState.CurrentOrder.Order, CurrentState.CurrentOrder.OrderId, CurrentState.CurrentOrder.Status), true);
                                    });
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch { }
            };

            backgroundWorker.RunWorkerAsync();
        }

        protected override void OnDisappearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
            base.OnDisappearing();
            _shouldUpdate = false;
        }


        /// <summary>
        /// async void so it can run from the Command lambda; it pops the topmost modal.
        /// </summary>
        public async void OnCloseCommand()
        {
            await Shell.Current.Navigation.PopModalAsync();
        }
    }
}
