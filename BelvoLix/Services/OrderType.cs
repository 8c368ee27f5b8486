/*
 * Order kinds; NotSet is zero, so it is the enum's default value.
 */
namespace BelvoLix.Services
{
    public enum OrderType
    {
        NotSet,
        Pickup,
        Delivery
    }
}
