/*
 * Entry point: it creates the main activity and calls its Run method.
 */
namespace BelvoLix.Droid
{
    public static class Program
    {
        public static void Main()
        {
            new MainActivity().Run();
        }
    }
}
