using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class OrderViewTest
    {
        public DataTemplate TabTemplate => new DataTemplate(new TabItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate);

        public DataTemplate CategoryTemplate => new DataTemplate(CreateCategoryHeaderView);

        private sealed partial class TabItemTemplate
        {
            internal OrderViewTest root;
            internal object[] parentValues;
        }
    }

    public class OrderSheet : ContentView
    {
        // the sheet's soft settling after a scroll is an animation only; nothing is drawn here
        public void OnSoftChange()
        {
        }
    }
}
