// Stand-in for Xamarin.Forms (not the real library): ItemsView, CollectionView, CarouselView and items layouts (one view per item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IItemsLayout : INotifyPropertyChanged
    {
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }
    }

    public class GridItemsLayout : ItemsLayout
    {
        /// <summary>
        /// Span accepts any int in this stub, whereas Xamarin.Forms validates it and rejects values
        /// below 1.
        /// </summary>
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1);

        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation)
        {
            Span = span;
        }

        public int Span
        {
            get => (int)GetValue(SpanProperty);
            set => SetValue(SpanProperty, value);
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).RebuildItems());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        readonly List<View> _itemViews = new List<View>();

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildrenInternal => _itemViews;

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o)
            {
                o.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged n)
            {
                n.CollectionChanged += OnCollectionChanged;
            }
            RebuildItems();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(RebuildItems);
            }
            else
            {
                RebuildItems();
            }
        }

        /// <summary>
        /// Each call drops every item view and creates a fresh view for each item of ItemsSource,
        /// so a single add or remove rebuilds the whole list; Xamarin.Forms instead leaves item
        /// view creation to its platform renderers, which create views as items are shown rather
        /// than holding one per item.
        /// </summary>
        internal void RebuildItems()
        {
            foreach (var v in _itemViews)
            {
                if (v.Parent == this)
                {
                    v.Parent = null;
                }
            }
            _itemViews.Clear();
            var template = ItemTemplate;
            foreach (var item in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                var view = DataTemplate.CreateItemView(template, item, this);
                _itemViews.Add(view);
                view.Parent = this;
            }
            OnItemsRebuilt();
        }

        internal virtual void OnItemsRebuilt()
        {
        }
    }

    public abstract class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateHeaderFooter());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateHeaderFooter());
        public static readonly BindableProperty FooterTemplateProperty = BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(StructuredItemsView), null,
            propertyChanged: (b, o, n) => ((StructuredItemsView)b).UpdateHeaderFooter());
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), LinearItemsLayout.Vertical);

        View _header, _footer;

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public object Footer
        {
            get => GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        public DataTemplate FooterTemplate
        {
            get => (DataTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        public IItemsLayout ItemsLayout
        {
            get => (IItemsLayout)GetValue(ItemsLayoutProperty);
            set => SetValue(ItemsLayoutProperty, value);
        }

        View Make(object value, DataTemplate template, View old)
        {
            if (old != null && old.Parent == this)
            {
                old.Parent = null;
            }
            View v = null;
            if (template != null)
            {
                v = DataTemplate.CreateItemView(template, value, this);
            }
            else if (value is View view)
            {
                v = view;
            }
            else if (value != null)
            {
                v = new Label { Text = value.ToString() };
            }
            if (v != null)
            {
                v.Parent = this;
            }
            return v;
        }

        void UpdateHeaderFooter()
        {
            _header = Make(Header, HeaderTemplate, _header);
            _footer = Make(Footer, FooterTemplate, _footer);
        }

        internal override IEnumerable<Element> LogicalChildrenInternal
            => new Element[] { _header }.Concat(base.LogicalChildrenInternal).Concat(new Element[] { _footer }).Where(e => e != null);
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).SelectionPropertyChanged(o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n }));
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList<object>), typeof(SelectableItemsView), null, BindingMode.OneWay,
            defaultValueCreator: b => new ObservableCollection<object>());
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SelectableItemsView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SelectableItemsView), null);

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public IList<object> SelectedItems
        {
            get => (IList<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public ICommand SelectionChangedCommand
        {
            get => (ICommand)GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        public object SelectionChangedCommandParameter
        {
            get => GetValue(SelectionChangedCommandParameterProperty);
            set => SetValue(SelectionChangedCommandParameterProperty, value);
        }

        /// <summary>
        /// Only the command runs here, and the previous and current lists go unused; Xamarin.Forms
        /// also raises a SelectionChanged event carrying those lists, which this stub does not
        /// declare. Changes made inside SelectedItems reach no handler here, while Xamarin.Forms
        /// reports them as selection changes too.
        /// </summary>
        void SelectionPropertyChanged(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            CommandState.Run(SelectionChangedCommand, SelectionChangedCommandParameter);
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
    }

    public class CollectionView : GroupableItemsView
    {
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(n));

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        void OnPositionChanged(int position)
        {
            var items = Items;
            SetValueCore(CurrentItemProperty, position >= 0 && position < items.Count ? items[position] : null, true, false);
        }

        void OnCurrentItemChanged(object item)
        {
            var index = Items.IndexOf(item);
            if (index >= 0)
            {
                SetValueCore(PositionProperty, index, true, false);
            }
        }

        internal override void OnItemsRebuilt()
        {
            var items = Items;
            if (items.Count > 0 && !items.Contains(CurrentItem))
            {
                OnPositionChanged(Math.Min(Math.Max(Position, 0), items.Count - 1));
            }
        }
    }
}
