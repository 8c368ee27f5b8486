/*
 * Models an order for the push server: header data, money totals, customer and address fields, and
 * a list of items that each carry their own selections, plus a separate cached address record.
 * Only two methods hold logic. OptimizedCreatedDate picks which timestamp to report from the
 * pre-order flags and dates, and IsOnlinePayment classifies the payment method text. Everything
 * else is a plain property with no validation.
 */
using System;
using System.Collections.Generic;

namespace BelvoLix.Infrastructure
{
    public class PushOrderModel
    {
        public string ApiKey { get; set; }
        public string ContractNumber { get; set; }
        public string ContractPIN { get; set; }
        public string Id { get; set; }
        public DateTime CreatedDate { get; set; }

        // Optimierte CreatedDate am Push Server Timezone
        public DateTime OptimizedCreatedDate()
        {
            // A pre-order counts only when it lies at least 55 minutes after CreatedDate, with
            // exactly 55 included. Example: created 12:00, pre-ordered for 13:00, which is at or
            // after 12:55. Delivery returns 12:05. Pickup returns the machine's local clock minus
            // 15 minutes.
            if (IsPreOrder && (PreOrderDate >= CreatedDate.AddMinutes(55)))
            {
                if (!IsDelivery)
                {
                    //return now, backdated by 15 minutes
                    return DateTime.Now.AddMinutes(-15);
                }
                //return preOrderDate calculated to push server timezone
                return PreOrderDate.AddMinutes(-55);
            }
            // Used for orders that are not pre-orders, and for pre-orders under 55 minutes after
            // creation. For example, created 12:00 and pre-ordered for 12:50 keeps 12:00.
            return CreatedDate;
        }
        public string Note { get; set; }
        public bool IsDelivery { get; set; }
        public bool IsPreOrder { get; set; }
        public bool Immediately { get; set; }
        public DateTime PreOrderDate { get; set; }
        /// <summary>
        /// The four totals are stored as given, and nothing here checks that GrandTotal agrees with
        /// the others.
        /// </summary>
        public decimal ItemTotal { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal GrandTotal { get; set; }
        /// <summary>
        /// Items has no initializer, so it is null until assigned.
        /// </summary>
        public List<PushOrderItem> Items { get; set; }

        public string PaymentMethod { get; set; }
        public bool IsOnlinePayment()
        {
            // Null or blank gives false. Otherwise this is a case-insensitive substring match, so
            // "PayPal Express" or "EPS transfer" both return true.
            return (!string.IsNullOrWhiteSpace(PaymentMethod) && ((PaymentMethod.IndexOf("eps", StringComparison.OrdinalIgnoreCase) >= 0) || (PaymentMethod.IndexOf("paypal", StringComparison.OrdinalIgnoreCase) >= 0))
);
        }

        public string FreeSelection { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        public string CompanyName { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Stairs { get; set; }
        public string Floor { get; set; }
        public string Door { get; set; }
        public string DoorNumber { get; set; }
        public string DoorBell { get; set; }
        public string AddressNote { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// One ordered line. SinglePrice, Quantity and the discount fields are kept separately and not
    /// combined here.
    /// </summary>
    public class PushOrderItem
    {
        public string ProductId { get; set; }
        public int Quantity { get; set; }
        public decimal SinglePrice { get; set; }
        public decimal Tax { get; set; }
        public string Name { get; set; }
        public string Info { get; set; }
        public string Note { get; set; }
        public string ProductNumber { get; set; }
        public int PrinterNumber { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal DiscountValue { get; set; }
        public List<PushOrderSelection> Selections { get; set; }



    }

    /// <summary>
    /// One option chosen for an item, with its own quantity and price.
    /// </summary>
    public class PushOrderSelection
    {
        public int Quantity { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool SingleSelection { get; set; }
        public int ChoiceId { get; set; }
        public decimal Price { get; set; }
    }


    /// <summary>
    /// Address and contact fields without the order data, overlapping the customer fields of
    /// PushOrderModel. Region stands where the order uses State.
    /// </summary>
    public class CachedAddressData
    {
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Stairs { get; set; }
        public string Floor { get; set; }
        public string Door { get; set; }
        public string CompanyName { get; set; }
        public string AddressNote { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
