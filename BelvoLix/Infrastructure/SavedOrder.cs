/*
 * Wraps a placed order together with its server id and latest status for display. Setting any of
 * the three properties raises change notifications for IsVisible, Title and SubTitle. Refresh
 * raises those notifications again and, only for an order placed today that has an id, fetches the
 * status through AppDataFactory.
 */
using System;
using System.ComponentModel;

namespace BelvoLix.Infrastructure
{
    public class SavedOrder : INotifyPropertyChanged
    {
        private PushOrderModel _order;
        public PushOrderModel Order { get => _order; set { _order = value; OnChanged(); } }

        private string _orderId;
        public string OrderId { get => _orderId; set { _orderId = value; OnChanged(); } }

        private AppDataFactory.StatusData _status;
        public AppDataFactory.StatusData Status { get => _status; set { _status = value; OnChanged(); } }

        /// <summary>
        /// Only orders created today are shown. An order from yesterday is hidden even when it has
        /// a valid id.
        /// </summary>
        public bool IsVisible => Order != null && !string.IsNullOrWhiteSpace(OrderId) && Order.CreatedDate.Date == DateTime.Today;

        public string Title => Order == null ? "" : $"Bestellung vom {Order.CreatedDate:dd.MM.yyyy HH:mm}";

        public string SubTitle
        {
            get
            {
                // A missing status counts as 0 and falls through to the default text. Both 3 and
                // -1 read as cancelled, and status 2 shows ConfirmationValue as minutes.
                switch (Status?.Status ?? 0)
                {
                    case 1: return "Warten auf Bestätigung";
                    case 2: return $"Bestätigt ({Status.ConfirmationValue} Minuten)";
                    case 3:
                    case -1: return "Storniert";
                    case 4: return "Abgeschlossen";
                    // Before any status arrives, online-payment orders show waiting for payment
                    // and all others show waiting for receipt.
                    default: return Order != null && Order.IsOnlinePayment() ? "Warten auf Bezahlung" : "Warten auf Empfang";
                }
            }
        }

        // reloads the order's status from the server while it is shown
        public async void Refresh()
        {
            // Notifications go out first, so an order whose day has passed disappears even though
            // no fetch follows.
            OnChanged();
            if (!IsVisible)
                return;
            var ret = await AppDataFactory.GetOrderStatus(OrderId);
            // A failed or empty response leaves the previous Status in place.
            if (ret?.result != null && ret.result.Success && ret.result.Data != null)
                Status = ret.result.Data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged()
        {
            foreach (var name in new[] { nameof(IsVisible), nameof(Title), nameof(SubTitle) })
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
