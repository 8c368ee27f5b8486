/*
 * Drives a screen with two checkboxes whose combined state gives IsEnabled; accepting runs the
 * action handed to the constructor, and a third command opens the privacy terms in a modal web
 * page.
 */
using BelvoLix.Infrastructure;
using BelvoLix.MaterialDesign;
using BelvoLix.Views;
using System;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class PrivacyViewModel : BaseViewModel
    {
        public PrivacyViewModel(Action onAccept)
        {
            // The caller's action runs as given; this command has no CanExecute, so it does not
            // itself check IsEnabled.
            AcceptCommand = new Command(onAccept);

            Toggle1 = new Command(OnToggle1);
            Toggle2 = new Command(OnToggle2);

            OpenDatenschutzCommand = new Command(OnOpenDatenschutzCommand);
        }

        public Command AcceptCommand { get; set; }
        public Command Toggle1 { get; set; }
        public Command Toggle2 { get; set; }
        public Command OpenDatenschutzCommand { get; set; }

        public async void OnOpenDatenschutzCommand()
        {
            // The app's requested theme is appended by its enum name, for example Dark.
            var url = $"https://reseller.shop.example/agb/YOUR_STORE_ID?theme={Application.Current.RequestedTheme.ToString()}";
            var title = "Datenschutz";
            var text = "Unsere Datenschutzbestimmungen und AGB";
            await Shell.Current.Navigation.PushModalAsync(new WebViewModalPage(title, text, url));
        }

        public void OnToggle1()
        {
            Check1 = !Check1;
        }

        public void OnToggle2()
        {
            Check2 = !Check2;
        }

        private bool _check1;
        /// <summary>
        /// Each checkbox setter also raises notifications for its icon and for IsEnabled, because
        /// those getters are computed from the backing fields and would otherwise not refresh.
        /// </summary>
        public bool Check1
        {
            get { return _check1; }
            set
            {
                _check1 = value;
                OnPropertyChanged("Check1");
                OnPropertyChanged("Check1Icon");
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool _check2;
        public bool Check2
        {
            get { return _check2; }
            set
            {
                _check2 = value;
                OnPropertyChanged("Check2");
                OnPropertyChanged("Check2Icon");
                OnPropertyChanged("IsEnabled");
            }
        }

        public string Check1Icon
        {
            get
            {
                return _check1 ? Icons.CheckBox : Icons.CheckBoxOutlineBlank;

            }
        }

        public string Check2Icon
        {
            get
            {
                return _check2 ? Icons.CheckBox : Icons.CheckBoxOutlineBlank;
            }
        }

        /// <summary>
        /// True only when both boxes are checked; Check1 true with Check2 false gives false.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _check1 && _check2;
            }
        }
    }
}
