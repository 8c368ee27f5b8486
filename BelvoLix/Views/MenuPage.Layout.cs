/*
 * Builds the menu page in code as a three-row grid: a back button on top, a scrollable centred
 * list with the logo and menu entries, and a tappable developer logo at the bottom. Commands and
 * visibility bind by path to the page's binding context, and colours, fonts and converters come
 * from the application resources.
 */
using BelvoLix.MaterialDesign;
using BelvoLix.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Each logo's binding context becomes the imageConverter output and its Source reads that
        /// output's Result, so its visibility has to bind through the ancestor MenuPageViewModel
        /// context instead.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetTabBarIsVisible(this, false);
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Resource("PrimaryColorLight"),
                (Color)Resource("PrimaryColorDark"));
            Shell.SetNavBarIsVisible(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header with back button
            var backIcon = new FontImageSource
            {
                FontFamily = (string)Resource("MaterialIcons"),
                Glyph = Icons.ArrowBack,
                Size = 45
            };
            SetOnPrimaryColor(backIcon, FontImageSource.ColorProperty);

            var backButton = new ImageButton
            {
                WidthRequest = 45,
                HeightRequest = 45,
                VerticalOptions = LayoutOptions.Center,
                Background = new SolidColorBrush(Color.Transparent),
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 20, 0, 0)
            };
            TouchEffect.SetAnimationDuration(backButton, 120);
            TouchEffect.SetAnimationEasing(backButton, Easing.CubicInOut);
            TouchEffect.SetHoveredScale(backButton, 0.95);
            TouchEffect.SetPressedScale(backButton, 0.95);
            backButton.SetBinding(TouchEffect.CommandProperty, "BackCommand");
            backButton.Source = backIcon;

            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 0)
            };
            Grid.SetRow(header, 0);
            header.Children.Add(backButton);
            grid.Children.Add(header);

            // Menu entries
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);

            var outerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(outerStack, 1);

            var menuStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(50, 0, 50, 0)
            };

            var logo = new Image();
            logo.SetBinding(BindableObject.BindingContextProperty,
                new Binding("Logo", converter: (IValueConverter)Resource("imageConverter")));
            logo.SetBinding(Image.SourceProperty, "Result");
            logo.HorizontalOptions = LayoutOptions.Start;
            logo.Aspect = Aspect.AspectFit;
            logo.WidthRequest = 250;
            logo.HeightRequest = 125;
            logo.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Logo", converter: (IValueConverter)Resource("notEmptyToVisibleConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MenuPageViewModel))));
            logo.Margin = Device.RuntimePlatform == Device.iOS
                ? new Thickness(0, -120, 0, 30)
                : new Thickness(0, 0, 10, 30);
            menuStack.Children.Add(logo);

            var reservationEntry = CreateMenuEntry(Icons.CalendarToday, "Tisch reservieren", "OpenReservationPageCommand");
            reservationEntry.SetBinding(VisualElement.IsVisibleProperty, "IsReservationEnabled");
            menuStack.Children.Add(reservationEntry);

            menuStack.Children.Add(CreateMenuEntry(Icons.Storefront, "Kontakt", "OpenContactPageCommand"));
            menuStack.Children.Add(CreateMenuEntry(Icons.Policy, "Impressum", "OpenImpressumCommand"));
            menuStack.Children.Add(CreateMenuEntry(Icons.Error, "Datenschutz", "OpenAgbCommand"));

            outerStack.Children.Add(menuStack);
            scrollView.Content = outerStack;
            grid.Children.Add(scrollView);

            // Footer with developer logo
            var footer = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(50, 20)
            };
            Grid.SetRow(footer, 2);
            TouchEffect.SetAnimationEasing(footer, Easing.CubicInOut);
            TouchEffect.SetAnimationDuration(footer, 120);
            TouchEffect.SetHoveredScale(footer, 0.95);
            TouchEffect.SetPressedScale(footer, 0.95);
            footer.SetBinding(TouchEffect.CommandProperty, "OpenDeveloperPageCommand");

            var developerLogo = new Image();
            developerLogo.SetBinding(BindableObject.BindingContextProperty,
                new Binding("DeveloperLogo", converter: (IValueConverter)Resource("imageConverter")));
            developerLogo.SetBinding(Image.SourceProperty, "Result");
            developerLogo.Aspect = Aspect.AspectFill;
            developerLogo.WidthRequest = 192;
            developerLogo.HeightRequest = 40;
            developerLogo.InputTransparent = true;
            developerLogo.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("DeveloperLogo", converter: (IValueConverter)Resource("notEmptyToVisibleConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MenuPageViewModel))));
            footer.Children.Add(developerLogo);
            grid.Children.Add(footer);

            Content = grid;
        }

        /// <summary>
        /// Returns an icon and a transparent button side by side; only the button is bound to
        /// commandPath.
        /// </summary>
        private StackLayout CreateMenuEntry(string glyph, string text, string commandPath)
        {
            var icon = new FontImageSource
            {
                FontFamily = (string)Resource("MaterialIcons"),
                Glyph = glyph,
                Size = 22
            };
            SetOnPrimaryColor(icon, FontImageSource.ColorProperty);

            var image = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 5, 0),
                Source = icon
            };

            var button = new Button
            {
                FontFamily = (string)Resource("MontserratMedium"),
                CornerRadius = 20,
                Text = text,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                TextTransform = TextTransform.Default
            };
            SetOnPrimaryColor(button, Button.TextColorProperty);
            button.BackgroundColor = Color.Transparent;
            button.Background = new SolidColorBrush(Color.Transparent);
            button.BorderWidth = 0;
            button.SetBinding(Button.CommandProperty, commandPath);

            var entry = new StackLayout { Orientation = StackOrientation.Horizontal };
            entry.Children.Add(image);
            entry.Children.Add(button);
            return entry;
        }

        private static void SetOnPrimaryColor(BindableObject target, BindableProperty property)
        {
            target.SetAppThemeColor(property,
                (Color)Resource("TextColorOnPrimaryLight"),
                (Color)Resource("TextColorOnPrimaryDark"));
        }

        private static object Resource(string key)
        {
            // The indexer throws KeyNotFoundException for a key missing from the application
            // resources.
            return Application.Current.Resources[key];
        }
    }
}
