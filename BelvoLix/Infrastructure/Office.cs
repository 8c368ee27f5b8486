/*
 * Data for an office with optional geographic coordinates, and for a delivery area keyed by postal
 * code with an enabled flag and a fee.
 */
namespace BelvoLix.Infrastructure
{
    public class Office
    {
        public string Name { get; set; }
        public Geopoint Geopoint { get; set; }
    }

    public class Geopoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class DeliveryArea
    {
        public bool IsEnabled { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        /// <summary>
        /// ShoppingCart uses the fee of the first enabled area whose postal code matches the
        /// cart's.
        /// </summary>
        public decimal DeliveryFee { get; set; }
    }
}
