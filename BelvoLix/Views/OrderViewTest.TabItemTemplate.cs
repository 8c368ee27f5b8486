/*
 * Builds one category tab for the tab strip as a rounded pill containing a centered name label.
 * Two data triggers on the item's IsSelected switch the pill background and the label color
 * between selected and unselected. Colors follow the light and dark app theme: ThemeBinding
 * creates each as a binding by calling AppThemeBindingExtension with a hand-built service
 * provider. Resource keys are looked up through parentValues and then the application, and a
 * missing key throws.
 */
using System.Collections.Generic;
using System.Reflection;
using BelvoLix.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace BelvoLix.Views
{
    public partial class OrderViewTest : ContentPage
    {
        private sealed partial class TabItemTemplate
        {
            /// <summary>
            /// Reflection handle for Setter.Value. It serves as the target property when a theme
            /// binding's target is a Setter, because a Setter value is not a bindable property.
            /// </summary>
            private static readonly PropertyInfo SetterValueProperty = typeof(Setter).GetRuntimeProperty("Value");

            internal object LoadDataTemplate()
            {
                var categoryLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1
                };
                // The name scope is attached to the root layout and handed to every ThemeBinding
                // call, so the markup extension sees a name scope in its service provider.
                var nameScope = new NameScope();
                NameScope.SetNameScope(categoryLayout, nameScope);

                var tabLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var tabView = new PancakeView();
                tabView.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(10));
                tabView.Padding = new Thickness(0, 2, 0, 2);
                tabView.VerticalOptions = LayoutOptions.Start;

                // This trigger and the one below cover both states of IsSelected. Unselected tabs
                // get a transparent background; selected tabs get the theme's detail color.
                var unselectedBackground = new DataTrigger(typeof(PancakeView))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "False"
                };
                unselectedBackground.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                });
                tabView.Triggers.Add(unselectedBackground);

                var selectedBackground = new DataTrigger(typeof(PancakeView))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                var selectedBackgroundSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
                // The setter's value is a theme binding, not a fixed color, so a selected tab's
                // background follows light and dark mode changes.
                selectedBackgroundSetter.Value = ThemeBinding(selectedBackgroundSetter, SetterValueProperty, "DetailColorLight", "DetailColorDark", nameScope);
                selectedBackground.Setters.Add(selectedBackgroundSetter);
                tabView.Triggers.Add(selectedBackground);

                var categoryGrid = new Grid { Padding = new Thickness(10, 0) };

                var categoryLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = (string)FindResource("MontserratBold"),
                    FontSize = 14,
                    CharacterSpacing = -0.3,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                categoryLabel.SetBinding(Label.TextProperty, new Binding("Category.name"));
                // The label's base color is the same as the unselected trigger color. A label is
                // therefore styled correctly even before IsSelected has a value.
                categoryLabel.SetBinding(Label.TextColorProperty, ThemeBinding(categoryLabel, Label.TextColorProperty, "PrimaryTextColorLight", "PrimaryTextColorDark", nameScope));

                var selectedText = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                var selectedTextSetter = new Setter { Property = Label.TextColorProperty };
                selectedTextSetter.Value = ThemeBinding(selectedTextSetter, SetterValueProperty, "TextColorOnPrimaryLight", "TextColorOnPrimaryDark", nameScope);
                selectedText.Setters.Add(selectedTextSetter);
                categoryLabel.Triggers.Add(selectedText);

                var unselectedText = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "False"
                };
                var unselectedTextSetter = new Setter { Property = Label.TextColorProperty };
                unselectedTextSetter.Value = ThemeBinding(unselectedTextSetter, SetterValueProperty, "PrimaryTextColorLight", "PrimaryTextColorDark", nameScope);
                unselectedText.Setters.Add(unselectedTextSetter);
                categoryLabel.Triggers.Add(unselectedText);

                categoryGrid.Children.Add(categoryLabel);
                tabView.Content = categoryGrid;
                tabLayout.Children.Add(tabView);
                categoryLayout.Children.Add(tabLayout);
                return categoryLayout;
            }

            /// <summary>
            /// Fills the light and dark values from resources and registers an IProvideValueTarget
            /// for the given target, property and name scope. It then asks the extension for its
            /// binding. The target is either a Setter with SetterValueProperty, or a Label with its
            /// bindable TextColorProperty.
            /// </summary>
            private BindingBase ThemeBinding(object target, object targetProperty, string lightKey, string darkKey, INameScope nameScope)
            {
                var themeBinding = new AppThemeBindingExtension
                {
                    Light = FindResource(lightKey),
                    Dark = FindResource(darkKey)
                };
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, targetProperty, nameScope));
                return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(serviceProvider);
            }

            /// <summary>
            /// Searches parentValues in order, checking only VisualElements with resources, then
            /// the application resources. A key found in neither throws KeyNotFoundException.
            /// parentValues must be non-null: TabTemplate sets it to an array holding the page.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
