/*
 * Builds one gallery cell's view tree in code: a full-size image with a rounded title badge pinned
 * to its bottom-right corner. Styling values come from FindResource, which searches the entries of
 * parentValues in order, then the application resources, and throws if the key is absent
 * everywhere.
 */
using System.Collections.Generic;
using BelvoLix.Renderers;
using BelvoLix.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelvoLix.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("CustomViews\\HomeGalleryTemplate.xaml")]
    public partial class HomeGalleryTemplate : ContentView
    {
        private sealed partial class ItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // A fresh name scope keeps names registered inside each templated cell separate
                // from other cells.
                NameScope.SetNameScope(grid, new NameScope());

                var image = new Image();
                // The image's binding context becomes the converted ImageUrl, bound once, so the
                // Source binding on the next line reads Result from the converter's output rather
                // than from the item.
                image.SetBinding(BindableObject.BindingContextProperty, new Binding("ImageUrl", BindingMode.OneTime, (IValueConverter)FindResource("imageConverter")));
                image.SetBinding(Image.SourceProperty, new Binding("Result"));
                image.Aspect = Aspect.AspectFill;
                // The relative source walks up to the nearest ancestor whose binding context is a
                // HomeViewModel, so the tap command comes from the page view model, not the
                // image's own context.
                image.SetBinding(TouchEffect.CommandProperty, new Binding("OpenMenuCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));
                image.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
                grid.Children.Add(image);

                var pancakeView = new PancakeView();
                pancakeView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(10));
                // Picks the light or dark resource according to the current app theme.
                pancakeView.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("PrimaryColorLight"), FindResource("PrimaryColorDark"));
                pancakeView.VerticalOptions = LayoutOptions.End;
                pancakeView.HorizontalOptions = LayoutOptions.End;
                // Insets the badge 25 units from the image's right and bottom edges.
                pancakeView.Margin = new Thickness(0, 0, 25, 25);
                pancakeView.Padding = new Thickness(10, 2);

                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding("TitleClean", BindingMode.OneWay));
                label.FontFamily = (string)FindResource("MontserratSemiBold");
                label.FontSize = 14;
                label.HorizontalOptions = LayoutOptions.CenterAndExpand;
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                label.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("TextColorOnPrimaryLight"), FindResource("TextColorOnPrimaryDark"));
                label.LineBreakMode = LineBreakMode.TailTruncation;

                pancakeView.Content = label;
                grid.Children.Add(pancakeView);
                return grid;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Checking IsResourcesCreated first skips providers that never built a
                    // resource dictionary.
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out var value))
                        return value;
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                        return value;
                }
                // Application-level resources are the last fallback after every entry in
                // parentValues.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
