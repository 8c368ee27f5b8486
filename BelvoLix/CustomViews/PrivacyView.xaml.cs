/*
 * Privacy consent view. Its view model calls OnAccept, which stores consent under the
 * "Datenschutz" preference and sets AppDataFactory.PrivacySet. StartTimer checks that flag every
 * 200 ms and hides the view once the flag is set.
 */
using System;
using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelvoLix.CustomViews
{
    public partial class PrivacyView : ContentView
    {
        public PrivacyView()
        {
            InitializeComponent();
            BindingContext = new PrivacyViewModel(OnAccept);
        }

        void OnAccept()
        {
            Preferences.Set("Datenschutz", true);
            AppDataFactory.PrivacySet = true;
        }

        public void StartTimer()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                if (AppDataFactory.PrivacySet)
                    IsVisible = false;
                // Returning false stops the timer, so polling ends on the same tick that hides the
                // view.
                return !AppDataFactory.PrivacySet;
            });
        }
    }
}
