/*
 * Builds in code the view for one menu category inside OrderView: an optional picture card, an
 * info card with the category name, description and an allergens tap target, and a slot that holds
 * the category's items view. Every binding is a path on whatever object becomes the view's binding
 * context, so that object must expose ShowCategoryImage, ImageSource, Category.name,
 * Category.info, ShowAllergensCommand and ItemsView. Resources are looked up on the page first and
 * then on the application.
 */
using BelvoLix.Renderers;
using BelvoLix.MaterialDesign;
using BelvoLix.Services;
using BelvoLix.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.Views
{
    /// <summary>
        /// A page that displays all the items from a category.
    /// </summary>
    public partial class OrderView : ContentPage
    {
        /// <summary>
        /// Page resources take precedence over application ones; when neither has the key, the
        /// application indexer throws KeyNotFoundException instead of returning null.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private View LoadCategoryTemplate()
        {
            var stack = new StackLayout
            {
                StyleId = "stack",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 10, 0, 10)
            };

            // Category picture
            var imageCard = new PancakeView
            {
                HeightRequest = 120,
                Margin = new Thickness(7, 0, 9, 0)
            };
            // Only the top corners are rounded, so the picture reads as the top of a card that the
            // info card below continues.
            imageCard.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(12, 12, 0, 0));
            // OneTime means the visibility is taken when the binding context is applied and does
            // not follow later change notifications.
            imageCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCategoryImage", BindingMode.OneTime));
            imageCard.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)FindTemplateResource("CardColorLight"),
                (Color)FindTemplateResource("CardColorDark"));

            var categoryImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 120
            };
            // OneWay keeps the picture in step with later changes of ImageSource, unlike the
            // OneTime visibility above.
            categoryImage.SetBinding(Image.SourceProperty, new Binding("ImageSource", BindingMode.OneWay));
            imageCard.Content = categoryImage;
            stack.Children.Add(imageCard);

            // Category name, description and allergens button
            var infoCard = new PancakeView
            {
                Margin = new Thickness(7, -7, 9, 0),
                Padding = new Thickness(10, 7, 10, 7)
            };
            // Square corners and a top margin of -7 make this card overlap the bottom of the
            // picture card by 7 units, hiding the seam between them.
            infoCard.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(0));
            // The light theme uses the box border colour as background, while the dark theme
            // reuses the card colour.
            infoCard.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)FindTemplateResource("BoxBorderColorLight"),
                (Color)FindTemplateResource("CardColorDark"));

            var infoRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var textColumn = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var nameLabel = new Label
            {
                FontFamily = (string)FindTemplateResource("MontserratBold"),
                FontSize = 16,
                Style = (Style)FindTemplateResource("BoldMediumPrimaryLabelStyle"),
                VerticalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetBinding(Label.TextProperty, "Category.name");
            textColumn.Children.Add(nameLabel);

            var infoLabel = new Label
            {
                FontFamily = (string)FindTemplateResource("Montserrat"),
                FontSize = 12,
                Style = (Style)FindTemplateResource("PrimaryLabelStyle"),
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, -3, 0, 0)
            };
            infoLabel.SetBinding(Label.TextProperty, "Category.info");
            // The description line is hidden when notEmptyToVisibleConverter judges Category.info
            // empty, decided once when the context is applied; the text itself still follows later
            // changes.
            infoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Category.info", BindingMode.OneTime,
                (IValueConverter)FindTemplateResource("notEmptyToVisibleConverter")));
            textColumn.Children.Add(infoLabel);

            infoRow.Children.Add(textColumn);

            // A layout acting as a button: the tap comes from TouchEffect bound to
            // ShowAllergensCommand, and an opacity of 0.65 dims the label and the icon together.
            var allergensButton = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Opacity = 0.65,
                WidthRequest = 74
            };
            allergensButton.SetBinding(TouchEffect.CommandProperty, "ShowAllergensCommand");
            // Setting this to false keeps the layout able to receive the touches its TouchEffect
            // command needs.
            allergensButton.InputTransparent = false;

            // The container is 74 units wide and shared with the icon, so a longer text is cut to
            // one line with a trailing ellipsis.
            var allergensLabel = new Label
            {
                Text = "Allergene",
                FontFamily = (string)FindTemplateResource("Montserrat"),
                FontSize = 10,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindTemplateResource("PrimaryLabelStyle"),
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            allergensButton.Children.Add(allergensLabel);

            var infoIcon = new FontImageSource
            {
                FontFamily = (string)FindTemplateResource("MaterialIcons"),
                Glyph = Icons.Info,
                Size = 15
            };
            infoIcon.SetAppThemeColor(FontImageSource.ColorProperty,
                (Color)FindTemplateResource("TertiaryTextColorLight"),
                (Color)FindTemplateResource("TertiaryTextColorDark"));

            var infoImage = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Source = infoIcon
            };
            allergensButton.Children.Add(infoImage);

            infoRow.Children.Add(allergensButton);
            infoCard.Content = infoRow;
            stack.Children.Add(infoCard);

            // Items of the category
            var itemsContainer = new ContentView();
            // ItemsView supplies a ready View and this ContentView only hosts it, so the layout of
            // the items is not defined here.
            itemsContainer.SetBinding(ContentView.ContentProperty, "ItemsView");
            stack.Children.Add(itemsContainer);

            return stack;
        }
    }
}
