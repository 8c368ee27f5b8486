/*
 * Builds in code the row shown for one menu item in OrderView and resolves the resources that row
 * needs. LoadDataTemplate creates a shadowless frame whose tap runs AddToCartCommand. The frame
 * holds a horizontal row with the item's picture and details on the left and a '+' button, bound
 * to the same command, on the right. The details stack the name, a description, a row of feature
 * badges and the formatted price. Bindings are paths on the item's binding context, and every
 * colour, font, style and converter comes through FindResource, which searches parentValues before
 * the application resources.
 */
namespace BelvoLix.Views {
    using BelvoLix.Renderers;
    using Xamarin.CommunityToolkit.Effects;
    using Xamarin.Forms;
    
    
    public partial class OrderView : ContentPage {
        
        private sealed partial class ItemTemplate {
            
            internal object LoadDataTemplate() {
                Frame frame = new Frame();
                // The border colour follows the app theme: BoxBorderColorLight in light mode and
                // BoxBorderColorDark in dark mode.
                frame.SetAppThemeColor(Frame.BorderColorProperty, (Color)FindResource("BoxBorderColorLight"), (Color)FindResource("BoxBorderColorDark"));
                frame.SetValue(View.MarginProperty, new Thickness(2.0, 2.0, 2.0, 5.0));
                // Both Background and BackgroundColor are set to transparent, so only the themed
                // border shows.
                frame.SetValue(VisualElement.BackgroundProperty, new SolidColorBrush(Color.Transparent));
                frame.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
                frame.SetValue(Frame.HasShadowProperty, false);
                // Thickness(10, 5) means 10 on the left and right and 5 on the top and bottom; the
                // negative margin of the '+' button below is measured against this padding.
                frame.SetValue(Layout.PaddingProperty, new Thickness(10.0, 5.0));
                frame.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                frame.SetValue(Frame.CornerRadiusProperty, 0f);
                // A tap anywhere on the frame runs AddToCartCommand through TouchEffect; OneTime
                // takes the command once, when the context is applied.
                frame.SetBinding(TouchEffect.CommandProperty, new Binding("AddToCartCommand", BindingMode.OneTime));
                frame.SetValue(TouchEffect.AnimationDurationProperty, 120);
                frame.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
                // While pressed, the row shrinks to 95% over 120 ms with cubic easing.
                frame.SetValue(TouchEffect.PressedScaleProperty, 0.95);
                
                // rowLayout puts the item content and the '+' button side by side, and the
                // expanding itemLayout takes the width the button leaves.
                StackLayout rowLayout = new StackLayout();
                rowLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                rowLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                
                StackLayout itemLayout = new StackLayout();
                itemLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                itemLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                
                // The picture container has 10-unit rounded corners and is hidden when
                // notEmptyToVisibleConverter judges ImageUrl empty, so the text then starts at the
                // left edge.
                PancakeView imageView = new PancakeView();
                imageView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(10.0));
                imageView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ImageUrl", converter: (IValueConverter)FindResource("notEmptyToVisibleConverter")));
                // A 3-unit right margin separates the picture from the details.
                imageView.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 3.0, 0.0));
                imageView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                imageView.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                // A height of 80 matches the image inside, so the rounded box fits it exactly.
                imageView.SetValue(VisualElement.HeightRequestProperty, 80.0);
                
                Image image = new Image();
                // The image shows only when ImageUrl is not empty, because that flag controls its
                // container, whatever ImageSource holds.
                image.SetBinding(Image.SourceProperty, new Binding("ImageSource", BindingMode.OneWay));
                // AspectFill in a fixed 80 by 80 box crops non-square pictures instead of
                // letterboxing them.
                image.SetValue(Image.AspectProperty, Aspect.AspectFill);
                image.SetValue(VisualElement.WidthRequestProperty, 80.0);
                image.SetValue(VisualElement.HeightRequestProperty, 80.0);
                imageView.SetValue(ContentView.ContentProperty, image);
                itemLayout.Children.Add(imageView);
                
                StackLayout detailsOuterLayout = new StackLayout();
                // StartAndExpand lets the details take the width between the picture and the
                // button.
                detailsOuterLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                detailsOuterLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                
                // detailsLayout stacks the name, description, badges and price from top to bottom.
                StackLayout detailsLayout = new StackLayout();
                detailsLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                detailsLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                
                Label nameLabel = new Label();
                // OneTime means the name is read once, when the context is applied.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneTime));
                nameLabel.FontFamily = (string)FindResource("MontserratBold");
                nameLabel.SetValue(Label.CharacterSpacingProperty, 0.0);
                nameLabel.Style = (Style)FindResource("BoldSmallPrimaryLabelStyle");
                nameLabel.SetValue(Label.FontSizeProperty, 16.0);
                nameLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // The name wraps to at most two lines and is then cut with an ellipsis.
                nameLabel.SetValue(Label.MaxLinesProperty, 2);
                nameLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                detailsLayout.Children.Add(nameLabel);
                
                Label infoLabel = new Label();
                // This binds in the default mode to the lowercase path info, so unlike the name it
                // follows change notifications; at most three lines are shown.
                infoLabel.SetBinding(Label.TextProperty, new Binding("info"));
                infoLabel.FontFamily = (string)FindResource("Montserrat");
                // A character spacing of -0.3 tightens the small description text.
                infoLabel.SetValue(Label.CharacterSpacingProperty, -0.3);
                infoLabel.Style = (Style)FindResource("SmallSecondaryLabelStyle");
                infoLabel.SetValue(Label.FontSizeProperty, 12.0);
                infoLabel.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 5.0, 0.0));
                infoLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                infoLabel.SetValue(Label.MaxLinesProperty, 3);
                infoLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
                detailsLayout.Children.Add(infoLabel);
                
                StackLayout featureLayout = new StackLayout();
                // The badges sit in one horizontal row that does not wrap, so many flags at once
                // can run past the available width.
                featureLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                featureLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // HasFeature hides the whole badge row at once; when it is false no badge shows,
                // whatever the individual flags are.
                featureLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFeature", BindingMode.OneTime));
                
                // Each badge follows the same pattern: a coloured box with 2-unit rounded corners
                // and white 10-point text, shown by its own OneTime flag, here IsNew.
                PancakeView newBadge = new PancakeView();
                newBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                newBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                newBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(62, 163, 209));
                newBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                newBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNew", BindingMode.OneTime));
                Label newLabel = new Label();
                newLabel.SetValue(Label.TextProperty, "neu");
                newLabel.SetValue(Label.FontSizeProperty, 10.0);
                newLabel.FontFamily = (string)FindResource("Montserrat");
                // The white text is fixed rather than themed, as are the badge backgrounds.
                newLabel.SetValue(Label.TextColorProperty, Color.White);
                newBadge.SetValue(ContentView.ContentProperty, newLabel);
                featureLayout.Children.Add(newBadge);
                
                // The orange badge is shown when IsPopular is true.
                PancakeView popularBadge = new PancakeView();
                popularBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                popularBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                popularBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(237, 168, 73));
                popularBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                popularBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPopular", BindingMode.OneTime));
                Label popularLabel = new Label();
                popularLabel.SetValue(Label.TextProperty, "beliebt");
                popularLabel.SetValue(Label.FontSizeProperty, 10.0);
                popularLabel.FontFamily = (string)FindResource("Montserrat");
                popularLabel.SetValue(Label.TextColorProperty, Color.White);
                popularBadge.SetValue(ContentView.ContentProperty, popularLabel);
                featureLayout.Children.Add(popularBadge);
                
                PancakeView veganBadge = new PancakeView();
                veganBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                veganBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                // The vegan and vegetarian badges use different greens: 140,195,52 here and
                // 32,154,104 below.
                veganBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(140, 195, 52));
                veganBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                veganBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVegan", BindingMode.OneTime));
                Label veganLabel = new Label();
                veganLabel.SetValue(Label.TextProperty, "vegan");
                veganLabel.SetValue(Label.FontSizeProperty, 10.0);
                veganLabel.FontFamily = (string)FindResource("Montserrat");
                veganLabel.SetValue(Label.TextColorProperty, Color.White);
                veganBadge.SetValue(ContentView.ContentProperty, veganLabel);
                featureLayout.Children.Add(veganBadge);
                
                PancakeView vegetarianBadge = new PancakeView();
                vegetarianBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                vegetarianBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                vegetarianBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(32, 154, 104));
                vegetarianBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                vegetarianBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVegetarian", BindingMode.OneTime));
                Label vegetarianLabel = new Label();
                vegetarianLabel.SetValue(Label.TextProperty, "vegetarisch");
                vegetarianLabel.SetValue(Label.FontSizeProperty, 10.0);
                vegetarianLabel.FontFamily = (string)FindResource("Montserrat");
                vegetarianLabel.SetValue(Label.TextColorProperty, Color.White);
                vegetarianBadge.SetValue(ContentView.ContentProperty, vegetarianLabel);
                featureLayout.Children.Add(vegetarianBadge);
                
                PancakeView hotBadge = new PancakeView();
                hotBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                hotBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                // The hot and very hot badges share the same red, 217,54,54, and differ only in
                // their text.
                hotBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(217, 54, 54));
                hotBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                hotBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsHot", BindingMode.OneTime));
                Label hotLabel = new Label();
                hotLabel.SetValue(Label.TextProperty, "scharf");
                hotLabel.SetValue(Label.FontSizeProperty, 10.0);
                hotLabel.FontFamily = (string)FindResource("Montserrat");
                hotLabel.SetValue(Label.TextColorProperty, Color.White);
                hotBadge.SetValue(ContentView.ContentProperty, hotLabel);
                featureLayout.Children.Add(hotBadge);
                
                PancakeView veryHotBadge = new PancakeView();
                veryHotBadge.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(2.0));
                veryHotBadge.SetValue(Layout.PaddingProperty, new Thickness(3.0, 1.0, 3.0, 2.0));
                veryHotBadge.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgb(217, 54, 54));
                veryHotBadge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                // IsHot and IsVeryHot are separate flags, so both badges appear together when both
                // are true.
                veryHotBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVeryHot", BindingMode.OneTime));
                Label veryHotLabel = new Label();
                veryHotLabel.SetValue(Label.TextProperty, "sehr scharf");
                veryHotLabel.SetValue(Label.FontSizeProperty, 10.0);
                veryHotLabel.FontFamily = (string)FindResource("Montserrat");
                veryHotLabel.SetValue(Label.TextColorProperty, Color.White);
                veryHotBadge.SetValue(ContentView.ContentProperty, veryHotLabel);
                featureLayout.Children.Add(veryHotBadge);
                
                detailsLayout.Children.Add(featureLayout);
                
                Label priceLabel = new Label();
                // FormattedPrice is shown as given; no formatting happens here.
                priceLabel.SetBinding(Label.TextProperty, new Binding("FormattedPrice"));
                priceLabel.FontFamily = (string)FindResource("MontserratBold");
                priceLabel.SetValue(Label.FontSizeProperty, 16.0);
                priceLabel.SetValue(Label.CharacterSpacingProperty, 0.0);
                priceLabel.Style = (Style)FindResource("BoldSmallPrimaryLabelStyle");
                priceLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                // The themed detail colour is set on the label itself, which takes precedence over
                // any text colour from BoldSmallPrimaryLabelStyle.
                priceLabel.SetAppThemeColor(Label.TextColorProperty, (Color)FindResource("DetailColorLight"), (Color)FindResource("DetailColorDark"));
                priceLabel.SetValue(Label.MaxLinesProperty, 1);
                priceLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                detailsLayout.Children.Add(priceLabel);
                
                detailsOuterLayout.Children.Add(detailsLayout);
                itemLayout.Children.Add(detailsOuterLayout);
                rowLayout.Children.Add(itemLayout);
                
                // The '+' button is a second tap target for AddToCartCommand, sized 35 wide by 37
                // high.
                Button button = new Button();
                button.SetAppThemeColor(Button.BorderColorProperty, (Color)FindResource("BoxBorderColorLight"), (Color)FindResource("BoxBorderColorDark"));
                button.SetValue(Button.BorderWidthProperty, 1.0);
                button.SetValue(VisualElement.IsVisibleProperty, true);
                // A margin of (0, -5, -5, 0) moves the button 5 up and 5 right: the top value
                // cancels the frame's 5-unit top padding, and the right value leaves 5 of its
                // 10-unit right padding.
                button.Margin = new Thickness(0.0, -5.0, -5.0, 0.0);
                button.SetValue(VisualElement.HeightRequestProperty, 37.0);
                button.SetValue(VisualElement.WidthRequestProperty, 35.0);
                button.SetValue(VisualElement.BackgroundProperty, new SolidColorBrush(Color.Transparent));
                button.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
                button.SetValue(Button.PaddingProperty, new Thickness(0.0));
                button.SetValue(Button.TextProperty, "+");
                button.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                // Square corners and a 1-unit themed border match the frame's border colours.
                button.SetValue(Button.CornerRadiusProperty, 0);
                button.SetValue(Button.TextColorProperty, Color.FromRgb(32, 106, 196));
                button.FontFamily = (string)FindResource("Montserrat");
                // A font size of 25 makes the single '+' glyph fill the small button.
                button.SetValue(Button.FontSizeProperty, 25.0);
                button.SetValue(Button.CharacterSpacingProperty, 0.0);
                button.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                // Like the frame's tap, the command is bound through TouchEffect rather than
                // through Button.Command.
                button.SetBinding(TouchEffect.CommandProperty, new Binding("AddToCartCommand", BindingMode.OneTime));
                rowLayout.Children.Add(button);
                
                // The row becomes the frame's only child, and the frame is the root that the
                // caller receives.
                frame.SetValue(ContentView.ContentProperty, rowLayout);
                return frame;
            }
            
            /// <summary>
            /// Searches parentValues in order and returns the value from the first element resource
            /// dictionary that holds the key, so an earlier entry wins over a later one; it then
            /// tries the application resources and otherwise returns null instead of throwing.
            /// </summary>
            private object FindResource(string key) {
                // parentValues may be null, in which case only the application resources are
                // searched.
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        // Entries that are not VisualElements, or that have no Resources, are
                        // skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                }
                // Application.Current is checked for null, so outside a running app the lookup
                // yields null.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                    return appValue;
                }
                // A null result is harmless for strings, styles and converters, but unboxing it in
                // the Color casts of LoadDataTemplate throws NullReferenceException.
                return null;
            }
        }
    }
}
