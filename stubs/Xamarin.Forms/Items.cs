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
        public static readonly BindableProperty SnapPointsAlignmentProperty = BindableProperty.Create(nameof(SnapPointsAlignment), typeof(SnapPointsAlignment), typeof(ItemsLayout), SnapPointsAlignment.Start);
        public static readonly BindableProperty SnapPointsTypeProperty = BindableProperty.Create(nameof(SnapPointsType), typeof(SnapPointsType), typeof(ItemsLayout), SnapPointsType.None);

        protected ItemsLayout(ItemsLayoutOrientation orientation)
        {
            Orientation = orientation;
        }

        public ItemsLayoutOrientation Orientation { get; }

        public SnapPointsAlignment SnapPointsAlignment
        {
            get => (SnapPointsAlignment)GetValue(SnapPointsAlignmentProperty);
            set => SetValue(SnapPointsAlignmentProperty, value);
        }

        public SnapPointsType SnapPointsType
        {
            get => (SnapPointsType)GetValue(SnapPointsTypeProperty);
            set => SetValue(SnapPointsTypeProperty, value);
        }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly IItemsLayout CarouselVertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout CarouselDefault = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSpacing
        {
            get => (double)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1);
        public static readonly BindableProperty VerticalItemSpacingProperty = BindableProperty.Create(nameof(VerticalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);
        public static readonly BindableProperty HorizontalItemSpacingProperty = BindableProperty.Create(nameof(HorizontalItemSpacing), typeof(double), typeof(GridItemsLayout), 0d);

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

        public double VerticalItemSpacing
        {
            get => (double)GetValue(VerticalItemSpacingProperty);
            set => SetValue(VerticalItemSpacingProperty, value);
        }

        public double HorizontalItemSpacing
        {
            get => (double)GetValue(HorizontalItemSpacingProperty);
            set => SetValue(HorizontalItemSpacingProperty, value);
        }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).RebuildItems());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).RebuildItems());
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.Create(nameof(EmptyViewTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).RebuildItems());
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView), null);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommandParameter), typeof(object), typeof(ItemsView), null);
        public static readonly BindableProperty ItemsUpdatingScrollModeProperty = BindableProperty.Create(nameof(ItemsUpdatingScrollMode), typeof(ItemsUpdatingScrollMode), typeof(ItemsView), ItemsUpdatingScrollMode.KeepItemsInView);

        readonly List<View> _itemViews = new List<View>();
        View _emptyView;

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

        public object EmptyView
        {
            get => GetValue(EmptyViewProperty);
            set => SetValue(EmptyViewProperty, value);
        }

        public DataTemplate EmptyViewTemplate
        {
            get => (DataTemplate)GetValue(EmptyViewTemplateProperty);
            set => SetValue(EmptyViewTemplateProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public int RemainingItemsThreshold
        {
            get => (int)GetValue(RemainingItemsThresholdProperty);
            set => SetValue(RemainingItemsThresholdProperty, value);
        }

        public ICommand RemainingItemsThresholdReachedCommand
        {
            get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty);
            set => SetValue(RemainingItemsThresholdReachedCommandProperty, value);
        }

        public object RemainingItemsThresholdReachedCommandParameter
        {
            get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty);
            set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value);
        }

        public ItemsUpdatingScrollMode ItemsUpdatingScrollMode
        {
            get => (ItemsUpdatingScrollMode)GetValue(ItemsUpdatingScrollModeProperty);
            set => SetValue(ItemsUpdatingScrollModeProperty, value);
        }

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        internal IReadOnlyList<View> ItemViews => _itemViews;

        internal override IEnumerable<Element> LogicalChildrenInternal => _itemViews.Count > 0 || _emptyView == null ? _itemViews : new Element[] { _emptyView };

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
            if (_emptyView != null && _emptyView.Parent == this)
            {
                _emptyView.Parent = null;
            }
            _emptyView = null;
            var template = ItemTemplate;
            foreach (var item in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                var view = DataTemplate.CreateItemView(template, item, this);
                _itemViews.Add(view);
                view.Parent = this;
            }
            if (_itemViews.Count == 0)
            {
                var empty = EmptyViewTemplate != null ? EmptyViewTemplate.CreateContent() as View : EmptyView as View;
                if (empty == null && EmptyView != null)
                {
                    empty = new Label { Text = EmptyView.ToString() };
                }
                if (empty != null)
                {
                    if (EmptyViewTemplate != null)
                    {
                        empty.BindingContext = EmptyView;
                    }
                    _emptyView = empty;
                    empty.Parent = this;
                }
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
        public static readonly BindableProperty ItemSizingStrategyProperty = BindableProperty.Create(nameof(ItemSizingStrategy), typeof(ItemSizingStrategy), typeof(StructuredItemsView), ItemSizingStrategy.MeasureAllItems);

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

        public ItemSizingStrategy ItemSizingStrategy
        {
            get => (ItemSizingStrategy)GetValue(ItemSizingStrategyProperty);
            set => SetValue(ItemSizingStrategyProperty, value);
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

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        internal void SelectItem(object item)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                SetValueCore(SelectedItemProperty, item, true, false);
            }
            else if (SelectionMode == SelectionMode.Multiple)
            {
                var previous = SelectedItems.ToList();
                if (!SelectedItems.Remove(item))
                {
                    SelectedItems.Add(item);
                }
                SelectionPropertyChanged(previous, SelectedItems.ToList());
            }
        }

        void SelectionPropertyChanged(IReadOnlyList<object> previous, IReadOnlyList<object> current)
        {
            CommandState.Run(SelectionChangedCommand, SelectionChangedCommandParameter);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
        }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView), false);
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null);
        public static readonly BindableProperty GroupFooterTemplateProperty = BindableProperty.Create(nameof(GroupFooterTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null);

        public bool IsGrouped
        {
            get => (bool)GetValue(IsGroupedProperty);
            set => SetValue(IsGroupedProperty, value);
        }

        public DataTemplate GroupHeaderTemplate
        {
            get => (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            set => SetValue(GroupHeaderTemplateProperty, value);
        }

        public DataTemplate GroupFooterTemplate
        {
            get => (DataTemplate)GetValue(GroupFooterTemplateProperty);
            set => SetValue(GroupFooterTemplateProperty, value);
        }
    }

    public class CollectionView : GroupableItemsView
    {
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsScrollAnimatedProperty = BindableProperty.Create(nameof(IsScrollAnimated), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsBounceEnabledProperty = BindableProperty.Create(nameof(IsBounceEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty PeekAreaInsetsProperty = BindableProperty.Create(nameof(PeekAreaInsets), typeof(Thickness), typeof(CarouselView), default(Thickness));
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(LinearItemsLayout), typeof(CarouselView), LinearItemsLayout.CarouselDefault);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnPositionChanged((int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).OnCurrentItemChanged(n));

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        public bool IsSwipeEnabled
        {
            get => (bool)GetValue(IsSwipeEnabledProperty);
            set => SetValue(IsSwipeEnabledProperty, value);
        }

        public bool IsScrollAnimated
        {
            get => (bool)GetValue(IsScrollAnimatedProperty);
            set => SetValue(IsScrollAnimatedProperty, value);
        }

        public bool IsBounceEnabled
        {
            get => (bool)GetValue(IsBounceEnabledProperty);
            set => SetValue(IsBounceEnabledProperty, value);
        }

        public Thickness PeekAreaInsets
        {
            get => (Thickness)GetValue(PeekAreaInsetsProperty);
            set => SetValue(PeekAreaInsetsProperty, value);
        }

        public LinearItemsLayout ItemsLayout
        {
            get => (LinearItemsLayout)GetValue(ItemsLayoutProperty);
            set => SetValue(ItemsLayoutProperty, value);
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
