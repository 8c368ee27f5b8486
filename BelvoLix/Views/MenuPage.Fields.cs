namespace BelvoLix.Views
{
    public partial class MenuPage
    {
        private MenuPage @this;
    }
}
