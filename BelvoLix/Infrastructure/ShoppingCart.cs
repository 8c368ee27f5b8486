/*
 * Holds the order being assembled: the cart lines, the customer's address and contact data, the
 * order type, the payment and office choice, and the totals derived from them, all reported to
 * bindings through PropertyChanged. Address and contact fields are restored from Preferences in
 * the constructor and written back by SaveAddressDataToCache. PlaceOrder checks the input, sends
 * the order through AppDataFactory, records it in CurrentState, empties the cart and then
 * navigates to payment or order status. Most totals are computed on each read, so callers raise
 * their notifications with Refresh, RefreshAddress or RefreshPerson after a change that affects
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using BelvoLix.Views;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelvoLix.Infrastructure
{
    public class ShoppingCart : INotifyPropertyChanged
    {
        /// <summary>
        /// Preferences key under which the address and contact data are stored as JSON.
        /// </summary>
        private const string AddressCacheKey = "AddressData";

        public ShoppingCart()
        {
            try
            {
                // A missing or empty preference deserializes to null and leaves every field unset.
                // Malformed JSON is swallowed by the catch, with the same result.
                var cached = JsonConvert.DeserializeObject<CachedAddressData>(Preferences.Get(AddressCacheKey, ""));
                if (cached != null)
                {
                    // The backing fields are written directly, so restoring from the cache raises
                    // no PropertyChanged events.
                    _postalCode = cached.PostalCode; _street = cached.Street; _streetNumber = cached.StreetNumber;
                    _stairs = cached.Stairs; _floor = cached.Floor; _door = cached.Door; _city = cached.City;
                    _region = cached.Region; _companyName = cached.CompanyName; _addressNote = cached.AddressNote;
                    _firstName = cached.FirstName; _lastName = cached.LastName; _phone = cached.Phone; _email = cached.Email;
                }
            }
            catch { }
        }

        /// <summary>
        /// Get-only, so the collection is never replaced; bindings to Items keep seeing changes to
        /// its contents.
        /// </summary>
        public ObservableCollection<ShoppingCartItem> Items { get; } = new ObservableCollection<ShoppingCartItem>();

        /// <summary>
        /// Counts units rather than lines: lines with quantities 2 and 3 give 5.
        /// </summary>
        public int ItemCount => Items.Sum(x => x.Quantity);
        public decimal ItemTotal => Items.Sum(x => x.TotalPrice);
        /// <summary>
        /// Zero for pickup. For delivery it is the fee of the first enabled area whose postal code
        /// equals PostalCode, or zero when there is no such area or DependencyService returns no
        /// IDataService. It is recomputed on every read.
        /// </summary>
        public decimal DeliveryFee => !IsDelivery ? 0 : DependencyService.Get<IDataService>()?.GetDeliveryAreas(x => x.IsEnabled && x.PostalCode == PostalCode).FirstOrDefault()?.DeliveryFee ?? 0;
        /// <summary>
        /// For example, 24.50 of items plus a 3.00 fee gives 27.50.
        /// </summary>
        public decimal GrandTotal => ItemTotal + DeliveryFee;
        public string FormattedItemTotal => MenuItem.FormatPrice(ItemTotal);
        public string FormattedDeliveryFee => MenuItem.FormatPrice(DeliveryFee);
        public string FormattedTotal => MenuItem.FormatPrice(GrandTotal);

        public void AddToCart(MenuItem item)
        {
            // A new line that reports HasItems opens ItemSelectionPage with that line. Any other
            // line is added straight away.
            var cartItem = new ShoppingCartItem(item);
            if (cartItem.HasItems)
                Shell.Current.Navigation.PushModalAsync(new ItemSelectionPage(cartItem));
            else
                Add(cartItem);
        }

        // identical plain lines are merged; lines with selections or notes stay separate
        public void Add(ShoppingCartItem cartItem)
        {
            // Item is compared by reference, so the same MenuItem object has to be used. Adding a
            // plain quantity-1 line for an item that already has a plain line of 2 turns that line
            // into 3, and the passed line is discarded. A line with a note always becomes a new
            // line.
            var same = cartItem.HasSelection || !string.IsNullOrWhiteSpace(cartItem.Note) ? null : Items.FirstOrDefault(x => x.Item == cartItem.Item && !x.HasSelection && string.IsNullOrWhiteSpace(x.Note));
            if (same != null)
                same.Quantity += cartItem.Quantity;
            else
                Items.Add(cartItem);
            // Totals are computed properties, so bindings update only after this notification.
            Refresh();
        }

        public void Remove(ShoppingCartItem cartItem)
        {
            Items.Remove(cartItem);
            Refresh();
        }

        /// <summary>
        /// Backing fields for the address and contact properties, filled from the cache in the
        /// constructor.
        /// </summary>
        private string _postalCode, _street, _streetNumber, _stairs, _floor, _door, _city, _region, _companyName, _addressNote, _firstName, _lastName, _phone, _email;
        /// <summary>
        /// Each setter notifies only its own name. AddressLine1, AddressLine2, FullName and
        /// DeliveryFee update only after RefreshAddress or RefreshPerson is called.
        /// </summary>
        public string PostalCode { get => _postalCode; set => Set(ref _postalCode, value); }
        public string Street { get => _street; set => Set(ref _street, value); }
        public string StreetNumber { get => _streetNumber; set => Set(ref _streetNumber, value); }
        public string Stairs { get => _stairs; set => Set(ref _stairs, value); }
        public string Floor { get => _floor; set => Set(ref _floor, value); }
        public string Door { get => _door; set => Set(ref _door, value); }
        public string City { get => _city; set => Set(ref _city, value); }
        public string Region { get => _region; set => Set(ref _region, value); }
        public string CompanyName { get => _companyName; set => Set(ref _companyName, value); }
        public string AddressNote { get => _addressNote; set => Set(ref _addressNote, value); }
        public string FirstName { get => _firstName; set => Set(ref _firstName, value); }
        public string LastName { get => _lastName; set => Set(ref _lastName, value); }
        public string Phone { get => _phone; set => Set(ref _phone, value); }
        public string Email { get => _email; set => Set(ref _email, value); }

        /// <summary>
        /// Trimmed so that a missing first or last name leaves no stray space; if both are missing
        /// the result is "".
        /// </summary>
        public string FullName => $"{FirstName} {LastName}".Trim();
        /// <summary>
        /// Empty stairs, floor or door become "-", and every "/-" is then removed. Street
        /// "Hauptstraße", number "5" and floor "2" go through "Hauptstraße 5/-/2/-" to give
        /// "Hauptstraße 5/2".
        /// </summary>
        public string AddressLine1 => $"{Street} {StreetNumber}/{(string.IsNullOrWhiteSpace(Stairs) ? "-" : Stairs)}/{(string.IsNullOrWhiteSpace(Floor) ? "-" : Floor)}/{(string.IsNullOrWhiteSpace(Door) ? "-" : Door)}".Replace("/-", "").Trim();
        public string AddressLine2 => $"{PostalCode} {City}".Trim();

        /// <summary>
        /// Merchant data comes from AppDataFactory.Current. Until that is loaded,
        /// MerchantAddressLine1 is null and MerchantAddressLine2 is "".
        /// </summary>
        private ConfigurationCompany Company => AppDataFactory.Current?.configuration?.company;
        public string MerchantAddressLine1 => Company?.address;
        public string MerchantAddressLine2 => $"{Company?.postalCode} {Company?.city}".Trim();
        /// <summary>
        /// Uses the first office that has coordinates. With no such office, both latitude and
        /// longitude read as 0.
        /// </summary>
        private Geopoint MerchantGeopoint => AppDataFactory.Current?.configuration?.offices?.FirstOrDefault(x => x.Geopoint != null)?.Geopoint;
        public double MerchantLatitude => MerchantGeopoint?.Latitude ?? 0;
        public double MerchantLongitude => MerchantGeopoint?.Longitude ?? 0;

        /// <summary>
        /// Set from outside; nothing in this class writes these values.
        /// </summary>
        public double CurrentLatitude { get; set; }
        public double CurrentLongitude { get; set; }

        private OrderType _currentOrderType;
        public OrderType CurrentOrderType
        {
            get => _currentOrderType;
            // Also notifies IsDelivery and OrderTypeText, then calls Refresh, because DeliveryFee
            // and every total depend on IsDelivery.
            set { Set(ref _currentOrderType, value); OnPropertyChanged(nameof(IsDelivery)); OnPropertyChanged(nameof(OrderTypeText)); Refresh(); }
        }

        public bool IsDelivery => CurrentOrderType == OrderType.Delivery;
        /// <summary>
        /// An order type that is neither delivery nor pickup gives empty text.
        /// </summary>
        public string OrderTypeText => IsDelivery ? "Lieferung" : CurrentOrderType == OrderType.Pickup ? "Abholung" : "";

        /// <summary>
        /// False until the configuration has been loaded.
        /// </summary>
        public bool IsOrderingEnabled => AppDataFactory.Current?.configuration?.enabled ?? false;

        private string _selectedPaymentType, _selectedOffice;
        public string SelectedPaymentType { get => _selectedPaymentType; set => Set(ref _selectedPaymentType, value); }
        public string SelectedOffice { get => _selectedOffice; set => Set(ref _selectedOffice, value); }

        private Command _placeOrderCommand;
        public Command PlaceOrderCommand => _placeOrderCommand ?? (_placeOrderCommand = new Command(PlaceOrder));

        /// <summary>
        /// Snapshot of the cart for the server. Prices are copied from the current items and
        /// totals, CreatedDate is the local time now, and Immediately is always true. Region is
        /// sent as State and SelectedOffice as FreeSelection. Every selection is sent as selected,
        /// with SingleSelection taken from IsOption.
        /// </summary>
        public PushOrderModel ToPushOrderModel() => new PushOrderModel
        {
            ContractNumber = AppDataFactory.ContractNumber, ContractPIN = AppDataFactory.ContractPin, CreatedDate = DateTime.Now, Immediately = true,
            IsDelivery = IsDelivery, ItemTotal = ItemTotal, DeliveryFee = DeliveryFee, GrandTotal = GrandTotal, PaymentMethod = SelectedPaymentType, FreeSelection = SelectedOffice,
            FirstName = FirstName, LastName = LastName, FullName = FullName, Email = Email, Phone = Phone, CompanyName = CompanyName, Street = Street, StreetNumber = StreetNumber,
            Stairs = Stairs, Floor = Floor, Door = Door, AddressNote = AddressNote, PostalCode = PostalCode, City = City, State = Region,
            Items = Items.Select(x => new PushOrderItem
            {
                ProductId = x.Item.id, Quantity = x.Quantity, SinglePrice = x.Item.price, Name = x.Name, Info = x.Item.info, Note = x.Note, CategoryId = x.Item.catId,
                Selections = x.SelectedItems.Select(s => new PushOrderSelection { Quantity = s.Quantity, Name = s.Name, IsSelected = true, SingleSelection = s.IsOption, ChoiceId = s.ChoiceItemId, Price = s.Price }).ToList()
            }).ToList()
        };

        private async void PlaceOrder()
        {
            // An empty cart is ignored without showing any message.
            if (Items.Count == 0)
                return;
            // what the address, person and payment editors require, in their words
            var missing = new[]
            {
                (IsDelivery && string.IsNullOrWhiteSpace(PostalCode), "Bitte wählen Sie Ihre Postleitzahl"),
                (IsDelivery && string.IsNullOrWhiteSpace(Street), "Bitte geben Sie Ihre Adresse ein!"),
                (IsDelivery && string.IsNullOrWhiteSpace(StreetNumber), "Bitte geben Sie Ihre Hausnummer ein!"),
                (string.IsNullOrWhiteSpace(FirstName), "Bitte geben Sie Ihren Vornamen ein!"),
                (string.IsNullOrWhiteSpace(LastName), "Bitte geben Sie Ihren Nachnamen ein!"),
                (string.IsNullOrWhiteSpace(Phone), "Bitte geben Sie Ihre Telefonnummer ein!"),
                (string.IsNullOrWhiteSpace(SelectedPaymentType), "Bitte wählen Sie Ihre Zahlungsart")
            }.FirstOrDefault(x => x.Item1).Item2;
            // The order of the array decides which message is shown. On a delivery with both
            // postal code and first name empty, only the postal-code message appears. When nothing
            // is missing, FirstOrDefault returns the default tuple, whose Item2 is null.
            if (missing != null)
            {
                await Shell.Current.DisplayAlert("Fehler", missing, "OK");
                return;
            }
            var model = ToPushOrderModel();
            var ret = await AppDataFactory.PushOrder(model);
            // On failure the cart and the entered data stay as they are, so the order can be sent
            // again.
            if (!ret.success)
            {
                await Shell.Current.DisplayAlert("Fehler", "Ihre Bestellung konnte leider nicht gesendet werden. Bitte versuchen Sie es erneut.", "OK");
                return;
            }
            // The server's order id is stored on the model before the model is saved or shown.
            model.Id = ret.orderId;
            // The order is added to the history and also becomes the current order with its old
            // status cleared. The order list is then persisted.
            CurrentState.Orders.Add(new SavedOrder { Order = model, OrderId = ret.orderId });
            CurrentState.CurrentOrder.Status = null;
            CurrentState.CurrentOrder.Order = model;
            CurrentState.CurrentOrder.OrderId = ret.orderId;
            CurrentState.SaveOrders();
            // Clearing Items does not notify the totals, which is why Refresh comes next.
            Items.Clear();
            Refresh();
            // Closes the checkout page first, then opens the payment page when
            // model.IsOnlinePayment() is true, or the status page otherwise.
            await Shell.Current.Navigation.PopAsync();
            await Shell.Current.Navigation.PushModalAsync(model.IsOnlinePayment() ? (Page)new PaymentWebViewModalPage("Bezahlung", model.PaymentMethod, ret.transactionUrl) : new OrderStatusPage(model, ret.orderId));
        }

        public OrderViewModel OrderViewModel { get; set; }

        /// <summary>
        /// Notifies every total that depends on the cart, plus IsOrderingEnabled. Call it after any
        /// change to Items or to the quantity of a line.
        /// </summary>
        public void Refresh()
        {
            foreach (var name in new[] { nameof(ItemCount), nameof(ItemTotal), nameof(DeliveryFee), nameof(GrandTotal), nameof(FormattedItemTotal), nameof(FormattedDeliveryFee), nameof(FormattedTotal), nameof(IsOrderingEnabled) })
                OnPropertyChanged(name);
        }

        /// <summary>
        /// Notifies the address lines and everything that depends on PostalCode through
        /// DeliveryFee.
        /// </summary>
        public void RefreshAddress()
        {
            foreach (var name in new[] { nameof(AddressLine1), nameof(AddressLine2), nameof(MerchantAddressLine1), nameof(MerchantAddressLine2), nameof(DeliveryFee), nameof(FormattedDeliveryFee), nameof(GrandTotal), nameof(FormattedTotal) })
                OnPropertyChanged(name);
        }

        public void RefreshPerson()
        {
            OnPropertyChanged(nameof(FullName));
        }

        /// <summary>
        /// Saves the 14 address and contact fields as JSON under AddressCacheKey. Serialization or
        /// storage errors are swallowed, and the notifications below run in either case.
        /// </summary>
        public void SaveAddressDataToCache()
        {
            try
            {
                Preferences.Set(AddressCacheKey, JsonConvert.SerializeObject(new CachedAddressData
                {
                    PostalCode = PostalCode, Street = Street, StreetNumber = StreetNumber, Stairs = Stairs, Floor = Floor, Door = Door,
                    City = City, Region = Region, CompanyName = CompanyName, AddressNote = AddressNote,
                    FirstName = FirstName, LastName = LastName, Phone = Phone, Email = Email
                }));
            }
            catch { }
            RefreshAddress();
            RefreshPerson();
        }

        // great-circle distance in km (haversine)
        public double GetDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            // Each point is passed longitude first, then latitude. From (16.37, 48.21) to (15.44,
            // 47.07) this gives about 145 km.
            double ToRad(double x) => x * Math.PI / 180;
            var dLat = ToRad(latitude2 - latitude1);
            var dLon = ToRad(longitude2 - longitude1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(ToRad(latitude1)) * Math.Cos(ToRad(latitude2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // 6371 is the mean Earth radius in km, and 2·atan2(√a, √(1−a)) is the central angle in
            // radians.
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // Always notifies, even when the value has not changed. The name defaults to the
            // calling property through CallerMemberName.
            field = value;
            OnPropertyChanged(name);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
