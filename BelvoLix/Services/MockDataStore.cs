/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace BelvoLix.Services
{
    public class MockDataStore
    {
    }
}
