/*
 * Keeps a segmented tab strip in step with a scrolling list of menu categories. On each scroll it
 * finds the group header at or just above the scroll offset and compares its category name with
 * the selected tab. When they differ and the segment's IsTapScrollEventHandled flag is set, it
 * selects the matching tab and scrolls the strip to it. Any exception is swallowed.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoLix.Controls;
using BelvoLix.Infrastructure;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class OrderView : ContentPage
    {
        private async void ScrolledEvent(object sender, ScrolledEventArgs e)
        {
            try
            {
                var children = RepeaterItems.Children;

                //Check any group in the list
                if (children != null && children.Any())
                {
                    // Headers up to 5 units below the offset still count. For example, with
                    // ScrollY 300 and headers at Y 0, 250 and 600, the headers at 0 and 250 pass
                    // the filter and 250 is chosen.
                    double scrollPosition = this.scrollView.ScrollY;

                    //get group between the changed position
                    var groupHeader = children.Where(x => x.Y <= scrollPosition + 5).OrderByDescending(x => x.Y).FirstOrDefault();

                    if (groupHeader != null)
                    {
                        var category = ((MenuCategory)groupHeader.BindingContext).Category?.name;

                        if (!string.IsNullOrWhiteSpace(category))
                        {
                            // The selected item may be a tab view wrapping a MenuCategory or the
                            // MenuCategory itself, so both forms are tried.
                            var tab = (segment.ItemSelected as SegmentedControlTabItemView)?.Content?.BindingContext as MenuCategory ?? segment.ItemSelected as MenuCategory;

                            //Check tab is changed or not
                            if (tab == null || tab.Category?.name != category)
                            {
                                // While the flag is false, mismatches are ignored; it becomes true
                                // once the visible category matches the selected tab.
                                if (segment.IsTapScrollEventHandled)
                                {
                                    var tabSource = (List<MenuCategory>)segment.ItemsSource;
                                    tabSource.ForEach(x => x.IsSelected = false);
                                    var newtab = tabSource.FirstOrDefault(x => x.Category?.name == category);
                                    // The index found in ItemsSource is reused for the tab views,
                                    // so both must be in the same order.
                                    int index = tabSource.IndexOf(newtab);
                                    ScrollView tabScrollView = segment.Content as ScrollView;
                                    StackLayout innerStackLayout = tabScrollView.Content as StackLayout;
                                    segment.ItemSelected = innerStackLayout.Children[index];
                                    newtab.IsSelected = true;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await tabScrollView.ScrollToAsync(innerStackLayout.Children[index], ScrollToPosition.Start, true);
                                    });
                                }
                            }
                            else
                            {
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
