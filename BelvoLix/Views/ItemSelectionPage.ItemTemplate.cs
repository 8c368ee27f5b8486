/*
 * Builds the plain row template, which the selector uses for any item that isn't a
 * ShoppingCartChoiceItem. It is a single-column grid showing the bound Name on one line in the
 * platform's small named font size, with bound text decorations. Colors come from
 * GetTemplateResource, which checks page resources before application resources.
 */
using BelvoLix.Controls;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemSelectionPage : ContentPage, INotifyPropertyChanged
    {
        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Row heights of 3, 25 and 3 put the label in a 25-unit middle band, with the
                // grid's default row spacing added between rows.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(3) },
                        new RowDefinition { Height = new GridLength(25) },
                        new RowDefinition { Height = new GridLength(3) }
                    },
                    ColumnSpacing = 0,
                    Padding = new Thickness(10, 0, 10, 0)
                };

                var label = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Name");
                label.SetAppThemeColor(Label.TextColorProperty,
                    (Color)GetTemplateResource("SecondaryTextColorLight"),
                    (Color)GetTemplateResource("SecondaryTextColorDark"));
                // Lets each item pick its own decoration for the name, such as strikethrough,
                // through its TextDecoration value.
                label.SetBinding(Label.TextDecorationsProperty, "TextDecoration");
                Grid.SetRow(label, 1);

                grid.Children.Add(label);
                return grid;
            });
        }

        /// <summary>
        /// Same lookup order as FindResource. A missing key returns null, and the Color casts above
        /// then throw when unboxing it.
        /// </summary>
        private object GetTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
