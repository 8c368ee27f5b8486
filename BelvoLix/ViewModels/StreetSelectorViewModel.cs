/*
 * Drives a modal street picker for the shared cart. Setting PostalCode loads the matching streets
 * from AppDataFactory.Streets into AllStreets and clears the visible list. RefreshFilter then
 * narrows AllStreets by the typed Street prefix. Picking a street writes it to CurrentState.Cart
 * and closes the modal. PostalCode must be set before RefreshFilter runs with three or more
 * characters, because AllStreets is null until then.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class StreetSelectorViewModel : BaseViewModel
    {
        public Command<string> SelectStreetCommand { get; set; }
        public StreetSelectorViewModel()
        {
            SelectStreetCommand = new Command<string>(OnSelectStreetCommand);
        }

        public async void OnSelectStreetCommand(string selectedStreet)
        {
            CurrentState.Cart.Street = selectedStreet;
            await Shell.Current.Navigation.PopModalAsync();
        }

        private string _postalCode = "";

        public string PostalCode
        {
            get { return _postalCode; }
            set
            {
                _postalCode = value;
                OnPropertyChanged("PostalCode");
                // Each postal code change reloads the candidates and empties the visible results,
                // so old matches are not kept.
                UpdateAllStreets();
            }
        }


        private string _street = "";

        public string Street
        {
            get { return _street; }
            set
            {
                _street = value;
                // Changing Street does not refilter; callers must invoke RefreshFilter.
                OnPropertyChanged("Street");
            }
        }





        public void RefreshFilter()
        {
            // Fewer than three non-blank characters gives an empty list: "Ma" shows nothing, while
            // "Mai" filters.
            if (string.IsNullOrWhiteSpace(Street) || Street.Length < 3)
            {
                Streets = new ObservableCollection<AppDataFactory.StreetData>();
                return;
            }

            // This is a case-insensitive prefix match: "mai" matches "Main Street". Entries with a
            // null Street are skipped.
            var items = AllStreets.FindAll(x => x.Street != null && x.Street.StartsWith(Street, StringComparison.OrdinalIgnoreCase));
            if (!items.Any())
            {
                // When nothing matches, the typed text is offered as one entry using the cart's
                // city, postal code and region. For example, "oak LANE" becomes "Oak Lane".
                items.Add(new AppDataFactory.StreetData { City = CurrentState.Cart.City, PostalCode = CurrentState.Cart.PostalCode, Region = CurrentState.Cart.Region, Street = ToTitleCase(Street ?? "") });
            }
            Streets = new ObservableCollection<AppDataFactory.StreetData>(
               items);
        }

        public string ToTitleCase(string text)
        {

            if (!string.IsNullOrWhiteSpace(text))
            {
                // The text is lowercased first because TextInfo.ToTitleCase leaves all-uppercase
                // words unchanged.
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
            }
            return "";
        }


        public void UpdateAllStreets()
        {
            // The postal code must match the whole value, ignoring case.
            AllStreets = AppDataFactory.Streets.FindAll(x => x.PostalCode != null && x.PostalCode.Equals(PostalCode, StringComparison.OrdinalIgnoreCase));
            Streets = new ObservableCollection<AppDataFactory.StreetData>();
        }

        private ObservableCollection<AppDataFactory.StreetData> _streets;
        public ObservableCollection<AppDataFactory.StreetData> Streets
        {
            // When unset, the getter returns a new empty collection without storing it, so
            // bindings never get null.
            get { return _streets ?? new ObservableCollection<AppDataFactory.StreetData>(); }
            set
            {
                _streets = value;
                OnPropertyChanged("Streets");
            }
        }


        private List<AppDataFactory.StreetData> _allStreets;
        public List<AppDataFactory.StreetData> AllStreets
        {
            get { return _allStreets; }
            set
            {
                _allStreets = value;
                OnPropertyChanged("AllStreets");
            }
        }

    }
}
