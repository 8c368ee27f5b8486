/*
 * Data shapes for the loaded configuration: the merchant company's contact and legal details, the
 * merchant's name, and CMS sections. Each CMS section has a title and items, and each item has a
 * title and an image. Several types with no members are also declared.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BelvoLix.Infrastructure
{
    public class ConfigurationCompany
    {
        public string name { get; set; }
        public string address { get; set; }
        public string postalCode { get; set; }
        public string city { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string uidNumber { get; set; }
        public string registerNumber { get; set; }
        public string paymentMethods { get; set; }
        public string openingTimes { get; set; }
        /// <summary>
        /// Opening and ordering times are kept as the strings delivered; nothing here parses them.
        /// </summary>
        public string todaysOrderingTimes { get; set; }
        public string deliveryAreas { get; set; }
    }

    public class ConfigurationMerchant
    {
        public string name { get; set; }
    }

    public class ConfigurationCms
    {
        public ConfigurationCmsSection BackgroundSlides { get; set; }
        public ConfigurationCmsSection SpecialInformationSettings { get; set; }
        public ConfigurationCmsSection MiddleSettings { get; set; }
    }

    public class ConfigurationCmsSection
    {
        public string Title { get; set; }
        public List<ConfigurationCmsItem> Items { get; set; }
    }

    public class ConfigurationCmsItem
    {
        public string Title { get; set; }
        /// <summary>
        /// Removes every non-greedy match of a tag between &lt; and &gt; and then trims.
        /// "&lt;b&gt;Pizza&lt;/b&gt; " becomes "Pizza", and a null Title becomes "".
        /// </summary>
        public string TitleClean => Regex.Replace(Title ?? "", "<.*?>", "").Trim();
        public string Image { get; set; }
        /// <summary>
        /// Mirrors Image, giving CMS items the same ImageUrl name that menu items use.
        /// </summary>
        public string ImageUrl => Image;
    }

    public class ConfigurationWebUser { }
    public class ConfigurationJs { }
    public class ConfigurationPageLink { }
    public class ConfigurationSlideItem { }
    public class ConfigurationPhotoGallery { }
    public class ConfigurationPresentationPage { }
    public class OrderGift { }
}
