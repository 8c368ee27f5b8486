/*
 * Builds rows for single-selection choices, with the same layout, bindings and tap command as the
 * check row. The icon binds to RadioIcon, and a hovered scale is added. This nested class resolves
 * resources through its own FindResource, which walks parentValues and then the application.
 */
using System.ComponentModel;
using BelvoLix.Infrastructure;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace BelvoLix.Views {
    public partial class ItemSelectionPage : ContentPage, INotifyPropertyChanged {

        private sealed partial class RadioItemTemplate {

            /// <summary>
            /// The DataTemplate calls this once per row view, so every row gets a fresh grid and
            /// fresh labels.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid {
                    RowSpacing = 2.0,
                    Padding = new Thickness(20.0, 0, 20.0, 0)
                };
                root.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                };
                root.RowDefinitions = new RowDefinitionCollection {
                    new RowDefinition { Height = 4 },
                    new RowDefinition { Height = 22 },
                    new RowDefinition { Height = 0 }
                };
                root.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));
                root.SetBinding(VisualElement.InputTransparentProperty, new Binding("InputTransparent"));
                // FindAncestorBindingContext walks up the visual tree and uses the first binding
                // context of type ShoppingCartItem as the command source.
                root.SetBinding(TouchEffect.CommandProperty, new Binding("ChoiceItemCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ShoppingCartItem))));
                root.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                // Hover and press both scale the row to 0.95 and fade it to 0.75 over 120 ms.
                root.SetValue(TouchEffect.AnimationDurationProperty, 120);
                root.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
                root.SetValue(TouchEffect.HoveredScaleProperty, 0.95);
                root.SetValue(TouchEffect.PressedScaleProperty, 0.95);
                root.SetValue(TouchEffect.HoveredOpacityProperty, 0.75);
                root.SetValue(TouchEffect.PressedOpacityProperty, 0.75);

                var radioLabel = new Label {
                    FontFamily = (string)FindResource("MaterialIconsOutlined"),
                    FontSize = 22,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // RadioIcon text is drawn in the MaterialIconsOutlined font, so it renders as an
                // icon glyph.
                radioLabel.SetBinding(Label.TextProperty, new Binding("RadioIcon"));
                radioLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("DetailColorLight"), FindResource("DetailColorDark"));
                Grid.SetColumn(radioLabel, 0);
                Grid.SetRow(radioLabel, 1);
                root.Children.Add(radioLabel);

                var nameLabel = new Label {
                    FontSize = 13,
                    FontFamily = (string)FindResource("MontserratMedium"),
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 1);
                root.Children.Add(nameLabel);

                var priceLabel = new Label {
                    FontSize = 12,
                    FontFamily = (string)FindResource("Montserrat"),
                    Opacity = 0.8,
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                priceLabel.SetBinding(Label.TextProperty, new Binding("FormattedPrice"));
                priceLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
                Grid.SetColumn(priceLabel, 2);
                Grid.SetRow(priceLabel, 1);
                root.Children.Add(priceLabel);

                return root;
            }

            /// <summary>
            /// Example: with parentValues = { page }, a key in the page's Resources is returned
            /// first. Otherwise the application's value is used, or null if neither has it.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        // Entries that aren't VisualElements, or have no Resources, are skipped.
                        // The first match in array order wins.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // The null-conditional check covers the case where no current Application or
                // resource dictionary exists.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
