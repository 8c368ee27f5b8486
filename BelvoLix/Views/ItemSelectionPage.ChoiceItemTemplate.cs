/*
 * Builds the row template for choices that aren't single-selection: a three-column grid with a
 * check icon, the choice name and its formatted price. Tapping the row runs ChoiceItemCommand
 * taken from the nearest ShoppingCartItem binding context above it, passing the tapped choice as
 * the parameter. A short shrink-and-fade animation plays on touch. Colors and fonts come from the
 * page's FindResource, so missing Color keys fail the same way as in the group template.
 */
using System.ComponentModel;
using BelvoLix.Infrastructure;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    public partial class ItemSelectionPage : ContentPage, INotifyPropertyChanged
    {
        private DataTemplate CreateChoiceItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Rows of 4, 22 and 0 with spacing 2 give 4+2+22+2+0 = 30 units of height. All
                // content sits in the 22-unit middle row.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowSpacing = 2,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 4 },
                        new RowDefinition { Height = 22 },
                        new RowDefinition { Height = 0 }
                    },
                    Padding = new Thickness(20, 0, 20, 0)
                };
                // Opacity and InputTransparent come from the choice itself, so a choice can dim
                // its row and stop it from taking taps.
                grid.SetBinding(VisualElement.OpacityProperty, "Opacity");
                grid.SetBinding(VisualElement.InputTransparentProperty, "InputTransparent");

                // Calls the markup extension's ProvideValue directly, with no service provider, to
                // get a relative source that looks for an ancestor of type ShoppingCartItem.
                var cartItemSource = ((IMarkupExtension<RelativeBindingSource>)new RelativeSourceExtension
                {
                    AncestorType = typeof(ShoppingCartItem)
                }).ProvideValue(null);
                grid.SetBinding(TouchEffect.CommandProperty, new Binding("ChoiceItemCommand", source: cartItemSource));
                // "." binds the command parameter to the row's own binding context, which is the
                // choice being tapped.
                grid.SetBinding(TouchEffect.CommandParameterProperty, ".");
                // Each press animates over 120 ms with CubicInOut easing. The row shrinks to 0.95
                // scale, and pressing or hovering fades it to 0.75 opacity.
                grid.SetValue(TouchEffect.AnimationDurationProperty, 120);
                grid.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
                grid.SetValue(TouchEffect.PressedScaleProperty, 0.95);
                grid.SetValue(TouchEffect.HoveredOpacityProperty, 0.75);
                grid.SetValue(TouchEffect.PressedOpacityProperty, 0.75);

                var checkLabel = new Label
                {
                    FontFamily = (string)FindResource("MaterialIconsOutlined"),
                    FontSize = 22,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                checkLabel.SetBinding(Label.TextProperty, "CheckIcon");
                // SetOnAppTheme takes the looked-up resource objects without casting them. The
                // icon color switches with the app theme.
                checkLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("DetailColorLight"), FindResource("DetailColorDark"));
                Grid.SetColumn(checkLabel, 0);
                Grid.SetRow(checkLabel, 1);
                grid.Children.Add(checkLabel);

                var nameLabel = new Label
                {
                    FontSize = 13,
                    FontFamily = (string)FindResource("MontserratMedium"),
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 1);
                grid.Children.Add(nameLabel);

                // This 0.8 opacity combines with the row's bound Opacity, so a dimmed row dims its
                // price further.
                var priceLabel = new Label
                {
                    FontSize = 12,
                    FontFamily = (string)FindResource("Montserrat"),
                    Opacity = 0.8,
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                priceLabel.SetBinding(Label.TextProperty, "FormattedPrice");
                priceLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("SecondaryTextColorLight"), FindResource("SecondaryTextColorDark"));
                Grid.SetColumn(priceLabel, 2);
                Grid.SetRow(priceLabel, 1);
                grid.Children.Add(priceLabel);

                return grid;
            });
        }
    }
}
