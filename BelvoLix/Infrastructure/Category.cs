/*
 * JSON data for a menu category and its nested subcategories. ImageUrl mirrors image. Json.NET
 * skips ImageSource, so it is never filled from JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelvoLix.Infrastructure
{
    public class Category
    {
        public string id { get; set; }
        public string name { get; set; }
        public string info { get; set; }
        public string image { get; set; }
        public string ImageUrl => image;
        [JsonIgnore]
        public Xamarin.Forms.ImageSource ImageSource { get; set; }
        public List<Category> subCategories { get; set; }
    }
}
