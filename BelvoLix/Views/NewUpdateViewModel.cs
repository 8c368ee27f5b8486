/*
 * Backs an update prompt with two commands: one hides the update page and opens the app's store
 * listing, the other only hides the page.
 */
using System;

using Xamarin.Forms;

using BelvoLix.ViewModels;
using BelvoLix.Services;
using Plugin.LatestVersion;

namespace BelvoLix.Views
{
    public class NewUpdateViewModel : BaseViewModel
    {
        public NewUpdateViewModel()
        {
            UpdateCommand = new Command(OnUpdateCommand);
            IgnoreCommand = new Command(OnIgnoreCommand);
        }

        public async void OnUpdateCommand()
        {
            try
            {
                CrossLatestVersion.Current.CountryCode = "at";

                // The page is hidden before the store opens, and the empty catch swallows any
                // exception, so a failed store launch leaves the prompt closed with no message.
                DependencyService.Get<IUpdateService>().HideUpdatePage();
                await CrossLatestVersion.Current.OpenAppInStore();
            }
            catch
            {

            }
        }

        public void OnIgnoreCommand()
        {
            DependencyService.Get<IUpdateService>().HideUpdatePage();
        }

        public Command IgnoreCommand { get; set; }
        public Command UpdateCommand { get; set; }
    }
}
