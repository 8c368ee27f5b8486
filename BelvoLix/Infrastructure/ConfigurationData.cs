/*
 * Holds one set of shop settings as plain read/write properties, with nested objects and lists for
 * the user, merchant, company, offices, delivery areas, gifts and page content. It carries no
 * logic, so whatever code fills and reads it decides what each value means.
 */
using System.Collections.Generic;

namespace BelvoLix.Infrastructure
{
    /// <summary>
    /// Every member is an auto-property with no initializer, so a new instance has null for each
    /// string, list and nested object, false for each bool and 0 for cartFix.
    /// </summary>
    public class ConfigurationData
    {
        public string language { get; set; }
        public string hostUrl { get; set; }
        public string sessionId { get; set; }
        public string productName { get; set; }
        public string apiKey { get; set; }
        public string currencyCode { get; set; }
        public int cartFix { get; set; }
        public string postalCode { get; set; }
        public bool enabled { get; set; }
        public bool justPickup { get; set; }
        public bool preOrder { get; set; }
        public ConfigurationWebUser user { get; set; }
        public ConfigurationMerchant merchant { get; set; }
        public List<string> postalCodes { get; set; }
        public ConfigurationJs js { get; set; }
        public ConfigurationCompany company { get; set; }
        public bool bonusEnabled { get; set; }
        public bool showProductImages { get; set; }
        public List<ConfigurationPageLink> pageLinks { get; set; }
        public List<Office> offices { get; set; }
        public List<ConfigurationSlideItem> slideItems { get; set; }
        public List<object> specialPromotions { get; set; }
        public ConfigurationPhotoGallery photoGallery { get; set; }
        public ConfigurationPresentationPage presentationPage { get; set; }
        public ConfigurationCms cms { get; set; }
        public List<DeliveryArea> deliveryAreas { get; set; }
        public List<OrderGift> orderGifts { get; set; }
    }
}
