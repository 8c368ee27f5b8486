/*
 * Supplies a merchant contact page with its address, phone, email, tax number, payment methods and
 * hours, and with commands to open a map, call, write an email or close the page. The constructor
 * copies every value once from the cart in CurrentState and from the company block of
 * AppDataFactory.Current.configuration, so later changes there are not picked up by an existing
 * instance. Each command runs an async void handler. The map, dialer and mail handlers swallow
 * exceptions, so a failing platform feature leaves the page as it is. Calls go to the cleaned
 * company phone, or for some merchant names to a branch number the user picks from an action
 * sheet.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using BelvoLix.Infrastructure;

namespace BelvoLix.ViewModels
{
    public class ContactPageViewModel : BaseViewModel
    {

        public ContactPageViewModel()
        {
            Title = GlobalSettings.MERCHANT_NAME;
            AddressLine1 = CurrentState.Cart.MerchantAddressLine1;
            AddressLine2 = CurrentState.Cart.MerchantAddressLine2;

            // A null address line concatenates as empty, so a missing first line still yields a
            // string such as ", 1100 Wien".
            FullAddress = AddressLine1 + ", " + AddressLine2;
            // Passing an empty string when the company or phone is missing makes Phone an empty
            // string rather than null.
            Phone = CleanPhoneNumber(AppDataFactory.Current.configuration?.company?.phone ?? "");
            CompanyName = AppDataFactory.Current.configuration?.company?.name;
            Email = AppDataFactory.Current.configuration?.company?.email;
            VatNumber = AppDataFactory.Current.configuration?.company?.uidNumber;
            // The register number is the fallback when the UID number is null, empty or
            // whitespace.
            if (string.IsNullOrWhiteSpace(VatNumber))
            {
                VatNumber = AppDataFactory.Current.configuration?.company?.registerNumber;
            }
            PaymentMethods = AppDataFactory.Current.configuration?.company?.paymentMethods;
            OpeningHours = AppDataFactory.Current.configuration?.company?.openingTimes;
            // The prefix is always added, so a missing value for today's ordering times leaves
            // just "Heute: ".
            DeliveryHours = "Heute: " + AppDataFactory.Current.configuration?.company?.todaysOrderingTimes;

            // If reading the cart coordinate throws, Latitude keeps its default of 0. The same
            // holds for Longitude below.
            try
            {
                Latitude = CurrentState.Cart.MerchantLatitude;
            }
            catch (Exception)
            {

            }
            try
            {
                Longitude = CurrentState.Cart.MerchantLongitude;
            }
            catch (Exception)
            {

            }

            // Each command is created once here and wraps a handler that takes no parameter.
            OpenNavigationCommand = new Command(OnOpenNavigationCommand);
            MakeCallCommand = new Command(OnMakeCallCommand);
            SendMailCommand = new Command(OnSendMailCommand);
            CloseCommand = new Command(OnCloseCommand);
        }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string FullAddress { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string VatNumber { get; set; }
        public string PaymentMethods { get; set; }
        public string DeliveryHours { get; set; }
        public string OpeningHours { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public Command OpenNavigationCommand { get; set; }
        public Command MakeCallCommand { get; set; }
        public Command SendMailCommand { get; set; }
        public Command CloseCommand { get; set; }

        /// <summary>
        /// Dismisses the page by popping the top modal page from the Shell navigation stack.
        /// </summary>
        public async void OnCloseCommand()
        {
            await Shell.Current.Navigation.PopModalAsync();
        }

        public async void OnOpenNavigationCommand()
        {
            try
            {
                // Uses the coordinates captured in the constructor. If they could not be read, the
                // location is 0,0.
                await Map.OpenAsync(new Location(Latitude, Longitude), new MapLaunchOptions
                {
                    Name = GlobalSettings.MERCHANT_NAME,
                    NavigationMode = NavigationMode.Default
                });
            }
            catch (Exception)
            {

            }
        }
        public async void OnMakeCallCommand()
        {
            // Branch phone numbers are fixed in code per merchant name. Every other name dials the
            // configured company Phone.
            if (GlobalSettings.MERCHANT_NAME == "Valdavel")
            {
                var filialen = new List<string>() { "Favoriten - 10. Bezirk", "Aspern - 22. Bezirk" };
                // The sheet returns the tapped label, or the cancel text or null when dismissed.
                var result = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());
                string call_to = "";
                // Cancelling gives a result that matches no branch label, so call_to stays empty
                // and nothing is dialed.
                if (result != null && !string.IsNullOrWhiteSpace(result))
                {
                    if (result == filialen[0])
                    {
                        call_to = "004310000001";
                    }
                    else if (result == filialen[1])
                    {
                        call_to = "004310000002";
                    }
                    if (!string.IsNullOrWhiteSpace(call_to))
                    {
                        try
                        {
                            PhoneDialer.Open(call_to);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }
            else if (GlobalSettings.MERCHANT_NAME == "Gardaren" || GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up" || GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up 16" || GlobalSettings.MERCHANT_NAME == "Gardaren Keep Up 6")
            {
                var filialen = new List<string>() { "Mariahilf", "Ottakring" };
                var result = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());
                string call_to = "";
                if (result != null && !string.IsNullOrWhiteSpace(result))
                {
                    if (result == filialen[0])
                    {
                        call_to = "004310000003";
                    }
                    else if (result == filialen[1])
                    {
                        call_to = "004310000004";
                    }
                    if (!string.IsNullOrWhiteSpace(call_to))
                    {
                        try
                        {
                            PhoneDialer.Open(call_to);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }

            else if (GlobalSettings.MERCHANT_NAME == "Grill & Wok" || GlobalSettings.MERCHANT_NAME == "Grill und Wok")
            {
                // This group has three branches, so the selection check below has an extra case.
                var filialen = new List<string>() { "Filiale Linz", "Filiale Sattledt", "Filiale Haid" };
                var result = await Shell.Current.DisplayActionSheet("Filiale wählen", "Abbrechen", null, filialen.ToArray());
                string call_to = "";
                if (result != null && !string.IsNullOrWhiteSpace(result))
                {
                    if (result == filialen[0])
                    {
                        call_to = "004310000005";
                    }
                    else if (result == filialen[1])
                    {
                        call_to = "004310000006";
                    }
                    else if (result == filialen[2])
                    {
                        call_to = "004310000007";
                    }

                    if (!string.IsNullOrWhiteSpace(call_to))
                    {
                        try
                        {
                            PhoneDialer.Open(call_to);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }

            else
            {
                try
                {
                    // Phone may be an empty string when the configuration had no phone number.
                    PhoneDialer.Open(Phone);
                }
                catch (Exception)
                {

                }
            }
        }

        public async void OnSendMailCommand()
        {
            try
            {
                // Opens a mail draft with the fixed subject "Kontaktanfrage", an empty body and
                // the company Email as recipient.
                await Xamarin.Essentials.Email.ComposeAsync("Kontaktanfrage", "", Email);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Turns a configured phone number into a digits-only local form. Null or whitespace input
        /// returns an empty string.
        /// </summary>
        private static string CleanPhoneNumber(string str)
        {
            var res = "";
            if (!string.IsNullOrWhiteSpace(str))
            {
                // Spaces are removed and "+" becomes "00" before the non-digits are stripped, so
                // the international prefix survives as digits. For example, " +43 664 123 "
                // becomes "+43664123", then "0043664123".
                res = (RemoveNonNumericValues(string.IsNullOrWhiteSpace(str) ? "Unbekannt" : str.Trim().Replace(" ", string.Empty).Replace("+", "00")) ?? "").Trim();
                if (res.StartsWith("+43"))
                {
                    res = "0" + res.Substring(3);
                }
                // Replaces the "0043" country prefix with a single trunk zero. For example,
                // "0043664123" becomes "0664123".
                if (res.StartsWith("0043"))
                {
                    res = "0" + res.Substring(4);
                }
            }
            return res;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise every character outside 0 to 9 is
        /// removed, which is why callers convert "+" to digits first.
        /// </summary>
        private static string RemoveNonNumericValues(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return System.Text.RegularExpressions.Regex.Replace(value, "[^0-9]", "");
        }
    }
}
