/*
 * Builds a swipeable basket row in code, binding quantity, details, note, price and quantity
 * buttons to the row's data.
 */
using BelvoLix.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelvoLix.Controls
{
    public partial class BasketLineItem : ContentView
    {
        /// <summary>
        /// The selected-items template loader receives every enclosing element, from its template
        /// up to this view.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;
            var accentColor = Color.FromHex("#206AC4");

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("this", this);
            if (StyleId == null)
                StyleId = "this";

            Resources.Add("RemoveDeleteIconConverter", new RemoveDeleteIconConverter());

            var swipeView = new SwipeView();
            var rootGrid = new Grid();
            var contentStack = new StackLayout();
            var itemGrid = new Grid();

            swipeView.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)resources["BackgroundColorLight"],
                (Color)resources["BackgroundColorDark"]);

            var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
            var deleteItem = new SwipeItem
            {
                Text = "Löschen",
                BackgroundColor = Color.Red
            };
            deleteItem.SetBinding(MenuItem.CommandProperty, "DeleteItemCommand");
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");
            swipeItems.Add(deleteItem);
            swipeView.RightItems = swipeItems;

            rootGrid.Padding = new Thickness(7, 0, 9, 7);
            contentStack.Margin = new Thickness(0, 0, 0, 0);
            contentStack.Padding = new Thickness(10, 2, 10, 0);

            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(72) });

            // Quantity column
            var quantityStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 22
            };
            Grid.SetColumn(quantityStack, 0);
            Grid.SetRow(quantityStack, 1);

            var quantityLabel = new Label();
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            quantityLabel.FontFamily = (string)resources["MontserratBold"];
            quantityLabel.CharacterSpacing = 0;
            quantityLabel.Style = (Style)resources["BoldSmallPrimaryLabelStyle"];
            quantityLabel.FontSize = 14;
            quantityLabel.HorizontalTextAlignment = TextAlignment.End;
            quantityLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            quantityLabel.MaxLines = 1;
            quantityLabel.LineBreakMode = LineBreakMode.TailTruncation;
            quantityLabel.Margin = new Thickness(0, 0, 0, 0);
            quantityStack.Children.Add(quantityLabel);
            itemGrid.Children.Add(quantityStack);

            // Details column
            var detailsStack = new StackLayout { VerticalOptions = LayoutOptions.Start };
            Grid.SetColumn(detailsStack, 1);
            Grid.SetRow(detailsStack, 1);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.FontFamily = (string)resources["MontserratBold"];
            nameLabel.CharacterSpacing = 0;
            nameLabel.Style = (Style)resources["BoldSmallPrimaryLabelStyle"];
            nameLabel.FontSize = 14;
            nameLabel.MaxLines = 2;
            nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
            detailsStack.Children.Add(nameLabel);

            var infoLabel = new Label();
            infoLabel.SetBinding(Label.TextProperty, "Item.info");
            infoLabel.FontFamily = (string)resources["Montserrat"];
            infoLabel.CharacterSpacing = -0.3;
            infoLabel.Style = (Style)resources["SmallSecondaryLabelStyle"];
            infoLabel.FontSize = 12;
            infoLabel.Margin = new Thickness(0, 0, 5, 0);
            infoLabel.MaxLines = 2;
            infoLabel.LineBreakMode = LineBreakMode.TailTruncation;
            detailsStack.Children.Add(infoLabel);

            var selectionStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            selectionStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSelection", BindingMode.OneTime));
            selectionStack.Margin = new Thickness(0, 0, 0, -5);

            var selectionFlex = new FlexLayout();
            selectionFlex.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedItems");
            selectionFlex.HorizontalOptions = LayoutOptions.FillAndExpand;
            selectionFlex.Wrap = FlexWrap.Wrap;

            var selectionLoader = new SelectedItemTemplateLoader { root = this };
            var selectionTemplate = new DataTemplate(selectionLoader.LoadDataTemplate);
            selectionLoader.parentValues = new object[]
            {
                selectionTemplate, selectionFlex, selectionStack, detailsStack,
                itemGrid, contentStack, rootGrid, swipeView, this
            };
            BindableLayout.SetItemTemplate(selectionFlex, selectionTemplate);
            selectionStack.Children.Add(selectionFlex);
            detailsStack.Children.Add(selectionStack);

            var noteLabel = new Label();
            noteLabel.SetBinding(Label.TextProperty, "Note");
            noteLabel.FontFamily = (string)resources["Montserrat"];
            noteLabel.CharacterSpacing = -0.3;
            noteLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Note", converter: (IValueConverter)resources["notEmptyToVisibleConverter"]));
            noteLabel.FontAttributes = FontAttributes.Italic;
            noteLabel.Style = (Style)resources["SmallSecondaryLabelStyle"];
            noteLabel.FontSize = 12;
            noteLabel.Margin = new Thickness(0, 5, 5, 0);
            noteLabel.MaxLines = 2;
            noteLabel.LineBreakMode = LineBreakMode.TailTruncation;
            detailsStack.Children.Add(noteLabel);

            var noteButton = new Button
            {
                BorderWidth = 0,
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 30,
                Text = "Anmerkung hinzufügen",
                HorizontalOptions = LayoutOptions.Start,
                CornerRadius = 0
            };
            noteButton.FontFamily = (string)resources["MontserratSemiBold"];
            noteButton.FontSize = 13;
            noteButton.CharacterSpacing = -0.3;
            noteButton.Padding = new Thickness(0);
            noteButton.VerticalOptions = LayoutOptions.End;
            noteButton.Background = new SolidColorBrush(Color.Transparent);
            noteButton.BackgroundColor = Color.Transparent;
            TouchEffect.SetAnimationDuration(noteButton, 120);
            TouchEffect.SetAnimationEasing(noteButton, Easing.CubicInOut);
            noteButton.TextColor = accentColor;
            TouchEffect.SetHoveredScale(noteButton, 0.95);
            TouchEffect.SetPressedScale(noteButton, 0.95);
            noteButton.SetBinding(TouchEffect.CommandProperty, "ChangeNoteCommand");
            detailsStack.Children.Add(noteButton);
            itemGrid.Children.Add(detailsStack);

            // Price column
            var priceStack = new StackLayout();
            Grid.SetColumn(priceStack, 2);
            Grid.SetRow(priceStack, 1);
            Grid.SetRowSpan(priceStack, 2);

            var priceLabel = new Label();
            priceLabel.SetBinding(Label.TextProperty, "FormattedTotalPrice");
            priceLabel.FontFamily = (string)resources["MontserratBold"];
            priceLabel.CharacterSpacing = 0;
            priceLabel.Style = (Style)resources["BoldSmallPrimaryLabelStyle"];
            priceLabel.FontSize = 14;
            priceLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            priceLabel.SetAppThemeColor(Label.TextColorProperty,
                (Color)resources["DetailColorLight"],
                (Color)resources["DetailColorDark"]);
            priceLabel.MaxLines = 2;
            priceLabel.LineBreakMode = LineBreakMode.TailTruncation;
            priceLabel.VerticalOptions = LayoutOptions.Start;
            priceStack.Children.Add(priceLabel);

            var quantityButtons = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 0)
            };

            var decreaseButton = new Button { BorderWidth = 1 };
            decreaseButton.SetAppThemeColor(Button.BorderColorProperty,
                (Color)resources["BoxBorderColorLight"],
                (Color)resources["BoxBorderColorDark"]);
            decreaseButton.Margin = new Thickness(-5, 0, 10, 5);
            decreaseButton.HeightRequest = 30;
            decreaseButton.WidthRequest = 35;
            Grid.SetRow(decreaseButton, 0);
            Grid.SetRowSpan(decreaseButton, 2);
            decreaseButton.Text = "-";
            decreaseButton.HorizontalOptions = LayoutOptions.End;
            decreaseButton.CornerRadius = 0;
            decreaseButton.FontFamily = (string)resources["Montserrat"];
            decreaseButton.FontSize = 25;
            decreaseButton.CharacterSpacing = 0;
            decreaseButton.VerticalOptions = LayoutOptions.End;
            decreaseButton.TextColor = accentColor;
            decreaseButton.Background = new SolidColorBrush(Color.Transparent);
            decreaseButton.BackgroundColor = Color.Transparent;
            decreaseButton.Padding = new Thickness(0);
            TouchEffect.SetAnimationDuration(decreaseButton, 120);
            TouchEffect.SetAnimationEasing(decreaseButton, Easing.CubicInOut);
            TouchEffect.SetHoveredScale(decreaseButton, 0.95);
            TouchEffect.SetPressedScale(decreaseButton, 0.95);
            decreaseButton.SetBinding(TouchEffect.CommandProperty, "DecreaseItemCommand");
            decreaseButton.SetBinding(Button.TextProperty, new Binding("Quantity", converter: (IValueConverter)Resources["RemoveDeleteIconConverter"]));
            quantityButtons.Children.Add(decreaseButton);

            var increaseButton = new Button { BorderWidth = 1 };
            increaseButton.SetAppThemeColor(Button.BorderColorProperty,
                (Color)resources["BoxBorderColorLight"],
                (Color)resources["BoxBorderColorDark"]);
            increaseButton.Margin = new Thickness(-10, 0, 0, 5);
            increaseButton.HeightRequest = 30;
            increaseButton.WidthRequest = 35;
            Grid.SetRow(increaseButton, 0);
            Grid.SetRowSpan(increaseButton, 2);
            increaseButton.Text = "+";
            increaseButton.HorizontalOptions = LayoutOptions.End;
            increaseButton.CornerRadius = 0;
            increaseButton.Background = new SolidColorBrush(Color.Transparent);
            increaseButton.BackgroundColor = Color.Transparent;
            increaseButton.Padding = new Thickness(0);
            increaseButton.FontFamily = (string)resources["Montserrat"];
            increaseButton.FontSize = 25;
            increaseButton.CharacterSpacing = 0;
            increaseButton.VerticalOptions = LayoutOptions.End;
            TouchEffect.SetAnimationDuration(increaseButton, 120);
            TouchEffect.SetAnimationEasing(increaseButton, Easing.CubicInOut);
            increaseButton.TextColor = accentColor;
            TouchEffect.SetHoveredScale(increaseButton, 0.95);
            TouchEffect.SetPressedScale(increaseButton, 0.95);
            increaseButton.SetBinding(TouchEffect.CommandProperty, "IncreaseItemCommand");
            quantityButtons.Children.Add(increaseButton);

            priceStack.Children.Add(quantityButtons);
            itemGrid.Children.Add(priceStack);
            contentStack.Children.Add(itemGrid);

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)resources["BoxBorderColorLight"],
                (Color)resources["BoxBorderColorDark"]);
            contentStack.Children.Add(separator);

            rootGrid.Children.Add(contentStack);
            swipeView.Content = rootGrid;
            Content = swipeView;
        }
    }
}
