/*
 * Builds the row template for an allergen list: each row is a vertical stack of three labels bound
 * to an item's Name, info and allergens properties. Fonts and light/dark colors come from
 * GetStaticResource, which checks the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    public partial class AllergenViewModalPage : ContentPage
    {
        private DataTemplate CreateAllergenItemTemplate()
        {
            // The factory runs for each row the list creates, so every row gets its own labels and
            // repeats the resource lookups.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    FontFamily = (string)GetStaticResource("MontserratBold"),
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // The label takes the first value under the light theme and the second under the
                // dark theme.
                nameLabel.SetOnAppTheme<object>(Label.TextColorProperty,
                    GetStaticResource("PrimaryTextColorLight"),
                    GetStaticResource("PrimaryTextColorDark"));

                var infoLabel = new Label
                {
                    FontFamily = (string)GetStaticResource("Montserrat"),
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Binding paths must match the item's property names exactly, including this
                // lowercase one.
                infoLabel.SetBinding(Label.TextProperty, "info");
                infoLabel.SetOnAppTheme<object>(Label.TextColorProperty,
                    GetStaticResource("TertiaryTextColorLight"),
                    GetStaticResource("TertiaryTextColorDark"));

                var allergensLabel = new Label
                {
                    FontFamily = (string)GetStaticResource("MontserratSemiBold"),
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center
                };
                allergensLabel.SetBinding(Label.TextProperty, "allergens");
                allergensLabel.SetOnAppTheme<object>(Label.TextColorProperty,
                    GetStaticResource("DetailColorLight"),
                    GetStaticResource("DetailColorDark"));

                var textLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                textLayout.Children.Add(nameLabel);
                textLayout.Children.Add(infoLabel);
                textLayout.Children.Add(allergensLabel);

                // The outer stack only wraps the text stack to add 10 units of padding above and
                // below each row.
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 10, 0, 10)
                };
                itemLayout.Children.Add(textLayout);

                return itemLayout;
            });
        }

        /// <summary>
        /// A key on the page hides the same key in the application's resources.
        /// </summary>
        private object GetStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
