/*
 * Builds the home screen in code as a four-row grid: a status bar, an order-status strip bound to
 * CurrentState.CurrentOrder, a scrollable gallery of banners, special items and extra items, an
 * order button, and a privacy overlay.
 */
using BelvoLix.Controls;
using BelvoLix.Infrastructure;
using BelvoLix.MaterialDesign;
using BelvoLix.Renderers;
using BelvoLix.ViewModels;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelvoLix.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeGalleryTemplate : ContentView
    {
        private PancakeView statusView;
        private PancakeView orderButton;
        private StackLayout privacy;

        public HomeGalleryTemplate()
        {
            InitializeComponent();
        }

        private static object Resource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The scroll view spans rows 2 and 3 with a 67 bottom margin, so its content ends above
        /// the order button. The privacy overlay is added last, so it covers all four rows.
        /// </summary>
        private void InitializeComponent()
        {
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(44) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(70) }
                }
            };

            // Opening status bar
            var statusBar = new PancakeView
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 44,
                Padding = new Thickness(10, 0)
            };
            Grid.SetRow(statusBar, 0);
            statusBar.SetValue(PancakeView.BackgroundGradientAngleProperty, 180);
            statusBar.SetBinding(PancakeView.BackgroundGradientEndColorProperty, "StatusBackgroundGradientEndColor");
            statusBar.SetBinding(PancakeView.BackgroundGradientStartColorProperty, "StatusBackgroundGradientStartColor");
            statusBar.SetBinding(PancakeView.BorderColorProperty, "StatusBackgroundGradientStartColor");

            var statusBarContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var statusIconSource = new FontImageSource { Size = 26 };
            statusIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialIcons");
            statusIconSource.SetBinding(FontImageSource.GlyphProperty, "StatusIcon");
            statusIconSource.SetBinding(FontImageSource.ColorProperty, "StatusTextColor");
            var statusIcon = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = statusIconSource
            };
            statusBarContent.Children.Add(statusIcon);

            var currentStatusLabel = new Label
            {
                CharacterSpacing = -0.3,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = (string)Resource("MontserratBold"),
                HorizontalOptions = LayoutOptions.End,
                FontSize = 14
            };
            currentStatusLabel.SetBinding(Label.TextProperty, "CurrentStatusText");
            currentStatusLabel.SetBinding(Label.TextColorProperty, "StatusTextColor");
            statusBarContent.Children.Add(currentStatusLabel);

            var openingTimesLabel = new Label
            {
                CharacterSpacing = -0.4,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 12,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = (string)Resource("MontserratSemiBold"),
                HorizontalOptions = LayoutOptions.End
            };
            openingTimesLabel.SetBinding(Label.TextProperty, "OpeningTimesFormatted");
            openingTimesLabel.SetBinding(Label.TextColorProperty, "StatusTextColor");
            statusBarContent.Children.Add(openingTimesLabel);

            statusBar.Content = statusBarContent;
            layout.Children.Add(statusBar);

            // Current order status
            statusView = new PancakeView
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, -7, 0, 0),
                Padding = new Thickness(10, 0)
            };
            Grid.SetRow(statusView, 1);
            statusView.SetValue(PancakeView.BackgroundGradientAngleProperty, 180);
            statusView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: CurrentState.CurrentOrder));
            statusView.SetValue(PancakeView.BackgroundGradientEndColorProperty, Color.FromHex("#206AC4"));
            statusView.SetValue(PancakeView.BackgroundGradientStartColorProperty, Color.FromHex("#1558AA"));
            statusView.SetValue(TouchEffect.AnimationDurationProperty, 120);
            statusView.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
            statusView.SetValue(TouchEffect.HoveredOpacityProperty, 0.9);
            statusView.SetValue(TouchEffect.PressedOpacityProperty, 0.8);
            statusView.SetBinding(TouchEffect.CommandProperty, new Binding(".", source: CurrentState.OpenOrderStatusCommand));

            var orderStatusContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 5, 0, 11)
            };

            var orderIconSource = new FontImageSource
            {
                Glyph = Icons.ShoppingBag,
                Size = 26,
                Color = Color.White
            };
            orderIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "MaterialIcons");
            var orderIcon = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = orderIconSource
            };
            orderStatusContent.Children.Add(orderIcon);

            var orderTexts = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(7, 2, 0, 2),
                Spacing = 0
            };

            var orderSubTitleLabel = new Label
            {
                CharacterSpacing = -0.3,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.White,
                FontFamily = (string)Resource("MontserratBold"),
                FontSize = 13,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            orderSubTitleLabel.SetBinding(Label.TextProperty, new Binding("SubTitle", source: CurrentState.CurrentOrder));
            orderTexts.Children.Add(orderSubTitleLabel);

            var orderTitleLabel = new Label
            {
                CharacterSpacing = -0.4,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.White,
                FontFamily = (string)Resource("Montserrat"),
                FontSize = 11,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            orderTitleLabel.SetBinding(Label.TextProperty, new Binding("Title", source: CurrentState.CurrentOrder));
            orderTexts.Children.Add(orderTitleLabel);

            orderStatusContent.Children.Add(orderTexts);
            statusView.Content = orderStatusContent;
            layout.Children.Add(statusView);

            // Scrollable gallery
            var scrollView = new ScrollView
            {
                Padding = new Thickness(10),
                Margin = new Thickness(0, -13, 0, 67)
            };
            Grid.SetRow(scrollView, 2);
            Grid.SetRowSpan(scrollView, 2);

            var galleryContent = new StackLayout { Spacing = 10 };

            var bannerFrame = new PancakeView { Margin = new Thickness(0, 6, 0, 0) };
            bannerFrame.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(20, 20, 20, 20));

            var bannerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(90) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(90) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(90) }
                },
                HeightRequest = 150
            };

            var bannerCarousel = new CarouselViewControl { Margin = new Thickness(0, 0, 0, 0) };
            bannerCarousel.SetBinding(CarouselViewControl.ItemsSourceProperty, "Banners");
            Grid.SetRowSpan(bannerCarousel, 3);
            Grid.SetColumnSpan(bannerCarousel, 3);
            bannerCarousel.SetValue(CarouselViewControl.AutoplayIntervalProperty, 0);
            bannerCarousel.SetValue(CarouselViewControl.ShowIndicatorsProperty, true);
            bannerCarousel.SetValue(CarouselViewControl.InfiniteScrollingProperty, false);
            bannerCarousel.SetAppThemeColor(CarouselViewControl.IndicatorsTintColorProperty,
                (Color)Resource("PrimaryColorLight"), (Color)Resource("PrimaryColorDark"));

            var bannerTemplateLoader = new BannerTemplate { root = this };
            var bannerTemplate = new DataTemplate(bannerTemplateLoader.LoadDataTemplate);
            bannerTemplateLoader.parentValues = new object[] { bannerTemplate, bannerCarousel, bannerGrid, bannerFrame, galleryContent, scrollView, layout, this };
            bannerCarousel.SetValue(CarouselViewControl.ItemTemplateProperty, bannerTemplate);

            bannerGrid.Children.Add(bannerCarousel);
            bannerFrame.Content = bannerGrid;
            galleryContent.Children.Add(bannerFrame);

            // Special items
            var specialItemsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0)
            };
            specialItemsHeader.SetBinding(VisualElement.IsVisibleProperty, "HasSpecialItemsVisible");

            var specialItemsTitle = new Label
            {
                Style = (Style)Resource("BoldMediumSecondaryLabelStyle"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = (string)Resource("MontserratSemiBold"),
                CharacterSpacing = -0.3,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center
            };
            specialItemsTitle.SetBinding(Label.TextProperty, "SpecialItemsTitle");
            specialItemsHeader.Children.Add(specialItemsTitle);

            var specialItemsMenuLink = new Label
            {
                Text = "zum Menü",
                TextDecorations = TextDecorations.Underline,
                FontFamily = (string)Resource("Montserrat"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            specialItemsMenuLink.SetAppThemeColor(Label.TextColorProperty,
                (Color)Resource("PrimaryColorLight"), (Color)Resource("PrimaryColorDark"));
            specialItemsMenuLink.SetBinding(TouchEffect.CommandProperty, "OpenMenuCommand");
            specialItemsHeader.Children.Add(specialItemsMenuLink);

            galleryContent.Children.Add(specialItemsHeader);

            var specialItemsView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                HeightRequest = 250,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            };
            specialItemsView.SetBinding(ItemsView.ItemsSourceProperty, "SpecialItems");
            specialItemsView.SetBinding(VisualElement.IsVisibleProperty, "HasSpecialItemsVisible");

            var specialItemTemplateLoader = new SpecialItemTemplate { root = this };
            var specialItemTemplate = new DataTemplate(specialItemTemplateLoader.LoadDataTemplate);
            specialItemTemplateLoader.parentValues = new object[] { specialItemTemplate, specialItemsView, galleryContent, scrollView, layout, this };
            specialItemsView.ItemTemplate = specialItemTemplate;

            galleryContent.Children.Add(specialItemsView);

            // Extra items
            var extraItemsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0)
            };
            extraItemsHeader.SetBinding(VisualElement.IsVisibleProperty, "HasExtraItemsVisible");

            var extraItemsTitle = new Label
            {
                Style = (Style)Resource("BoldMediumSecondaryLabelStyle"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = (string)Resource("MontserratSemiBold"),
                CharacterSpacing = -0.3,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center
            };
            extraItemsTitle.SetBinding(Label.TextProperty, "ExtraItemsTitle");
            extraItemsHeader.Children.Add(extraItemsTitle);

            var extraItemsMenuLink = new Label
            {
                Text = "zum Menü",
                TextDecorations = TextDecorations.Underline,
                FontFamily = (string)Resource("Montserrat"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            extraItemsMenuLink.SetAppThemeColor(Label.TextColorProperty,
                (Color)Resource("PrimaryColorLight"), (Color)Resource("PrimaryColorDark"));
            extraItemsMenuLink.SetBinding(TouchEffect.CommandProperty, "OpenMenuCommand");
            extraItemsHeader.Children.Add(extraItemsMenuLink);

            galleryContent.Children.Add(extraItemsHeader);

            var extraItemsView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                HeightRequest = 250,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            };
            extraItemsView.SetBinding(ItemsView.ItemsSourceProperty, "ExtraItems");
            extraItemsView.SetBinding(VisualElement.IsVisibleProperty, "HasExtraItemsVisible");

            var extraItemTemplateLoader = new ExtraItemTemplate { root = this };
            var extraItemTemplate = new DataTemplate(extraItemTemplateLoader.LoadDataTemplate);
            extraItemTemplateLoader.parentValues = new object[] { extraItemTemplate, extraItemsView, galleryContent, scrollView, layout, this };
            extraItemsView.ItemTemplate = extraItemTemplate;

            galleryContent.Children.Add(extraItemsView);

            scrollView.Content = galleryContent;
            layout.Children.Add(scrollView);

            // Order button
            orderButton = new PancakeView
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };
            orderButton.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(25, 25, 0, 0));
            orderButton.SetValue(PancakeView.BackgroundGradientAngleProperty, 180);
            orderButton.SetValue(PancakeView.BackgroundGradientEndColorProperty, Color.FromHex("#26DA77"));
            orderButton.SetValue(PancakeView.BackgroundGradientStartColorProperty, Color.FromHex("#21A45C"));
            orderButton.SetValue(PancakeView.BorderColorProperty, Color.FromHex("#21A45C"));
            Grid.SetRow(orderButton, 3);
            orderButton.SetBinding(TouchEffect.CommandProperty, new Binding("OpenMenuCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));
            orderButton.SetBinding(TouchEffect.CommandParameterProperty, ".");

            var orderButtonContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var cartAnimation = new LottieWebView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(-10, 4, 0, -25),
                WidthRequest = 60,
                HeightRequest = 60
            };
            cartAnimation.SetValue(LottieWebView.AnimationProperty, "cartbag");
            cartAnimation.SetValue(LottieWebView.LoopProperty, true);
            orderButtonContent.Children.Add(cartAnimation);

            var orderNowLabel = new Label
            {
                Text = "JETZT BESTELLEN",
                CharacterSpacing = -0.3,
                Margin = new Thickness(-15, 0, 15, 0),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = (string)Resource("MontserratBold"),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 20
            };
            orderNowLabel.SetValue(ShadowEffect.ColorProperty, Color.Black);
            orderNowLabel.SetValue(ShadowEffect.RadiusProperty, 3d);
            orderButtonContent.Children.Add(orderNowLabel);

            orderButton.Content = orderButtonContent;
            layout.Children.Add(orderButton);

            // Privacy overlay
            privacy = new StackLayout
            {
                Background = new SolidColorBrush(Color.FromHex("#99333333")),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(25, 70)
            };
            Grid.SetRow(privacy, 0);
            Grid.SetRowSpan(privacy, 4);
            privacy.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPrivacyVisible",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));

            var privacyView = new PrivacyView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            privacy.Children.Add(privacyView);
            layout.Children.Add(privacy);

            Content = layout;
        }
    }
}
