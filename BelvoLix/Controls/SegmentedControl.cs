/*
 * A horizontally scrolling row of tabs, one for each ItemsSource element, rebuilt whenever
 * ItemsSource or ItemTemplate changes. Each tab wraps the template's content, takes its element as
 * BindingContext, and gets a tap recognizer holding that element and its position. A tap marks the
 * matching MenuCategory as selected, stores the element in ItemSelected and raises
 * SelectedItemChanged.
 */
using System;
using System.Collections;
using System.Linq;
using BelvoLix.Infrastructure;
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public class SegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SegmentedControl), null, propertyChanged: (b, o, n) => ((SegmentedControl)b).Populate());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SegmentedControl), null, propertyChanged: (b, o, n) => ((SegmentedControl)b).Populate());

        /// <summary>
        /// This layout is the only content of the ScrollView set in the constructor, and Populate
        /// refills it.
        /// </summary>
        private readonly StackLayout tabs = new StackLayout { Orientation = StackOrientation.Horizontal };

        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        public SegmentedControl()
        {
            Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = tabs };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public object ItemSelected { get; set; }

        public bool IsTapScrollEventHandled { get; set; } = true;

        void Populate()
        {
            tabs.Children.Clear();
            // Tabs are cleared before this check, so a null source or template shows no tabs.
            if (ItemsSource == null || ItemTemplate == null)
                return;

            var index = 0;
            foreach (var item in ItemsSource)
            {
                // The template's content must be a View, or the cast throws.
                var tab = new SegmentedControlTabItemView { BindingContext = item, Content = (View)ItemTemplate.CreateContent() };
                var tap = new TapGestureRecognizer();
                // A fresh copy is made on each pass, so every tap handler keeps its own position;
                // the third tab reports 2.
                var tabIndex = index++;
                tap.Tapped += (s, e) => Select(item, tabIndex);
                tab.GestureRecognizers.Add(tap);
                tabs.Children.Add(tab);
            }
        }

        void Select(object item, int index)
        {
            // Set to false on every tap; nothing in this class sets it back to true.
            IsTapScrollEventHandled = false;
            // Only MenuCategory elements get IsSelected updated, and OfType skips elements of any
            // other type.
            foreach (var category in ItemsSource.OfType<MenuCategory>())
                category.IsSelected = category == item;
            ItemSelected = item;
            // The index is the tab's position in ItemsSource as it was when Populate last ran.
            SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }
    }

    public class SegmentedControlTabItemView : ContentView
    {
    }
}
