/*
 * Supplies the logo from current app data, else from cached data, else null.
 */
using BelvoLix.Infrastructure;

namespace BelvoLix.Views
{
    public class LoadingViewViewModel
    {
        public string Logo => AppDataFactory.Current?.logo ?? AppDataFactory.LoadDataFromCache()?.logo;
    }
}
