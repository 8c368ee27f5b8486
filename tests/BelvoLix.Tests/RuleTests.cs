/*
 * Checks the app's schedule, holiday, opening-time, payment, delivery, cart, order-status,
 * saved-order, cache, contact and reservation rules by calling the app's classes directly instead
 * of going through the UI. xUnit builds a new instance for each test, so the constructor gives
 * every test a fresh temp data directory (through XDG_DATA_HOME), a merchant freshly read from the
 * server's merchant file, a DataService registered as the IDataService singleton, no cart and the
 * 2025 Austrian holidays. Dispose clears the holidays and deletes the directory. The helpers At,
 * On, Order and Status keep each assertion to one rule with its input and expected result.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static BelvoLix.Infrastructure.TimeBasedEntityClassHelper;

namespace BelvoLix.Tests
{
    // The rules the pages rest on, run in-process against the app's own classes. They share the app's statics
    // (AppDataFactory.Current, CurrentState, DependencyService, LocalApplicationData), so they run one after another.
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// A unique directory for each test instance. The constructor points XDG_DATA_HOME at it,
        /// and SavedOrdersRoundTrip finds orders.json directly inside it, so files the app saves
        /// land here.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("belvolix-rules-").FullName;
        /// <summary>
        /// The same instance is registered with DependencyService and also called directly, so view
        /// models and tests work on one DataService.
        /// </summary>
        readonly DataService data = new DataService();

        public RuleTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            Environment.SetEnvironmentVariable("BELVOLIX_SERVER_URL", "http://127.0.0.1:9");
            // Reloaded for each test, so edits to company settings, justPickup, winEntry or theme
            // in one test never reach the next.
            AppDataFactory.Current = Merchant();
            DependencyService.RegisterSingleton<IDataService>(data);
            // Tests read CurrentState.Cart without assigning one, so clearing it here keeps a cart
            // from an earlier test out.
            CurrentState.Cart = null;
            // The 2025 list is what makes 2025-12-25 and 2025-04-21 count as holidays in
            // HolidaysNeedTheHolidayFlag.
            HolidayRepository.Holidays = AustrianHolidayCalculator.GetInstance(2025).GetAllHolidays().ToList();
        }

        public void Dispose()
        {
            // Cleared so no test inherits a list, which OpeningTimeStringsAndOpenNow replaces and
            // extends.
            HolidayRepository.Holidays = null;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The merchant file keeps the app data under "app" and the streets under "streets".
        /// Re-serialising the token gives a new MobileAppData on each call.
        /// </summary>
        static MobileAppData Merchant() => JsonConvert.DeserializeObject<MobileAppData>(JObject.Parse(File.ReadAllText(Server.MerchantFile))["app"].ToString());

        /// <summary>
        /// Uses the invariant culture, so the fixed "yyyy-MM-dd HH:mm" strings parse the same on
        /// any machine.
        /// </summary>
        static DateTime At(string time) => DateTime.ParseExact(time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        static bool On(string time, string hours, string disabled = "", ScheduleDates days = ScheduleDates.Everyday) => IsActiveOn(At(time), true, hours, disabled, days);

        [Fact]
        public void AustrianHolidaysOfAYear()
        {
            // 2024 gives 13 holidays in date order, with Easter Monday on April 1.
            var y2024 = AustrianHolidayCalculator.GetInstance(2024).GetAllHolidays().ToList();
            Assert.Equal(13, y2024.Count);
            Assert.Equal(y2024.OrderBy(h => h.HolidayDate), y2024);
            Assert.Equal(new DateTime(2024, 4, 1), y2024.Single(h => h.Name == "Ostermontag").HolidayDate);
            // IsFix false marks the holidays whose date changes by year. For 2025 there are four,
            // and they come out in date order.
            var moving = AustrianHolidayCalculator.GetInstance(2025).GetAllHolidays().Where(h => !h.IsFix).Select(h => h.HolidayDate.ToString("MM-dd"));
            Assert.Equal(new[] { "04-21", "05-29", "06-09", "06-19" }, moving);
            // Fixed holidays match on month and day in any year (2031-10-26 is a holiday), while
            // moving ones match only their 2025 date (2026-06-09 is not).
            Assert.True(HolidayRepository.IsHolidayOnDate(new DateTime(2025, 6, 9)));
            Assert.True(HolidayRepository.IsHolidayOnDate(new DateTime(2031, 10, 26)));
            Assert.False(HolidayRepository.IsHolidayOnDate(new DateTime(2026, 6, 9)));
            Assert.False(HolidayRepository.IsHolidayOnDate(new DateTime(2025, 10, 27)));
        }

        [Fact]
        public void TimeRangesOfADay()
        {
            // Ranges include their end: 22:00 is inside "17:00-22:00" but 22:01 is not. A space
            // after the comma is allowed, and both "00:00-00:00" and "" mean never active.
            Assert.True(On("2025-03-04 12:00", "11:00-14:00,17:00-22:00"));
            Assert.False(On("2025-03-04 15:00", "11:00-14:00,17:00-22:00"));
            Assert.True(On("2025-03-04 22:00", "11:00-14:00,17:00-22:00"));
            Assert.False(On("2025-03-04 22:01", "11:00-14:00,17:00-22:00"));
            Assert.True(On("2025-03-04 18:00", "11:00-14:00, 17:00-22:00"));
            Assert.False(On("2025-03-04 12:00", "00:00-00:00"));
            Assert.False(On("2025-03-04 12:00", ""));
            Assert.False(IsActiveOn(At("2025-03-04 12:00"), false, "00:00-23:59", "", ScheduleDates.Everyday));
        }

        [Fact]
        public void PerDayPartsAndScheduleDays()
        {
            // Seven '|' parts, one per weekday from Monday. 2025-03-04 is a Tuesday, so
            // 13:00-15:00 applies: 14:00 is active and 11:00 is not. Saturday 03-08 and Sunday
            // 03-09 use 16:00-18:00.
            const string week = "10:00-12:00|13:00-15:00|10:00-12:00|10:00-12:00|10:00-12:00|16:00-18:00|16:00-18:00";
            Assert.True(On("2025-03-04 14:00", week));
            Assert.False(On("2025-03-04 11:00", week));
            Assert.True(On("2025-03-08 17:00", week));
            Assert.True(On("2025-03-09 17:00", week));
            Assert.False(On("2025-03-09 11:00", week));
            // With only two parts, Saturday 11:00 still falls inside 10:00-12:00, the first part.
            Assert.True(On("2025-03-08 11:00", "10:00-12:00|13:00-15:00"));
            // Saturday is outside WeekDays, None shuts every day, and the single Tuesday flag is
            // enough for a Tuesday.
            Assert.False(On("2025-03-08 11:00", "10:00-12:00", days: ScheduleDates.WeekDays));
            Assert.False(On("2025-03-04 11:00", "10:00-12:00", days: ScheduleDates.None));
            Assert.True(On("2025-03-04 11:00", "10:00-12:00", days: ScheduleDates.Tuesday));
        }

        [Fact]
        public void DisabledHoursAndPastMidnight()
        {
            // Disabled hours are cut out of the active range. A disabled range that covers the
            // whole day leaves nothing active.
            Assert.False(On("2025-03-04 14:30", "10:00-22:00", "14:00-15:00"));
            Assert.True(On("2025-03-04 16:00", "10:00-22:00", "14:00-15:00"));
            Assert.False(On("2025-03-04 12:00", "10:00-22:00", "00:00-23:59"));
            // An end past 24:00 runs into the next day: "18:00-24:30" is active at 23:50 and
            // yields one window from 18:00 to 00:30 on 03-05.
            Assert.True(On("2025-03-04 23:50", "18:00-24:30"));
            Assert.False(On("2025-03-04 17:00", "18:00-24:30"));
            var times = GetEnabledTimes(At("2025-03-04 12:00"), true, "18:00-24:30", "", ScheduleDates.Everyday);
            Assert.Equal(Tuple.Create(At("2025-03-04 18:00"), At("2025-03-05 00:30")), times.Single());
        }

        [Fact]
        public void HolidaysNeedTheHolidayFlag()
        {
            // 2025-12-25 is a Thursday, yet WeekDays alone is not enough on a holiday. The
            // Holidays flag must be added, and Easter Monday 2025-04-21 yields no enabled window.
            Assert.False(On("2025-12-25 12:00", "10:00-22:00", days: ScheduleDates.WeekDays));
            Assert.True(On("2025-12-25 12:00", "10:00-22:00", days: ScheduleDates.WeekDays | ScheduleDates.Holidays));
            Assert.Empty(GetEnabledTimes(At("2025-04-21 12:00"), true, "10:00-22:00", "", ScheduleDates.WeekDays));
        }

        [Fact]
        public void DayStrings()
        {
            // Eight characters: the first seven are Monday to Sunday and the eighth is holidays,
            // so "10100001" gives Monday, Wednesday and Holidays. Any other length, or null, gives
            // None.
            Assert.Equal(ScheduleDates.Everyday, GetDays("11111111"));
            Assert.Equal(ScheduleDates.None, GetDays("00000000"));
            Assert.Equal(ScheduleDates.WeekDays | ScheduleDates.Holidays, GetDays("11111001"));
            Assert.Equal(ScheduleDates.WeekDays, GetDays("11111000"));
            Assert.Equal(ScheduleDates.WeekEnds, GetDays("00000110"));
            Assert.Equal(ScheduleDates.Monday | ScheduleDates.Wednesday | ScheduleDates.Holidays, GetDays("10100001"));
            Assert.Equal(ScheduleDates.None, GetDays("1111"));
            Assert.Equal(ScheduleDates.None, GetDays(null));
        }

        /// <summary>
        /// Writes the text that GetOpeningTimes, IsMerchantOpen and the contact page's hours read.
        /// </summary>
        void OrderingTimes(string text) => AppDataFactory.Current.configuration.company.todaysOrderingTimes = text;

        [Fact]
        public void OpeningTimeStringsAndOpenNow()
        {
            var today = DateTime.Today;
            (DateTime, DateTime) Times(string text)
            {
                OrderingTimes(text);
                var t = data.GetOpeningTimes();
                return (t.Start, t.End);
            }
            // Accepts "von X bis Y Uhr" as well as comma or '&' lists. The result runs from the
            // first start to the last end, and an end earlier than the start moves to tomorrow,
            // e.g. 18:00-02:00 ends tomorrow at 02:00. Null falls back to 11:00-23:00.
            Assert.Equal((today.AddHours(11), today.AddHours(22)), Times("von 11:00 bis 22:00 Uhr"));
            Assert.Equal((today.AddHours(18), today.AddDays(1).AddHours(2)), Times("von 18:00 bis 02:00 Uhr"));
            Assert.Equal((today.AddHours(11), today.AddHours(23.5)), Times("11:00-14:00, 17:00-23:30"));
            Assert.Equal((today.AddHours(11), today.AddDays(1).AddHours(1)), Times("11:00-14:00 & 18:00-01:00"));
            Assert.Equal((today.AddHours(11), today.AddHours(23)), Times(null));

            HolidayRepository.Holidays = new System.Collections.Generic.List<Holiday>();
            bool Open(string text)
            {
                OrderingTimes(text);
                return data.IsMerchantOpen();
            }
            // An end of 24:00 covers the whole day, while 00:00-00:00, alone or repeated, means
            // closed.
            Assert.True(Open("von 00:00 bis 24:00 Uhr"));
            Assert.False(Open("von 00:00 bis 00:00 Uhr"));
            Assert.True(Open("00:00-12:00, 12:00-24:00"));
            Assert.False(Open("00:00-00:00 & 00:00-00:00"));
            Assert.True(Open("heute geschlossen"));
            HolidayRepository.Holidays.Add(new Holiday(false, DateTime.Today, "Feiertag"));
            Assert.True(Open("von 00:00 bis 24:00 Uhr"));
        }

        [Fact]
        public void PaymentTypesAndTheirIcons()
        {
            AppDataFactory.Current.configuration.company.paymentMethods = "Bar, Bankomatkarten,PayPal,EPS Überweisung,Kreditkarte,Gutschein,Sodexo,";
            var types = data.GetPaymentTypes();
            Assert.Equal(new[] { "Bar", "Bankomatkarten", "PayPal", "EPS Überweisung", "Kreditkarte", "Gutschein", "Sodexo" }, types.Select(x => x.Name));
            // Only the icon's file stem is compared. Bankomatkarten and Kreditkarte share one
            // icon, and Sodexo, having no mapping, keeps its own name.
            Assert.Equal(new[] { "cash", "creditcards", "paypal", "eps", "creditcards", "gutscheine", "Sodexo" }, types.Select(x => x.Image.Replace("https://reseller.example/paymenticons/", "").Replace(".png", "")));
            Assert.StartsWith("Nach der Bestellung werden Sie zu PayPal", types[2].Info);
            Assert.Null(types[6].Info);
            AppDataFactory.Current.configuration.company.paymentMethods = "";
            Assert.Equal(new[] { "Bar", "Bankomatkarten", "Gutschein" }, data.GetPaymentTypes().Select(x => x.Name));
        }

        [Fact]
        public void DeliveryAreasAndJustPickup()
        {
            // Postal codes must match exactly: "107" is rejected although "1070" is supported.
            Assert.True(data.IsDeliveryAreaSupported("1070"));
            Assert.False(data.IsDeliveryAreaSupported("1160"));
            Assert.False(data.IsDeliveryAreaSupported("9999"));
            Assert.False(data.IsDeliveryAreaSupported("107"));
            data.SetOrderType(OrderType.Delivery);
            Assert.Equal(OrderType.Delivery, CurrentState.Cart.CurrentOrderType);
            // justPickup overrides any later SetOrderType(Delivery), and the order type reads back
            // as Pickup.
            AppDataFactory.Current.configuration.justPickup = true;
            Assert.True(data.IsJustPickup());
            data.SetOrderType(OrderType.Delivery);
            Assert.Equal(OrderType.Pickup, data.GetCurrentOrderType());
        }

        [Fact]
        public void OrderDateAndOnlinePayment()
        {
            // A plain order keeps CreatedDate. A delivery pre-order moves to PreOrderDate minus 55
            // minutes unless that falls before creation: at 54 minutes ahead, created+54-55 is one
            // minute too early, so CreatedDate stays. A pickup pre-order lands within 0.1 minute
            // of now minus 15 minutes.
            var created = DateTime.Now.AddMinutes(-5);
            var order = new PushOrderModel { CreatedDate = created, IsDelivery = true, PreOrderDate = created.AddHours(2) };
            Assert.Equal(created, order.OptimizedCreatedDate());
            order.IsPreOrder = true;
            Assert.Equal(created.AddHours(2).AddMinutes(-55), order.OptimizedCreatedDate());
            order.PreOrderDate = created.AddMinutes(54);
            Assert.Equal(created, order.OptimizedCreatedDate());
            order.PreOrderDate = created.AddHours(2);
            order.IsDelivery = false;
            Assert.InRange(order.OptimizedCreatedDate(), DateTime.Now.AddMinutes(-15.1), DateTime.Now.AddMinutes(-14.9));

            // PayPal and either EPS spelling count as online payment. Cash, blank and null do not.
            Assert.Equal(new[] { true, true, true, false, false, false }, new[] { "PayPal", "eps-Überweisung", "EPS", "Bar", " ", null }
                .Select(m => new PushOrderModel { PaymentMethod = m }.IsOnlinePayment()));
        }

        /// <summary>
        /// The creation time is set minutesAgo in the past, so status tests can put an order past
        /// its confirmed preparation time.
        /// </summary>
        static PushOrderModel Order(bool delivery, double minutesAgo, string payment = "Bar") =>
            new PushOrderModel { Id = "x", CreatedDate = DateTime.Now.AddMinutes(-minutesAgo), IsDelivery = delivery, PaymentMethod = payment };

        static AppDataFactory.StatusData Status(int status, int minutes = 0, bool onTheWay = false) =>
            new AppDataFactory.StatusData { Status = status, ConfirmationValue = minutes, IsOnTheWay = onTheWay, TransferDate = DateTime.Now };

        [Fact]
        public void OrderStatusStepsPerStatus()
        {
            // The title of a confirmation keeps its first minutes: a later status 2 with 45 leaves
            // "30 Minuten". Status 3 cancels and hides the following steps, and status 4 names the
            // last steps differently for delivery and pickup.
            var vm = new OrderStatusPageViewModel(Order(true, 1), "1001");
            Assert.Equal(("Bestellt", "Warten auf Empfang", true, false), (vm.Step1Title, vm.Step2Title, vm.Step2Processing, vm.Step3Visible));
            vm.UpdateStatus(Status(1));
            Assert.Equal(("Empfangen", true, "Warten auf Bestätigung", true, false), (vm.Step2Title, vm.Step2Success, vm.Step3Title, vm.Step3Processing, vm.Step4Visible));
            vm.UpdateStatus(Status(2, 30));
            Assert.Equal(("Bestätigt (30 Minuten)", true, "Wird zubereitet", false, false), (vm.Step3Title, vm.Step3Success, vm.Step4Title, vm.Step4Success, vm.Step5Visible));
            vm.UpdateStatus(Status(2, 45));
            Assert.Equal("Bestätigt (30 Minuten)", vm.Step3Title);
            vm.UpdateStatus(Status(4, 30));
            Assert.Equal(("Unterwegs", true, "Geliefert", true), (vm.Step4Title, vm.Step4Success, vm.Step5Title, vm.Step5Visible));

            var pickup = new OrderStatusPageViewModel(Order(false, 1, "PayPal"), "1002");
            Assert.Equal("Warten auf Bezahlung", pickup.Step2Title);
            pickup.UpdateStatus(Status(3));
            Assert.Equal(("Storniert", "\uE5C9", false, false), (pickup.Step3Title, pickup.Step3Icon, pickup.Step3NextStepVisible, pickup.Step4Visible));
            pickup.UpdateStatus(Status(4));
            Assert.Equal(("Abholbereit", "Abgeholt"), (pickup.Step4Title, pickup.Step5Title));

            // Created 40 minutes ago against a 30-minute confirmation, so the view starts on the
            // delivery step. IsOnTheWay alone starts the looping delivery animation but keeps the
            // preparing title, and a cancelled order stays cancelled however old it is.
            var late = new OrderStatusPageViewModel(Order(true, 40), "1003", Status(2, 30));
            Assert.Equal(("Unterwegs", true, false, "indelivery"), (late.Step4Title, late.Step4Success, late.Step5Visible, late.Animation));
            var onTheWay = new OrderStatusPageViewModel(Order(true, 1), "1004", Status(2, 30, true));
            Assert.Equal(("Wird zubereitet", "indelivery", true), (onTheWay.Step4Title, onTheWay.Animation, onTheWay.AnimationLoop));
            var cancelledLate = new OrderStatusPageViewModel(Order(true, 60), "1005", Status(3));
            Assert.Equal(("Storniert", false, false), (cancelledLate.Step3Title, cancelledLate.Step4Success, cancelledLate.Step5Visible));
        }

        [Fact]
        public void StreetFilter()
        {
            // The street list comes from the merchant file's "streets" array; the view model
            // filters it by postal code.
            AppDataFactory.Streets = JObject.Parse(File.ReadAllText(Server.MerchantFile))["streets"].ToObject<System.Collections.Generic.List<AppDataFactory.StreetData>>();
            CurrentState.Cart.City = "Wien";
            CurrentState.Cart.PostalCode = "1070";
            var vm = new StreetSelectorViewModel { PostalCode = "1070" };
            Assert.Equal(3, vm.AllStreets.Count);
            string[] Filter(string text)
            {
                vm.Street = text;
                vm.RefreshFilter();
                return vm.Streets.Select(x => x.Street).ToArray();
            }
            // Matching ignores case, yet the two letters "Ne" give nothing while "neu" matches, so
            // a very short text shows no streets.
            Assert.Empty(Filter("Ne"));
            Assert.Equal(new[] { "Neubaugasse" }, Filter("neu"));
            Assert.Equal(new[] { "Mariahilfer Str" }, Filter("mariahilfer str"));
            Assert.Equal(("1070", "Wien"), (vm.Streets[0].PostalCode, vm.Streets[0].City));
        }

        [Fact]
        public void CartChoicesAndPrices()
        {
            // Item 201 has one single-choice size group with its first option preselected and one
            // multi-choice extras group, and costs 8.50 by default.
            var items = AppDataFactory.Current.menu.items;
            var line = new ShoppingCartItem(items.Single(x => x.id == "201"));
            var size = line.Items.Single(g => g.Group.singleSelection);
            var extras = line.Items.Single(g => !g.Group.singleSelection);
            Assert.Equal(new[] { true, false }, size.Items.Select(x => x.IsSelected));
            Assert.Equal(8.50m, line.SinglePrice);
            // Choosing a size twice keeps it selected, while choosing an extra twice turns it off
            // again. That leaves the large size plus one extra, and the price rises to 16.30.
            line.ChoiceItemCommand.Execute(size.Items[1]);
            line.ChoiceItemCommand.Execute(size.Items[1]);
            Assert.Equal(new[] { false, true }, size.Items.Select(x => x.IsSelected));
            line.ChoiceItemCommand.Execute(extras.Items[0]);
            line.ChoiceItemCommand.Execute(extras.Items[1]);
            line.ChoiceItemCommand.Execute(extras.Items[0]);
            Assert.Equal(new[] { "Familie (40 cm)", "mit Schinken" }, line.SelectedItems.Select(x => x.FormattedName));
            Assert.Equal(16.30m, line.SinglePrice);
            line.IncreaseItemCommand.Execute(null);
            // Quantity 2 doubles the price to 32.60, and the formatted price uses a comma for
            // decimals.
            Assert.Equal((32.60m, "€ 32,60"), (line.TotalPrice, line.FormattedTotalPrice));

            var cart = CurrentState.Cart;
            cart.Add(line);
            cart.Add(new ShoppingCartItem(items.Single(x => x.id == "201")));
            cart.Add(new ShoppingCartItem(items.Single(x => x.id == "101")));
            cart.Add(new ShoppingCartItem(items.Single(x => x.id == "101")));
            // Equal plain lines merge and raise the quantity: the two 101 items become one line.
            // That makes 3 lines and 2+1+2 = 5 items.
            Assert.Equal((3, 5), (cart.Items.Count, cart.ItemCount));
            // A note keeps an otherwise equal item on its own line.
            cart.Add(new ShoppingCartItem(items.Single(x => x.id == "101")) { Note = "ohne Knoblauch" });
            Assert.Equal((4, "ohne Knoblauch"), (cart.Items.Count, cart.Items.Last().Note));
            cart.Remove(cart.Items.Last());
            Assert.Equal(32.60m + 8.50m + 2 * 5.90m, cart.ItemTotal);
            cart.CurrentOrderType = OrderType.Delivery;
            cart.PostalCode = "1060";
            // Delivery to 1060 adds a 2.50 fee; pickup adds nothing.
            Assert.Equal(cart.ItemTotal + 2.50m, cart.GrandTotal);
            cart.CurrentOrderType = OrderType.Pickup;
            Assert.Equal(cart.ItemTotal, cart.GrandTotal);
            // Decreasing from 2 to 0 removes the line, leaving 2 lines and 1+2 = 3 items.
            line.DecreaseItemCommand.Execute(null);
            line.DecreaseItemCommand.Execute(null);
            Assert.Equal((2, 3), (cart.Items.Count, cart.ItemCount));
        }

        [Fact]
        public void SavedOrdersRoundTrip()
        {
            var order = Order(true, 1);
            order.ContractNumber = "CONTRACT_NUMBER";
            order.ContractPIN = "CONTRACT_PIN";
            order.Items = new System.Collections.Generic.List<PushOrderItem> { new PushOrderItem { Name = "Bruschetta", Quantity = 2 } };
            CurrentState.Orders = new ObservableCollection<SavedOrder>();
            CurrentState.CurrentOrder = new SavedOrder { Order = order, OrderId = "1001", Status = Status(0) };
            // Saving the same OrderId twice keeps one entry, the later one with status 2.
            CurrentState.SaveOrders();
            CurrentState.CurrentOrder = new SavedOrder { Order = order, OrderId = "1001", Status = Status(2, 30) };
            CurrentState.SaveOrders();
            var json = File.ReadAllText(Path.Combine(dir, "orders.json"));
            // Contract number and PIN stay out of the saved file.
            Assert.DoesNotContain("CONTRACT_PIN", json);
            Assert.DoesNotContain("CONTRACT_NUMBER", json);
            // Setting Orders to null makes the next read load them again from orders.json.
            CurrentState.Orders = null;
            var saved = Assert.Single(CurrentState.Orders);
            Assert.Equal(("1001", 2, "Bruschetta", "Bestätigt (30 Minuten)"), (saved.OrderId, saved.Status.Status, saved.Order.Items[0].Name, saved.SubTitle));
        }

        [Fact]
        public void DataCacheAndExpiredWins()
        {
            // A fresh directory has no cache. A win valid until tomorrow keeps the spin offer
            // hidden.
            Assert.Null(AppDataFactory.LoadDataFromCache());
            var win = new WinEntry { ValidThru = DateTime.Now.AddDays(1), SpinWin = new SpinWin { Win = true, WinType = SpinSegmentWinType.Discount } };
            AppDataFactory.Current.winEntry = win;
            Assert.False(data.ShouldShowSpin2Win());
            Preferences.Set("SpinIgnoreOnDay", DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
            AppDataFactory.SaveCurrentData();
            var cached = AppDataFactory.LoadDataFromCache();
            // The cached copy drops the win and the spin flag.
            Assert.Equal(("Trattoria Belvedere", false, null), (cached.configuration.merchant.name, cached.isSpin2WinEnabled, cached.winEntry));
            Assert.False(data.ShouldShowSpin2Win());
            AppDataFactory.Current.theme = "Red";
            AppDataFactory.SaveCurrentData();
            // Loading again returns the same object with the old theme, so a later save does not
            // change what was already loaded.
            Assert.Same(cached, AppDataFactory.LoadDataFromCache());
            Assert.Equal("Teal", cached.theme);
            Preferences.Set("SpinIgnoreOnDay", "01.01.2022");

            // OnDataLoaded keeps a win that has not expired and exposes menu names with their
            // accents.
            AppDataFactory.OnDataLoaded();
            Assert.Same(win, AppDataFactory.Current.winEntry);
            Assert.Equal("Tagliatelle al Ragù", AppDataFactory.Current.menu.items.Single(x => x.id == "302").Name);
            // Once the win has expired the offer shows even before reloading. The next
            // OnDataLoaded then removes the win, and only isSpin2WinEnabled false hides the offer.
            win.ValidThru = DateTime.Now.AddMinutes(-1);
            Assert.True(data.ShouldShowSpin2Win());
            AppDataFactory.OnDataLoaded();
            Assert.Null(AppDataFactory.Current.winEntry);
            Assert.True(data.ShouldShowSpin2Win());
            AppDataFactory.Current.isSpin2WinEnabled = false;
            Assert.False(data.ShouldShowSpin2Win());
        }

        [Fact]
        public void ContactPhoneCleaning()
        {
            var company = AppDataFactory.Current.configuration.company;
            string Phone(string phone)
            {
                company.phone = phone;
                return new ContactPageViewModel().Phone;
            }
            // "+43" and "0043" become "0", while "+49" becomes "0049". Spaces, dashes, brackets
            // and slashes go, and null gives "".
            Assert.Equal("015234567", Phone("+43 1 5234567"));
            Assert.Equal("015234567", Phone("0043 1 523-45-67"));
            Assert.Equal("0049301234", Phone("+49 (30) 1234"));
            Assert.Equal("015234567", Phone(" 01/5234567 "));
            Assert.Equal("", Phone(null));
            // With an empty uidNumber, the VAT line falls back to another value from the merchant
            // file.
            company.uidNumber = "";
            var vm = new ContactPageViewModel();
            Assert.Equal(("FN 123456a", "Neubaugasse 12, 1070 Wien", "Heute: von 00:00 bis 23:59 Uhr"), (vm.VatNumber, vm.FullAddress, vm.DeliveryHours));
            Assert.Equal((48.2012, 16.3494), (vm.Latitude, vm.Longitude));
        }

        [Fact]
        public void ReservationPrefillAndModel()
        {
            // Prefill trims and capitalises names, trims the phone, and starts at one person,
            // tomorrow and 18:00, with dates allowed up to two months ahead.
            CurrentState.Cart.FirstName = " max ";
            CurrentState.Cart.LastName = "MUSTERMANN";
            CurrentState.Cart.Phone = " 0664 123 ";
            var vm = new ReservationViewModel();
            Assert.Equal(("Max", "Mustermann", "0664 123", 1), (vm.FirstName, vm.LastName, vm.Phone, vm.PersonCount));
            Assert.Equal((DateTime.Today.AddDays(1), DateTime.Today.AddMonths(2), new TimeSpan(18, 0, 0)), (vm.MinDate, vm.MaxDate, vm.Time));
            vm.Date = new DateTime(2025, 6, 1);
            vm.Time = new TimeSpan(19, 5, 0);
            vm.PersonCount = 4;
            vm.Phone = null;
            var model = vm.ToReservationModel();
            // The model formats the date as "dd.MM.yyyy HH mm" and sends "" for a missing note or
            // phone. The contract values are taken from the merchant data.
            Assert.Equal(("01.06.2025 19 05", 4, "", "", vm.Id), (model.Date, model.PersonCount, model.Note, model.Phone, model.Id));
            Assert.Equal(("CONTRACT_NUMBER", "CONTRACT_PIN"), (model.ContractNumber, model.ContractPIN));
        }
    }
}
