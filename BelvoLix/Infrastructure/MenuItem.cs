/*
 * JSON data for one menu item, plus values derived from it: the name taken from names.standard,
 * feature flags, sale state, and prices formatted for Austria. AddToCartCommand passes the item to
 * the shared cart, and HasSearchTerm matches a term against the name and the info text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace BelvoLix.Infrastructure
{
    public class MenuItem
    {
        public string id { get; set; }
        public MenuItemNames names { get; set; }
        public string Name => names?.standard;
        public string info { get; set; }
        public string catId { get; set; }
        public string image { get; set; }
        public string ImageUrl => image;
        [JsonIgnore]
        public Xamarin.Forms.ImageSource ImageSource { get; set; }
        public decimal price { get; set; }
        public decimal regularPrice { get; set; }
        public string allergens { get; set; }
        public List<string> choiceIds { get; set; }
        public bool IsNew { get; set; }
        public bool IsPopular { get; set; }
        public bool IsVegan { get; set; }
        public bool IsVegetarian { get; set; }
        public bool IsHot { get; set; }
        public bool IsVeryHot { get; set; }
        /// <summary>
        /// True when at least one of the six feature flags is set.
        /// </summary>
        public bool HasFeature => IsNew || IsPopular || IsVegan || IsVegetarian || IsHot || IsVeryHot;
        /// <summary>
        /// On sale only when the regular price is strictly higher, for example 12.90 regular
        /// against 9.90. Equal prices are not a sale.
        /// </summary>
        public bool OnSale => regularPrice > price;
        public string FormattedPrice => FormatPrice(price);
        public string RegularPriceFormatted => FormatPrice(regularPrice);

        private Xamarin.Forms.Command _addToCartCommand;
        [JsonIgnore]
        public Xamarin.Forms.Command AddToCartCommand => _addToCartCommand ?? (_addToCartCommand = new Xamarin.Forms.Command(() => CurrentState.Cart.AddToCart(this)));

        public static string FormatPrice(decimal value)
        {
            // de-AT uses a decimal comma, so 9.5 is formatted as "€ 9,50".
            return string.Format(CultureInfo.GetCultureInfo("de-AT"), "€ {0:0.00}", value);
        }

        public bool HasSearchTerm(string term)
        {
            // Case-insensitive substring match on Name or info, with null fields treated as empty.
            // An empty term matches every item, because IndexOf of "" returns 0.
            return (Name ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 || (info ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    public class MenuItemNames
    {
        public string standard { get; set; }
    }
}
