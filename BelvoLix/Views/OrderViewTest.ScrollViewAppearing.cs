/*
 * Keeps the highlighted category tab in step with the menu list's vertical scroll. It finds the
 * panel at the top of the scroll view and reads its category name. If a different tab is
 * highlighted, it moves the selection and scrolls the tab strip to the matching tab. This only
 * happens while the segment's flag is true, and the flag is set back to true once the scroll
 * reaches the highlighted category.
 */
using BelvoLix.Controls;
using BelvoLix.Infrastructure;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.Essentials;

namespace BelvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderViewTest : ContentPage
    {
        async void ScrollViewAppearing()
        {
            try
            {
                System.Collections.Generic.IList<View> panelItems = RepeaterItems.Children;
                if (panelItems != null && panelItems.Any())
                {
                    var scrollPosition = scrollView.ScrollY;
                    // Picks the lowest panel whose top is at or above the scroll offset plus a
                    // 5-unit tolerance; e.g. panels at Y 0, 400 and 900 with ScrollY 398 give a
                    // limit of 403, so the panel at 400 wins.
                    View targetPanel = panelItems.Where(x => x.Y <= scrollPosition + 5).OrderByDescending(x => x.Y).FirstOrDefault();
                    if (targetPanel != null)
                    {
                        var category = ((MenuCategory)targetPanel.BindingContext).Category?.name;
                        if (!string.IsNullOrWhiteSpace(category))
                        {
                            // The selected item may be a tab view wrapping a MenuCategory or the
                            // MenuCategory itself, so both shapes are tried.
                            var currentlyHighlisted = (segment.ItemSelected as SegmentedControlTabItemView)?.Content?.BindingContext as MenuCategory ?? segment.ItemSelected as MenuCategory;
                            if (currentlyHighlisted == null || currentlyHighlisted.Category?.name != category)
                            {
                                if (segment.IsTapScrollEventHandled)
                                {
                                    var collection = segment.ItemsSource as List<MenuCategory>;
                                    // Clearing every flag first means only the matched category is
                                    // left selected.
                                    collection.ForEach(x => x.IsSelected = false);
                                    var target = collection.FirstOrDefault(x => x.Category?.name == category);
                                    // This index is reused for the tab views, so the tab
                                    // StackLayout's children must be in the same order as
                                    // ItemsSource.
                                    int index = collection.IndexOf(target);
                                    var tabScrollView = segment.Content as ScrollView;
                                    var innerStackLayout = tabScrollView.Content as StackLayout;
                                    segment.ItemSelected = innerStackLayout.Children[index];
                                    target.IsSelected = true;

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // Scrolling is animated only on iOS.
                                        await tabScrollView.ScrollToAsync(innerStackLayout.Children[index], ScrollToPosition.Start, DeviceInfo.Platform == DevicePlatform.iOS);
                                    });
                                }
                            }
                            else
                            {
                                // Reached when the scroll lands on the already highlighted
                                // category, which turns syncing back on for later scrolls.
                                segment.IsTapScrollEventHandled = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
