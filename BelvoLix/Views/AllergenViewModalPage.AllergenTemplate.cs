/*
 * Builds the item template for the allergen modal page: each item gets a vertical stack of three
 * labels showing its Code, Name and Info. Fonts and light/dark colours come from the application's
 * resource dictionary, and the label text comes from bindings on the item.
 */
namespace BelvoLix.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllergenViewModalPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time the template is applied to an item, so every item gets
        /// its own layout and labels.
        /// </summary>
        DataTemplate CreateAllergenTemplate()
        {
            return new DataTemplate(() =>
            {
                // The outer layout adds 10 units of padding above and below each item and holds
                // only the inner label stack.
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 10, 0, 10)
                };
                var frameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var codeLabel = new Label
                {
                    FontFamily = (string)App.Current.Resources["MontserratBold"],
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // The path resolves against the item's binding context, so items need Code, Name
                // and Info properties.
                codeLabel.SetBinding(Label.TextProperty, "Code");
                // The first colour is used under the light theme and the second under the dark
                // theme.
                codeLabel.SetAppThemeColor(Label.TextColorProperty,
                    (Color)App.Current.Resources["DetailColorLight"],
                    (Color)App.Current.Resources["DetailColorDark"]);
                frameLayout.Children.Add(codeLabel);

                var nameLabel = new Label
                {
                    FontFamily = (string)App.Current.Resources["MontserratBold"],
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetAppThemeColor(Label.TextColorProperty,
                    (Color)App.Current.Resources["PrimaryTextColorLight"],
                    (Color)App.Current.Resources["PrimaryTextColorDark"]);
                frameLayout.Children.Add(nameLabel);

                // Info uses the regular font at size 12, so it reads as secondary to the two bold
                // size-15 labels above.
                var infoLabel = new Label
                {
                    FontFamily = (string)App.Current.Resources["Montserrat"],
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                infoLabel.SetBinding(Label.TextProperty, "Info");
                infoLabel.SetAppThemeColor(Label.TextColorProperty,
                    (Color)App.Current.Resources["TertiaryTextColorLight"],
                    (Color)App.Current.Resources["TertiaryTextColorDark"]);
                frameLayout.Children.Add(infoLabel);

                // The three labels stack top to bottom in the order they were added: code, name,
                // info.
                layout.Children.Add(frameLayout);
                return layout;
            });
        }
    }
}
