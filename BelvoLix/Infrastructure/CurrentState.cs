/*
 * Holds app-wide static state: a lazily created shopping cart, a cached repeater, the current
 * saved order and the list of saved orders. Orders live as JSON in orders.json under the local
 * application data folder. LoadOrders reads that file, and SaveOrders writes it back after merging
 * CurrentOrder into the list and blanking contract PIN and number on every order. CurrentOrder
 * starts as the last order on file, or a new empty one. OpenOrderStatusCommand opens the status
 * page only when the current order has both an id and order data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoLix.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Infrastructure
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public static class CurrentState
    {
        private static ShoppingCart _cart;

        public static ShoppingCart Cart
        {
            // Created on first read; assigning null makes the next read build a fresh cart.
            get => _cart ?? (_cart = new ShoppingCart());
            set => _cart = value;
        }

        public static Controls.Repeater PreloadedRepeater;

        /// <summary>
        /// Reads the file on its own, so this object is a different instance from the matching
        /// entry in Orders; SaveOrders links them by OrderId.
        /// </summary>
        public static SavedOrder CurrentOrder = LoadOrders().LastOrDefault() ?? new SavedOrder();

        public static Command OpenOrderStatusCommand = new Command(OnOpenOrderStatusCommand);

        public static async void OnOpenOrderStatusCommand()
        {
            if(CurrentOrder != null && CurrentOrder.Order != null && !string.IsNullOrWhiteSpace(CurrentOrder.OrderId))
                await Shell.Current.Navigation.PushModalAsync(new OrderStatusPage(CurrentOrder.Order,CurrentOrder.OrderId,CurrentOrder.Status));
        }

        private static System.Collections.ObjectModel.ObservableCollection<SavedOrder> _orders;
        public static System.Collections.ObjectModel.ObservableCollection<SavedOrder> Orders
        {
            // Loaded from disk on first access, then kept in memory.
            get => _orders ?? (_orders = LoadOrders());
            set => _orders = value;
        }

        // Persistence for Orders (JSON file)
        public static System.Collections.ObjectModel.ObservableCollection<SavedOrder> LoadOrders()
        {
            List<SavedOrder> list = new List<SavedOrder>();
            try
            {
                var dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var path = System.IO.Path.Combine(dir, "orders.json");
                if (System.IO.File.Exists(path))
                {
                    var json = System.IO.File.ReadAllText(path);
                    if(!string.IsNullOrWhiteSpace(json))
                    {
                        // A file containing only the JSON literal null yields null here, which
                        // keeps the empty list.
                        var parsed = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SavedOrder>>(json);
                        if(parsed != null)
                        {
                            list = parsed;
                        }
                    }
                }
            }
            catch
            {
                // Ignore errors, return empty collection
            }
            if(list == null)
            {
                list = new List<SavedOrder>();
            }
            return new System.Collections.ObjectModel.ObservableCollection<SavedOrder>(list);
        }

        public static void SaveOrders()
        {
            try
            {
                // Synchronize CurrentOrder into Orders if applicable
                try {
                    // The current order is merged only when it has a non-blank OrderId and order
                    // data.
                    if(Orders != null && CurrentOrder != null && !string.IsNullOrWhiteSpace(CurrentOrder.OrderId) && CurrentOrder.Order != null)
                    {
                        // When an entry with the same OrderId exists, only its Status really
                        // changes, because the OrderId being assigned is equal.
                        var found = Orders.FirstOrDefault(x => x.OrderId == CurrentOrder.OrderId);
                        if(found != null)
                        {
                            found.OrderId = CurrentOrder.OrderId;
                            found.Status = CurrentOrder.Status;
                        }
                        else
                        {
                            // Adds the CurrentOrder instance itself, so later changes to it show
                            // up in the list.
                            Orders.Add(CurrentOrder);
                        }
                    }
                } catch {
                    // Ignore errors while synchronizing the current order
                }

                // BEFORE exporting JSON, ensure sensitive fields are blank
                try {
                    // This changes the in-memory orders as well, including CurrentOrder once it is
                    // in the list, so the PIN and number are gone after a save, not only absent
                    // from the file.
                    foreach (var o in Orders) { if(o.Order != null) { o.Order.ContractPIN = ""; o.Order.ContractNumber = ""; } }
                } catch {
                    // Ignore errors while clearing PIN
                }

                // Uses the backing field; the Orders getter above has already loaded it unless
                // that call threw.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(_orders != null ? _orders.ToList() : new List<SavedOrder>());
                var dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var path = System.IO.Path.Combine(dir, "orders.json");
                System.IO.File.WriteAllText(path, json);
            }
            catch
            {
                // Ignore errors when saving the file
            }
        }

        public static void Refresh()
        {
            // Goes through the Cart getter, so this creates a cart if none exists yet.
            Cart.Refresh();
        }
    }


}
