/*
 * JSON data for option groups, each with a single-selection flag and a list of priced choice
 * items. Also declares an empty Promotion type.
 */
using System.Collections.Generic;

namespace BelvoLix.Infrastructure
{
    public class ChoiceGroup
    {
        public string id { get; set; }
        public string name { get; set; }
        public string info { get; set; }
        public bool singleSelection { get; set; }
        public List<ChoiceItem> items { get; set; }
    }

    public class ChoiceItem
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// decimal keeps prices exact, so sums of selections carry no binary rounding error.
        /// </summary>
        public decimal price { get; set; }
    }

    public class Promotion
    {
    }
}
