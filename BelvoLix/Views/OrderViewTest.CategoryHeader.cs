/*
 * Builds in code the view for one menu category. It stacks a top-rounded image card, an info card
 * with the category name, an optional info line and an allergen icon, and a slot for the
 * category's items. Every value comes from bindings on the item's binding context. Fonts, styles,
 * theme colors and converters are looked up through FindResource, which checks the page's
 * resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;

using BelvoLix.MaterialDesign;
using BelvoLix.Renderers;

using Plugin.Badge.Abstractions;

namespace BelvoLix.Views
{
	public partial class OrderViewTest : ContentPage
	{
		private View CreateCategoryHeaderView()
		{
			var stack = new StackLayout
			{
				StyleId = "stack",
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 0),
				Padding = new Thickness(0, 10, 0, 10)
			};

			// Only the top corners are rounded (12), so the image card joins the square-cornered
			// info card below it. Visibility is bound OneTime, so later changes to
			// ShowCategoryImage are not applied.
			var imageCard = new PancakeView
			{
				HeightRequest = 80,
				Margin = new Thickness(7, 0, 9, 0)
			};
			imageCard.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(12, 12, 0, 0));
			imageCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCategoryImage", BindingMode.OneTime));
			imageCard.SetOnAppTheme(VisualElement.BackgroundColorProperty, FindResource("CardColorLight"), FindResource("CardColorDark"));

			var categoryImage = new Image
			{
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(0, 0, 0, 0),
				HeightRequest = 80
			};
			// Two-step binding: the converter turns Category.ImageUrl into an object that becomes
			// the image's BindingContext, and Source then binds to that object's Result. The step
			// is OneTime, so a later ImageUrl change does not reload the image.
			categoryImage.SetBinding(BindableObject.BindingContextProperty,
				new Binding("Category.ImageUrl", BindingMode.OneTime, (IValueConverter)FindResource("imageConverter")));
			categoryImage.SetBinding(Image.SourceProperty, new Binding("Result"));
			imageCard.Content = categoryImage;
			stack.Children.Add(imageCard);

			// The negative top margin of 7 pulls the info card up against the image card.
			var infoCard = new PancakeView
			{
				Margin = new Thickness(7, -7, 9, 0),
				Padding = new Thickness(10, 7, 10, 7)
			};
			infoCard.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(0));
			infoCard.SetOnAppTheme(VisualElement.BackgroundColorProperty, FindResource("BoxBorderColorLight"), FindResource("CardColorDark"));

			var infoRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			var textStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};

			var nameLabel = new Label
			{
				FontFamily = (string)FindResource("MontserratBold"),
				FontSize = 16,
				Style = (Style)FindResource("BoldMediumPrimaryLabelStyle"),
				VerticalTextAlignment = TextAlignment.Start
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Category.name"));
			textStack.Children.Add(nameLabel);

			var infoLabel = new Label
			{
				FontFamily = (string)FindResource("Montserrat"),
				FontSize = 12,
				Style = (Style)FindResource("PrimaryLabelStyle"),
				VerticalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(0, -3, 0, 0)
			};
			infoLabel.SetBinding(Label.TextProperty, new Binding("Category.info"));
			// The info line is hidden when Category.info is empty, judged once when the view is
			// bound.
			infoLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("Category.info", BindingMode.OneTime, (IValueConverter)FindResource("notEmptyToVisibleConverter")));
			textStack.Children.Add(infoLabel);

			infoRow.Children.Add(textStack);

			var allergensIcon = new Image
			{
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				Opacity = 0.45,
				InputTransparent = false
			};
			// Tapping the icon runs the item's ShowAllergensCommand through TouchEffect, which is
			// why the icon is not input-transparent.
			allergensIcon.SetBinding(TouchEffect.CommandProperty, new Binding("ShowAllergensCommand"));

			var allergensGlyph = new FontImageSource
			{
				FontFamily = (string)FindResource("MaterialIcons"),
				Glyph = Icons.Info,
				Size = 15
			};
			allergensGlyph.SetOnAppTheme(FontImageSource.ColorProperty, FindResource("TertiaryTextColorLight"), FindResource("TertiaryTextColorDark"));
			allergensIcon.Source = allergensGlyph;

			infoRow.Children.Add(allergensIcon);
			infoCard.Content = infoRow;
			stack.Children.Add(infoCard);

			var itemsContent = new ContentView();
			// The item's ItemsView is placed below the header, so the category's items render
			// inside the same stack.
			itemsContent.SetBinding(ContentView.ContentProperty, new Binding("ItemsView"));
			stack.Children.Add(itemsContent);

			return stack;
		}

		/// <summary>
		/// Checks the page resources first, then the application resources. Unlike
		/// TabItemTemplate.FindResource, a missing key returns null instead of throwing, so the
		/// casts above yield null and the control keeps its default for that value.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;

			return null;
		}
	}
}
