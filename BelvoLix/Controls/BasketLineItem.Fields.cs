/*
 * Builds the BasketLineItem control from its markup. It also supplies a loader that makes the
 * small white-text label shown for each selected item, with the label's text bound to
 * FormattedName and its background bound to Color.
 */
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public partial class BasketLineItem
    {
        public BasketLineItem()
        {
            InitializeComponent();
        }

        private sealed class SelectedItemTemplateLoader
        {
            internal BasketLineItem root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var label = new Label
                {
                    FontSize = 10,
                    TextColor = Color.White,
                    Padding = new Thickness(3, 1, 3, 2),
                    Margin = new Thickness(0, 0, 3, 3)
                };
                // These bindings work by path name, so each bound item needs FormattedName and
                // Color properties, or the text and background keep their defaults.
                label.SetBinding(Label.TextProperty, "FormattedName");
                label.SetBinding(VisualElement.BackgroundColorProperty, "Color");
                return label;
            }
        }
    }
}
