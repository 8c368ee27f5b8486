/*
 * Collects a reservation request prefilled from the contact data in CurrentState.Cart, validates
 * it and sends it through AppDataFactory.SendReservation. ToReservationModel flattens the bound
 * properties into a ReservationModel, merging date and time into one string. While sending,
 * IsProcessing, ProcessAnimation, ProcessingText and ProcessingLoop drive a progress view that
 * either switches to a success state or is hidden again with an error alert.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class ReservationViewModel : BaseViewModel
    {
        public ReservationModel ToReservationModel()
        {
            // Date contributes only its day part as dd.MM.yyyy; the time comes from Time as
            // two-digit hours and minutes joined by a space, so 18:05 appends "18 05", and the
            // hour stored in Date itself is ignored.
            var model = new ReservationModel
            {
                ContractNumber = "CONTRACT_NUMBER",
                ContractPIN = "CONTRACT_PIN",
                Date = Date.ToString("dd.MM.yyyy") + " " + string.Format("{0:00}", Time.Hours) + " " + string.Format("{0:00}", Time.Minutes),
                Email = Email,
                FirstName = FirstName,
                LastName = LastName,
                Id = Id,
                Note = Note ?? "",
                PersonCount = PersonCount,
                Phone = Phone ?? "",
            };
            // Note is already non-null here; this also turns a whitespace-only note into an empty
            // string, while Phone only gets null replaced.
            if (string.IsNullOrWhiteSpace(model.Note))
            {
                model.Note = "";
            }

            return model;
        }

        public string Id { get; set; }
        private bool _isProcessing;
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        /// <summary>
        /// Starts true so the processing animation loops until a successful send sets it false.
        /// </summary>
        private bool _processingLoop = true;
        public bool ProcessingLoop
        {
            get { return _processingLoop; }
            set
            {
                _processingLoop = value;
                OnPropertyChanged("ProcessingLoop");
            }
        }



        private string _processAnimation = "foodloading";
        public string ProcessAnimation
        {
            get { return _processAnimation; }
            set
            {
                _processAnimation = value;
                OnPropertyChanged("ProcessAnimation");
            }
        }

        private string _processingText = "Ihre Anfrage wird gesendet ...";
        public string ProcessingText
        {
            get { return _processingText; }
            set
            {
                _processingText = value;
                OnPropertyChanged("ProcessingText");
            }
        }


        public List<int> PersonCounts { get; set; }

        private string _firstName ;
        private string _lastName ;
        private string _phone ;
        private string _email ;
        private TimeSpan _time;
        private DateTime _date ;
        private DateTime _minDate ;
        private DateTime _maxDate;
        private int _personCount ;
        private string _note ;

        public Command BackCommand { get; set; }
        public Command CompleteReservationCommand { get; set; }
        public ReservationViewModel()
        {
            // One id per view model, so every send from this same screen carries the same Id.
            Id = Guid.NewGuid().ToString();
            BackCommand = new Command(OnBackCommand);
            // Contact fields come from the cart trimmed, with null treated as empty; names are
            // also title-cased.
            FirstName = ToTitleCase((CurrentState.Cart.FirstName ?? "").Trim());
            LastName = ToTitleCase((CurrentState.Cart.LastName ?? "").Trim());
            Phone = (CurrentState.Cart.Phone ?? "").Trim();
            Email = (CurrentState.Cart.Email ?? "").Trim();
            {
                // Defaults to 18:00 on the next day, selectable from tomorrow up to two months
                // from today, for 1 to 100 people starting at 1.
                Time = new TimeSpan(18, 0, 0);
                Date = DateTime.Today.AddDays(1).AddHours(18);
                MinDate = DateTime.Today.AddDays(1);
                MaxDate = DateTime.Today.AddMonths(2);
                PersonCounts = Enumerable.Range(1, 100).Select(x => x).ToList();
                PersonCount = 1;
                CompleteReservationCommand = new Command(OnCompleteReservationCommand);
            }
        }



        public async void OnCompleteReservationCommand()
        {
            // Checks run in the order first name, last name, phone, email and stop at the first
            // blank one with its own alert; note and person count are not checked.
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihren Vornamen ein!", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihren Nachnamen ein!", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(Phone))
            {
                await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihre Telefonnummer ein!", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(Email))
            {
                await Shell.Current.DisplayAlert("Fehler", "Bitte geben Sie Ihre E-Mail Adresse ein!", "OK");
                return;
            }
            IsProcessing = true;
            bool success = await AppDataFactory.SendReservation(ToReservationModel());
            // The fixed 1.5 second wait follows the send whatever its outcome, so the progress
            // view shows for at least that long.
            await Task.Delay(1500);
            if (success)
            {
                // On success IsProcessing stays true, leaving the progress view up with the
                // success animation no longer looping; only a failure hides it and shows an alert,
                // leaving the entered data in place for another try.
                ProcessAnimation = "success";
                ProcessingText = "Ihre Anfrage wurde erfolgreich gesendet";
                ProcessingLoop = false;
            }
            else
            {
                IsProcessing = false;
                await Shell.Current.DisplayAlert("Fehler", "Während des Sendens Ihrer Reservierungsanfrage ist ein unbekannter Fehler aufgetreten! Bitte versuchen Sie den Vorgang später erneut!", "OK");
            }
        }

        public async void OnBackCommand()
        {
            await Shell.Current.Navigation.PopAsync();
        }



        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("Date");
            }
        }

        public DateTime MinDate
        {
            get { return _minDate; }
            set
            {
                _minDate = value;
                OnPropertyChanged("MinDate");
            }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set
            {
                _maxDate = value;
                OnPropertyChanged("MaxDate");
            }
        }

        public int PersonCount
        {
            get { return _personCount; }
            set
            {
                _personCount = value;
                OnPropertyChanged("PersonCount");
            }
        }
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChanged("Note");
            }
        }
        /// <summary>
        /// TextInfo.ToTitleCase leaves words that are entirely upper case unchanged, so the text is
        /// lowered first: "eXAMPLE wORD" and "EXAMPLE WORD" both become "Example Word". Blank or
        /// whitespace input returns an empty string.
        /// </summary>
        public string ToTitleCase(string text)
        {

            if (!string.IsNullOrWhiteSpace(text))
            {
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
            }
            return "";
        }


    }


    /// <summary>
    /// Plain data carrier passed to SendReservation; Date holds the preformatted date and time
    /// string built in ToReservationModel.
    /// </summary>
    public class ReservationModel
    {
        public ReservationModel()
        {

        }
        public string Id { get; set; }
        public string ContractNumber { get; set; }
        public string ContractPIN { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Date { get; set; }
        public int PersonCount { get; set; }
        public string Note { get; set; }

    }
}
