/*
 * Page for a shopping cart item that focuses its editor shortly after appearing and unfocuses it
 * when leaving.
 */
using BelvoLix.Infrastructure;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemNotePage : ContentPage
	{
		public ShoppingCartItem Item { get; set; }

		public ItemNotePage()
		{
			// This setting applies to the whole application: named font sizes stop following iOS
			// accessibility text scaling.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

			this.InitializeComponent();

			Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
		}

		public ItemNotePage(ShoppingCartItem item)
		{
			this.InitializeComponent();

			Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

			// Item and BindingContext hold the same instance, so bindings resolve against the
			// passed item.
			BindingContext = Item = item;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					editor.Focus();
				});

				// Returning false makes the timer fire once.
				return false;
			});
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Unfocus is queued to the main thread, and any exception it throws is discarded.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					editor.Unfocus();
				}
				catch { }
			});
		}
	}
}
