/*
 * Shows an order's status and refreshes it every five seconds while the page is visible.
 * OnAppearing starts a timer whose ticks call UpdateStatus. UpdateStatus fetches the status on a
 * background worker and then applies it on the main thread to both the shared CurrentState order
 * and the view model. OnDisappearing and each new OnAppearing retire the older timers through the
 * two fields below.
 */
using System;
using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderStatusPage : ContentPage
    {
        public OrderStatusPageViewModel viewModel { get; set; }
        /// <summary>
        /// Cleared by OnDisappearing; a timer stops after its next tick once this is false.
        /// </summary>
        bool _shouldUpdate = false;
        /// <summary>
        /// Generation number for timers. Each appearance takes the next value, and a timer keeps
        /// running only while its captured value is still current. For example, appear (1),
        /// disappear, appear (2): timer 1 stops on its next tick.
        /// </summary>
        int _timerCount = 0;

        public OrderStatusPage(PushOrderModel order, string orderId, AppDataFactory.StatusData lastData = null)
        {
            // Applies to the whole application on iOS, not just this page.
            Xamarin.Forms.Application.Current.On<iOS>().SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();
            BindingContext = viewModel = new OrderStatusPageViewModel(order, orderId, lastData);

            try
            {
                //  On iPad, show as page sheet, otherwise as form sheet.
                this.On<iOS>().SetModalPresentationStyle(Device.Idiom == TargetIdiom.Tablet ? UIModalPresentationStyle.PageSheet : UIModalPresentationStyle.FormSheet);
                this.On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
            }
            catch { }
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                AppShell.SetThemeExtras("");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _shouldUpdate = true;
            var timer = ++_timerCount;
            // Start periodic status polling every 5s while page is visible
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                UpdateStatus();
                return _shouldUpdate && timer == _timerCount; // keep timer running until page disappears or a newer timer starts
            });
        }

        void UpdateStatus()
        {
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (a, b) =>
            {
                try
                {
                    // Blocking on Result happens on the worker thread, so the UI thread is not
                    // held.
                    var ret = AppDataFactory.GetOrderStatus(viewModel.OrderId).Result;
                    // Failed or empty responses and exceptions leave the last shown status
                    // unchanged.
                    if (ret != null && ret.result != null && ret.result.Success && ret.result.Data != null)
                    {
                        // Shared state and bound properties are changed only on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (CurrentState.CurrentOrder != null)
                            {
                                CurrentState.CurrentOrder.Status = ret.result.Data;
                            }
                            viewModel.UpdateStatus(ret.result.Data);
                        });
                    }
                }
                catch { }
            };
            worker.RunWorkerAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _shouldUpdate = false;
        }
    }
}
