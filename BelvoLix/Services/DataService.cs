/*
 * Serves the app's menu, office, promotion, choice and delivery-area data by filtering the lists
 * held on AppDataFactory.Current, and wraps each result in an already-completed Task so callers
 * can await it without any real asynchronous work. The same global object also drives the business
 * rules here: the Spin2Win gate, the payment methods parsed from a comma-separated company
 * setting, and whether the merchant is open, which both IsMerchantOpen and GetOpeningTimes derive
 * from the single string that GetTodaysOpeningHours returns. The order type is kept on
 * CurrentState.Cart, so SetOrderType and GetCurrentOrderType share that state. When the
 * configuration is missing or cannot be parsed, most methods fall back to an empty list or a fixed
 * default rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BelvoLix.Infrastructure;
using BelvoLix.ViewModels;
using BelvoLix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using MenuItem = BelvoLix.Infrastructure.MenuItem;

namespace BelvoLix.Services
{
    public class DataService : IDataService
    {
        /// <summary>
        /// Filters the configured offices with the caller's predicate, then drops any office whose
        /// Name is blank. Any exception, including one thrown by the predicate or by a null
        /// predicate, is swallowed and yields an empty list.
        /// </summary>
        public Task<List<Office>> GetOffices(Func<Office, bool> expression)
        {
            try
            {
                var offices = (AppDataFactory.Current?.configuration?.offices) ?? new List<Office>();
                offices = offices.Where(expression).ToList();
                return Task.FromResult(offices.Where(x=> !string.IsNullOrWhiteSpace(x.Name)).ToList());
            }
            catch
            {

            }
            return Task.FromResult(new List<Office>());
        }

        /// <summary>
        /// Unlike GetOffices, these lookup methods have no try/catch, so an exception thrown by the
        /// predicate reaches the caller; a missing menu yields an empty list, or null for the
        /// single-item lookups.
        /// </summary>
        public Task<List<Category>> GetCategoriesAsync(Func<Category, bool> expression)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.categories ?? new List<Category>()).Where(expression).ToList());
        }

        public Task<Category> GetCategoryAsync(string id)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.categories ?? new List<Category>()).FirstOrDefault(x => x.id == id));
        }

        public Task<List<MenuItem>> GetItemsAsnyc(Func<MenuItem, bool> expression)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.items ?? new List<MenuItem>()).Where(expression).ToList());
        }

        public Task<MenuItem> GetItemAsnyc(string id)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.items ?? new List<MenuItem>()).FirstOrDefault(x=> x.id == id));
        }

        /// <summary>
        /// Returns true only when Spin2Win is enabled, the user has not dismissed it for today, and
        /// there is either no win entry or its ValidThru has passed in local time. Current is not
        /// null-checked here, so a missing Current throws and the outer catch returns false.
        /// </summary>
        public bool ShouldShowSpin2Win()
        {
            try
            {
                if (AppDataFactory.Current.isSpin2WinEnabled)
                {
                    try
                    {
                        // The stored day uses the exact format dd.MM.yyyy with invariant culture;
                        // any other text fails to parse, and the check is then skipped rather than
                        // hiding the wheel.
                        if (Preferences.ContainsKey("SpinIgnoreOnDay"))
                        {
                            var day = Preferences.Get("SpinIgnoreOnDay", "01.01.2022");
                            if (!string.IsNullOrWhiteSpace(day))
                            {
                                var checkDate = DateTime.Today.AddDays(-1);
                                if (DateTime.TryParseExact(day, "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out checkDate))
                                {
                                    if (checkDate.Equals(DateTime.Today))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        
                    }

                    // With no previous win recorded, the user may spin.
                    if (AppDataFactory.Current.winEntry == null)
                    {
                        return true;
                    }

                    if (AppDataFactory.Current.winEntry.ValidThru.ToLocalTime() <= DateTime.Now)
                    {
                        return true;
                    }
                    
                }
            }
            catch
            {
                
            }

            return false;
        }

        /// <summary>
        /// Parses today's hours into a range string for TimeBasedEntityClassHelper.IsActiveNow. It
        /// returns true whenever the hours are blank, in neither recognised shape, or throw while
        /// being parsed, so an unreadable setting never reports the merchant as closed.
        /// </summary>
        public bool IsMerchantOpen()
        {
            var openingTimes = GetTodaysOpeningHours();

            try
            {
                if (!string.IsNullOrWhiteSpace(openingTimes))
                {
                    if (openingTimes.Contains("von"))
                    {
                        // For example, "von 11:00 bis 23:00 Uhr" splits into "von 11:00 " and "
                        // 23:00 Uhr", which become from "11:00" and to "23:00" and are passed on
                        // as "11:00-23:00". Text that contains "von" but no "bis" gives one part
                        // and falls through to true.
                        var parts = openingTimes.Split(new string[] { "bis" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (parts.Count > 1)
                        {
                            var from = parts.FirstOrDefault().Replace("von", "").Trim(' ');
                            var to = parts.LastOrDefault().Replace("bis", "").Replace("Uhr", "").Trim(' ');

                            return TimeBasedEntityClassHelper.IsActiveNow(true, $"{from}-{to}", "", ScheduleDates.Everyday);
                        }
                    }
                    else if (openingTimes.Contains(", ") || openingTimes.Contains(" & "))
                    {
                        // The list shape, for example "11:00-14:00, 17:00-22:00", is re-joined
                        // without spaces as "11:00-14:00,17:00-22:00" so that IsActiveNow receives
                        // every window.
                        var timingsStr = string.Join(",", openingTimes.Split(new string[] { ", ", " & " }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x=> (x??"").Trim()).Where(x=> !string.IsNullOrWhiteSpace(x)));
                        return TimeBasedEntityClassHelper.IsActiveNow(true, timingsStr, "", ScheduleDates.Everyday);
                    }
                }
            }
            catch
            {

            }

            return true;
        }

        /// <summary>
        /// Builds one PaymentType for each comma-separated entry in the company's paymentMethods,
        /// with a default list when that setting is blank and a lone "Bar" if the split leaves
        /// nothing.
        /// </summary>
        public List<PaymentType> GetPaymentTypes()
        {
            var result = new List<PaymentType>();
            var paymentMethodsStr = AppDataFactory.Current?.configuration?.company?.paymentMethods ?? "";
            var paymentMethodsTypes = new List<string>();
            if (string.IsNullOrWhiteSpace(paymentMethodsStr))
            {
                paymentMethodsStr = "Bar, Bankomatkarten, Gutschein";
            }
            paymentMethodsTypes = paymentMethodsStr.Split(',').Where(x=> !string.IsNullOrWhiteSpace(x)).Select(x=> x.Trim()).ToList();
            if (!paymentMethodsTypes.Any())
            {
                paymentMethodsTypes.Add("Bar");
            }
            paymentMethodsTypes.ForEach(x =>
            {
                var value = new PaymentType();
                value.Name = x;

                // Substring checks run in this order and the first match wins, so an entry such as
                // "Barzahlung" gets the cash text and icon. An unmatched entry like "Sofort" gets
                // no Info, and its image file name is built from the entry itself, giving
                // "Sofort.png".
                if (x.IndexOf("bar", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    value.Info = "Bitte halten Sie den entsprechenden Betrag für den Lieferanten bereit.";
                    value.Image = "cash.png";
                }
                else if (x.IndexOf("bankomat", StringComparison.OrdinalIgnoreCase) >= 0 || x.IndexOf("kredit", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    value.Info = "Der Lieferant kommt zu Ihnen mit einer Bankomatmaschine, durch die Sie den Betrag bequem per Kreditkarten bezahlen können.";
                    value.Image = "creditcards.png";
                }
                else if (x.IndexOf("gutschein", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    value.Info = "Zahlung per Sodexo, Edenred, Magistratgutscheine etc.";
                    value.Image = "gutscheine.png";
                }
                else if (x.IndexOf("eps",StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    value.Info = "Nach der Bestellung werden Sie zu einer sicheren Seite weitergeleitet, wo Sie Ihre Bank auswählen und die Überweisung durchführen können.";
                    value.Image = "eps.png";
                }
                else if (x.IndexOf("paypal", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    value.Info = "Nach der Bestellung werden Sie zu PayPal weitergeleitet, um die Bezahlung abzuschließen.";
                    value.Image = "paypal.png";
                }
                else
                {
                    value.Image = $"{value.Name}.png";
                }
                result.Add(value);
            });

            // A second pass turns every non-empty image file name into an absolute URL by
            // prefixing a fixed icon base address.
            result.ForEach(x =>
            {
                if (!string.IsNullOrWhiteSpace(x.Image))
                {
                    x.Image = $"https://reseller.example/paymenticons/{x.Image}";
                }
            });

            return result;
        }

        /// <summary>
        /// Turns today's hours into concrete Start and End DateTimes on today's date, using the
        /// same two text shapes as IsMerchantOpen. If the text cannot be read, it falls back to
        /// 11:00 to 23:00 today.
        /// </summary>
        public OpeningTime GetOpeningTimes()
        {
            var openingTimes = GetTodaysOpeningHours();
            var checkDate = DateTime.Now;
            try
            {
                if (!string.IsNullOrWhiteSpace(openingTimes))
                {
                    if (openingTimes.Contains("von"))
                    {
                        var parts = openingTimes.Split(new string[] { "bis" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (parts.Count > 1)
                        {
                            var from = parts.FirstOrDefault().Replace("von", "").Trim(' ');
                            var to = parts.LastOrDefault().Replace("bis", "").Replace("Uhr", "").Trim(' ');

                            var startHour = 11;
                            var startMin = 0;
                            // Each time must contain a colon, because index 1 of the split is read
                            // directly; "11" alone throws, and the catch then returns the 11:00 to
                            // 23:00 default.
                            int.TryParse(from.Split(':')[0], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out startHour);
                            int.TryParse(from.Split(':')[1], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out startMin);
                            var start = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, startHour, startMin, 0);

                            var endHour = 23;
                            var endMin = 0;
                            int.TryParse(to.Split(':')[0], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out endHour);
                            int.TryParse(to.Split(':')[1], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out endMin);
                            var end = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, endHour, endMin, 0);

                            // An end hour earlier than the start hour means the window runs past
                            // midnight: "von 18:00 bis 02:00 Uhr" gives End at 02:00 tomorrow.
                            if (endHour < startHour)
                            {
                                end = end.AddDays(1);
                            }

                            return new OpeningTime { Start = start, End = end };
                        }
                    }
                    else if (openingTimes.Contains(", ") || openingTimes.Contains(" & "))
                    {
                        // Only the first window's start and the last window's end are used, so
                        // "11:00-14:00, 17:00-22:00" becomes a single 11:00 to 22:00 span that
                        // includes the midday gap.
                        var timings = openingTimes.Split(new string[] { ", ", " & " }, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => (x ?? "").Trim()).Where(x => !string.IsNullOrWhiteSpace(x));
                        var from = timings.FirstOrDefault().Split('-').FirstOrDefault().Trim(' ');
                        var to = timings.LastOrDefault().Split('-').LastOrDefault().Trim(' ');

                        var startHour = 11;
                        var startMin = 0;
                        int.TryParse(from.Split(':')[0], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out startHour);
                        int.TryParse(from.Split(':')[1], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out startMin);
                        var start = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, startHour, startMin, 0);

                        var endHour = 23;
                        var endMin = 0;
                        int.TryParse(to.Split(':')[0], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out endHour);
                        int.TryParse(to.Split(':')[1], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out endMin);
                        var end = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, endHour, endMin, 0);

                        if (endHour < startHour)
                        {
                            end = end.AddDays(1);
                        }

                        return new OpeningTime { Start = start, End = end };
                    }
                }
            }
            catch
            {

            }

            return new OpeningTime { Start = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, 11, 0, 0), End = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, 23, 0, 0) };
        }

        /// <summary>
        /// This one string feeds both IsMerchantOpen and GetOpeningTimes; when the configuration is
        /// missing, it defaults to eleven to eleven in the "von ... bis" shape.
        /// </summary>
        public string GetTodaysOpeningHours()
        {
            return AppDataFactory.Current?.configuration?.company?.todaysOrderingTimes ?? "von 11:00 bis 23:00 Uhr";
        }
        
        public bool IsJustPickup()
        {
            return AppDataFactory.Current?.configuration?.justPickup ?? false;
        }

        /// <summary>
        /// When the configuration allows only pickup, the requested type is ignored and Pickup is
        /// stored on the shared cart.
        /// </summary>
        public void SetOrderType(OrderType orderType)
        {
            CurrentState.Cart.CurrentOrderType = IsJustPickup() ? OrderType.Pickup : orderType;
        }

        public OrderType GetCurrentOrderType()
        {
            return CurrentState.Cart.CurrentOrderType;
        }

        /// <summary>
        /// Opens the order-type modal only while ordering is enabled. The push is started without
        /// being awaited, so this returns before the page is shown, and the catch only covers
        /// exceptions thrown synchronously.
        /// </summary>
        public void ShowOrderTypeSelector()
        {
            try
            {
                if (CurrentState.Cart.IsOrderingEnabled)
                {
                    Shell.Current.Navigation.PushModalAsync(new OrderTypeSelectorModalPage());
                }
            }
            catch
            {

            }
        }

        public Task<List<Promotion>> GetPromotions(Func<Promotion, bool> expression)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.promotions ?? new List<Promotion>()).Where(expression).ToList());
        }

        public Task<List<ChoiceGroup>> GetChoiceGroups(Func<ChoiceGroup, bool> expression)
        {
            return Task.FromResult((AppDataFactory.Current?.menu?.choices ?? new List<ChoiceGroup>()).Where(expression).ToList());
        }

        public List<DeliveryArea> GetDeliveryAreas(Func<DeliveryArea, bool> expression)
        {
            return (AppDataFactory.Current?.configuration?.deliveryAreas ?? new List<DeliveryArea>()).Where(expression).ToList();
        }

        /// <summary>
        /// A code matches an enabled area whose PostalCode starts with it, ignoring case, and the
        /// code must be at least four characters long. For example, "1010" matches an area with
        /// code "1010", and "101" matches nothing.
        /// </summary>
        public bool IsDeliveryAreaSupported(string postalCode)
        {
            return GetDeliveryAreas(x => x.IsEnabled && x.PostalCode != null && !string.IsNullOrWhiteSpace(x.PostalCode) && postalCode.Length >= 4 && x.PostalCode.StartsWith(postalCode, StringComparison.OrdinalIgnoreCase)).Any();
        }
    }

    /// <summary>
    /// Holds a single opening window. End may fall on the following day when the hours run past
    /// midnight.
    /// </summary>
    public class OpeningTime
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
