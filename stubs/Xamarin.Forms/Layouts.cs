// Stand-in for Xamarin.Forms (not the real library): layouts (StackLayout, Grid, FlexLayout, AbsoluteLayout, ContentView, Frame, ScrollView) and BindableLayout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ObservedCollection<T> _children;

        protected Layout()
        {
            _children = new ObservedCollection<T>(v => { v.Parent = this; OnAdded(v); }, v => { if (v.Parent == this) v.Parent = null; OnRemoved(v); });
        }

        public IList<T> Children => _children;

        internal override IEnumerable<Element> LogicalChildrenInternal => _children;

        protected virtual void OnAdded(T view)
        {
        }

        protected virtual void OnRemoved(T view)
        {
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }
    }

    public interface IDefinition
    {
        event EventHandler SizeChanged;
    }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((RowDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));

        public RowDefinition()
        {
        }

        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public GridLength Height
        {
            get => (GridLength)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public event EventHandler SizeChanged;
    }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((ColumnDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));

        public ColumnDefinition()
        {
        }

        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public GridLength Width
        {
            get => (GridLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public event EventHandler SizeChanged;
    }

    public class DefinitionCollection<T> : System.Collections.ObjectModel.Collection<T> where T : IDefinition
    {
        internal DefinitionCollection()
        {
        }
    }

    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());

        GridList _gridChildren;

        public new IGridList<View> Children => _gridChildren ?? (_gridChildren = new GridList(base.Children));

        public RowDefinitionCollection RowDefinitions
        {
            get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty);
            set => SetValue(RowDefinitionsProperty, value);
        }

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty);
            set => SetValue(ColumnDefinitionsProperty, value);
        }

        public double RowSpacing
        {
            get => (double)GetValue(RowSpacingProperty);
            set => SetValue(RowSpacingProperty, value);
        }

        public double ColumnSpacing
        {
            get => (double)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(IEnumerable<View> views);
            void AddHorizontal(View view);
            void AddVertical(IEnumerable<View> views);
            void AddVertical(View view);
        }

        sealed class GridList : IGridList<View>
        {
            readonly IList<View> _list;

            public GridList(IList<View> list)
            {
                _list = list;
            }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                _list.Add(view);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                // Spans are clamped to at least 1, and negative positions pass through unchecked;
                // Xamarin.Forms throws ArgumentOutOfRangeException when left or top is negative or
                // when right or bottom is not greater than left or top. For example, Add(view, 2,
                // 2, 0, 1) here places the view at column 2 with span 1 instead of throwing.
                SetColumnSpan(view, Math.Max(1, right - left));
                SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view, left, top);
            }

            public void AddHorizontal(IEnumerable<View> views)
            {
                foreach (var v in views.ToList())
                {
                    AddHorizontal(v);
                }
            }

            public void AddHorizontal(View view) => Add(view, _list.Count == 0 ? 0 : _list.Max(v => GetColumn(v) + GetColumnSpan(v)), 0);

            public void AddVertical(IEnumerable<View> views)
            {
                foreach (var v in views.ToList())
                {
                    AddVertical(v);
                }
            }

            public void AddVertical(View view) => Add(view, 0, _list.Count == 0 ? 0 : _list.Max(v => GetRow(v) + GetRowSpan(v)));

            public View this[int index]
            {
                get => _list[index];
                set => _list[index] = value;
            }

            public int Count => _list.Count;
            public bool IsReadOnly => false;
            public void Add(View item) => _list.Add(item);
            public void Clear() => _list.Clear();
            public bool Contains(View item) => _list.Contains(item);
            public void CopyTo(View[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);
            public IEnumerator<View> GetEnumerator() => _list.GetEnumerator();
            public int IndexOf(View item) => _list.IndexOf(item);
            public void Insert(int index, View item) => _list.Insert(index, item);
            public bool Remove(View item) => _list.Remove(item);
            public void RemoveAt(int index) => _list.RemoveAt(index);
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty WrapProperty = BindableProperty.Create(nameof(Wrap), typeof(FlexWrap), typeof(FlexLayout), FlexWrap.NoWrap);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(FlexPosition), typeof(FlexLayout), FlexPosition.Relative);
        public static readonly BindableProperty OrderProperty = BindableProperty.CreateAttached("Order", typeof(int), typeof(FlexLayout), 0);

        public FlexWrap Wrap
        {
            get => (FlexWrap)GetValue(WrapProperty);
            set => SetValue(WrapProperty, value);
        }

        public FlexPosition Position
        {
            get => (FlexPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, AutoSize, AutoSize));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
    }

    public class TemplatedView : Layout
    {
    }

    [ContentProperty("Content")]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => SetChild((Element)b, o, n));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildrenInternal => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        internal static void SetChild(Element owner, object oldValue, object newValue)
        {
            if (oldValue is Element o && o.Parent == owner)
            {
                o.Parent = null;
            }
            if (newValue is Element n)
            {
                n.Parent = owner;
            }
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => ContentView.SetChild((Element)b, o, n));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        static readonly BindablePropertyKey ScrollXPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollX), typeof(double), typeof(ScrollView), 0d);
        static readonly BindablePropertyKey ScrollYPropertyKey = BindableProperty.CreateReadOnly(nameof(ScrollY), typeof(double), typeof(ScrollView), 0d);
        public static readonly BindableProperty ScrollXProperty = ScrollXPropertyKey.BindableProperty;
        public static readonly BindableProperty ScrollYProperty = ScrollYPropertyKey.BindableProperty;

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public ScrollOrientation Orientation
        {
            get => (ScrollOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double ScrollX => (double)GetValue(ScrollXProperty);
        public double ScrollY => (double)GetValue(ScrollYProperty);

        internal override IEnumerable<Element> LogicalChildrenInternal => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>
        /// The position and animated arguments are ignored, and the returned task is already
        /// complete, while Xamarin.Forms asks the platform to scroll and completes when it is done.
        /// The offset is the sum of X and Y of each VisualElement from element up to this
        /// ScrollView. An element outside this ScrollView is summed up to the root rather than
        /// rejected with ArgumentException as in Xamarin.Forms. Horizontal keeps ScrollY, Vertical
        /// and Neither keep ScrollX, and Both sets both.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            double x = 0, y = 0;
            for (var e = element; e != null && e != this; e = e.Parent)
            {
                if (e is VisualElement v)
                {
                    x += v.X;
                    y += v.Y;
                }
            }
            var o = Orientation;
            ScrolledTo = element;
            SetScrolledPosition(o == ScrollOrientation.Horizontal || o == ScrollOrientation.Both ? x : ScrollX, o == ScrollOrientation.Horizontal ? ScrollY : y);
            return Task.CompletedTask;
        }

        internal Element ScrolledTo { get; private set; }

        internal void SetScrolledPosition(double x, double y)
        {
            SetValue(ScrollXPropertyKey, x);
            SetValue(ScrollYPropertyKey, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(Layout<View>), null,
            propertyChanged: (b, o, n) => SourceChanged(b, (IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(Layout<View>), null, propertyChanged: (b, o, n) => Fill(b));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Layout<View>), null, propertyChanged: (b, o, n) => Fill(b));
        static readonly ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler> Handlers = new ConditionalWeakTable<BindableObject, NotifyCollectionChangedEventHandler>();

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);

        static void SourceChanged(BindableObject b, IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o && Handlers.TryGetValue(b, out var h))
            {
                o.CollectionChanged -= h;
                Handlers.Remove(b);
            }
            if (newValue is INotifyCollectionChanged n)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) =>
                {
                    if (Device.IsInvokeRequired)
                    {
                        Device.BeginInvokeOnMainThread(() => Fill(b));
                    }
                    else
                    {
                        Fill(b);
                    }
                };
                Handlers.Add(b, handler);
                n.CollectionChanged += handler;
            }
            Fill(b);
        }

        /// <summary>
        /// Every source change clears all children and adds a fresh view per item, so one insert
        /// rebuilds the whole layout; Xamarin.Forms applies collection changes item by item and can
        /// show an EmptyView, which has no counterpart here.
        /// </summary>
        static void Fill(BindableObject b)
        {
            if (!(b is Layout<View> layout))
            {
                return;
            }
            var source = GetItemsSource(b);
            layout.Children.Clear();
            if (source == null)
            {
                return;
            }
            var template = GetItemTemplate(b) ?? GetItemTemplateSelector(b);
            foreach (var item in source.Cast<object>().ToList())
            {
                layout.Children.Add(DataTemplate.CreateItemView(template, item, layout));
            }
        }
    }
}
