/*
 * Builds the page in code: a three-row grid holding a bound header, a scrolling area with Items
 * and Infos repeaters, and a footer with the close button.
 */
using BelvoLix.Controls;
using BelvoLix.Renderers;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FLAbstractions = FFImageLoading.Svg.Forms;

namespace BelvoLix.Views
{
    public partial class AllergenViewModalPage : ContentPage
    {
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            Shell.SetTabBarIsVisible(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            Title = "";
            this.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("TabBarBackgroundColorLight"),
                GetResource<Color>("TabBarBackgroundColorDark"));

            var layoutGrid = new Grid();
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header
            var header = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(header, 0);
            header.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("CardColorLight"),
                GetResource<Color>("CardColorDark"));

            var handle = new BoxView
            {
                CornerRadius = new CornerRadius(2.5),
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 4,
                WidthRequest = 40,
                Margin = new Thickness(0, 8, 0, 0)
            };
            header.Children.Add(handle);

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 5, 5, 15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 0, 12, 0)
            };

            lblTitle = new Label
            {
                FontFamily = GetResource<string>("MontserratBold"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lblTitle.SetBinding(Label.TextProperty, "Title");
            lblTitle.SetAppThemeColor(Label.TextColorProperty,
                GetResource<Color>("PrimaryTextColorLight"),
                GetResource<Color>("PrimaryTextColorDark"));
            titleRow.Children.Add(lblTitle);
            header.Children.Add(titleRow);

            lblSubTitle = new Label
            {
                FontFamily = GetResource<string>("Montserrat"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(25, -18, 25, 7)
            };
            lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
            lblSubTitle.SetAppThemeColor(Label.TextColorProperty,
                GetResource<Color>("TertiaryTextColorLight"),
                GetResource<Color>("TertiaryTextColorDark"));
            header.Children.Add(lblSubTitle);

            var headerDivider = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0)
            };
            headerDivider.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("BoxBorderColorLight"),
                GetResource<Color>("BoxBorderColorDark"));
            header.Children.Add(headerDivider);

            layoutGrid.Children.Add(header);

            // Content
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            Grid.SetRow(scrollView, 1);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var itemsRepeater = new Repeater
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(25, 10)
            };
            itemsRepeater.SetBinding(Repeater.ItemsSourceProperty, "Items");
            itemsRepeater.SetValue(Repeater.ItemTemplateProperty,
                new DataTemplate(new AllergenItemTemplate { root = this }.LoadDataTemplate));
            contentStack.Children.Add(itemsRepeater);

            var legendLabel = new Label
            {
                Text = "Legende",
                FontFamily = GetResource<string>("MontserratBold"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(25, 10, 25, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            legendLabel.SetAppThemeColor(Label.TextColorProperty,
                GetResource<Color>("PrimaryTextColorLight"),
                GetResource<Color>("PrimaryTextColorDark"));
            contentStack.Children.Add(legendLabel);

            var infosRepeater = new Repeater
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(25, 0, 25, 10)
            };
            infosRepeater.SetBinding(Repeater.ItemsSourceProperty, "Infos");
            infosRepeater.SetValue(Repeater.ItemTemplateProperty,
                new DataTemplate(new InfoItemTemplate { root = this }.LoadDataTemplate));
            contentStack.Children.Add(infosRepeater);

            scrollView.Content = contentStack;
            layoutGrid.Children.Add(scrollView);

            // Footer
            var footer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = Device.RuntimePlatform == Device.iOS ? 85 : 65
            };
            Grid.SetRow(footer, 2);
            footer.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("CardColorLight"),
                GetResource<Color>("CardColorDark"));

            var footerDivider = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, -7, 0, 0)
            };
            footerDivider.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("BoxBorderColorLight"),
                GetResource<Color>("BoxBorderColorDark"));
            footerDivider.SetValue(ShadowEffect.RadiusProperty, 5d);
            footerDivider.SetAppThemeColor(ShadowEffect.ColorProperty,
                GetResource<Color>("BoxBorderColorLight"),
                GetResource<Color>("BoxBorderColorDark"));
            footer.Children.Add(footerDivider);

            var buttonGrid = new Grid
            {
                Margin = new Thickness(23, 0, 16, 0),
                Padding = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 15, 0, 35)
                    : new Thickness(0, 10, 0, 20)
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var buttonHolder = new Grid
            {
                Margin = new Thickness(-7, 0, 0, 0)
            };
            Grid.SetColumn(buttonHolder, 1);

            btnClose = new PancakeView
            {
                BackgroundColor = Color.FromHex("#206AC4"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 37,
                Margin = new Thickness(0),
                Padding = new Thickness(20, 0)
            };
            btnClose.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(0));
            btnClose.SetValue(TouchEffect.AnimationDurationProperty, 120);
            btnClose.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
            btnClose.SetValue(TouchEffect.HoveredScaleProperty, 0.95);
            btnClose.SetValue(TouchEffect.PressedScaleProperty, 0.95);

            var buttonContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var closeLabel = new FerrisLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0)
            };
            closeLabel.SetValue(FerrisLabel.TextProperty, "SCHLIESSEN");
            buttonContent.Children.Add(closeLabel);
            btnClose.Content = buttonContent;

            buttonHolder.Children.Add(btnClose);
            buttonGrid.Children.Add(buttonHolder);
            footer.Children.Add(buttonGrid);
            layoutGrid.Children.Add(footer);

            Content = layoutGrid;
        }
    }

}
