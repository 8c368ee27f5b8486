/*
 * JSON data for the app's startup payload: configuration, menu, an optional spin win entry, mode,
 * theme and feature flags. Also declares the spin win types and a result wrapper that pairs a
 * success flag with a win entry.
 */
using System;
using System.Collections.Generic;

namespace BelvoLix.Infrastructure
{
    public class MobileAppData
    {
        public ConfigurationData configuration { get; set; }
        public MenuData menu { get; set; }
        public WinEntry winEntry { get; set; }
        public string appMode { get; set; }
        public string theme { get; set; }
        public bool isSpin2WinEnabled { get; set; }
        public bool isReservationEnabled { get; set; }
        public string homeTemplate { get; set; }
        public string background { get; set; }
        public string logo { get; set; }
        public bool enabled { get; set; }
    }

    public class MenuData
    {
        public List<MenuItem> items { get; set; }
        public List<Category> categories { get; set; }
        public List<Promotion> promotions { get; set; }
        public List<ChoiceGroup> choices { get; set; }
    }

    public class WinEntry
    {
        /// <summary>
        /// ValidThru is read as delivered; nothing here compares it with the current time.
        /// </summary>
        public DateTime ValidThru { get; set; }
        public SpinWin SpinWin { get; set; }
    }

    public class SpinWin
    {
        public bool Win { get; set; }
        public SpinSegmentWinType WinType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// WinProductName is a separate field from Name and is read as delivered.
        /// </summary>
        public string WinProductName { get; set; }
    }

    /// <summary>
    /// Without a string enum converter, Json.NET reads these values as 0, 1 and 2.
    /// </summary>
    public enum SpinSegmentWinType
    {
        Discount,
        Product,
        DeliveryCost
    }

    public class WinEntryResult
    {
        public bool success { get; set; }
        public WinEntry win { get; set; }
    }
}
