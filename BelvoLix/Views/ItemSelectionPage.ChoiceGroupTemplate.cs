/*
 * Builds the template for one choice group: a tinted header frame with the group's Name and Info,
 * then a repeater of the group's Items. Each item view comes from the selector stored under
 * "choiceItemDataTemplateSelector", so that resource must already exist when a group view is
 * created. Resources are resolved through FindResource, which checks the page before the
 * application.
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
        private DataTemplate CreateChoiceGroupTemplate()
        {
            // The lambda runs once for each group view, so all resource lookups repeat for each
            // group.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    FontFamily = (string)FindResource("MontserratBold"),
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // FindResource returns null for a missing key. Unboxing that null to Color throws,
                // while a missing font key only leaves FontFamily null.
                nameLabel.SetAppThemeColor(Label.TextColorProperty,
                    (Color)FindResource("PrimaryTextColorLight"),
                    (Color)FindResource("PrimaryTextColorDark"));

                var infoLabel = new Label
                {
                    FontFamily = (string)FindResource("Montserrat"),
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center
                };
                infoLabel.SetBinding(Label.TextProperty, "Info");
                infoLabel.SetAppThemeColor(Label.TextColorProperty,
                    (Color)FindResource("TertiaryTextColorLight"),
                    (Color)FindResource("TertiaryTextColorDark"));

                var headerFrame = new Frame
                {
                    CornerRadius = 5f,
                    HasShadow = false,
                    Padding = new Thickness(10, 5, 10, 5),
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { nameLabel, infoLabel }
                    }
                };
                headerFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    (Color)FindResource("BoxBorderColorLight"),
                    (Color)FindResource("BoxBorderColorDark"));

                // ItemTemplate is read from resources when the view is built. If the selector key
                // is absent, the repeater gets a null template.
                var choicesRepeater = new Repeater
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ItemTemplate = (DataTemplate)FindResource("choiceItemDataTemplateSelector")
                };
                // Binds against the group's binding context, so each group lists its own Items.
                choicesRepeater.SetBinding(Repeater.ItemsSourceProperty, "Items");

                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 10, 0, 10),
                    Children =
                    {
                        new StackLayout
                        {
                            // Indents only the header. The repeater rows sit outside this inner
                            // stack and carry their own padding.
                            Margin = new Thickness(15, 10, 15, 0),
                            Children = { headerFrame }
                        },
                        choicesRepeater
                    }
                };
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key. Returns null when
        /// neither has the key or when Application.Current is null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
