// Stand-in for Xamarin.Forms (not the real library): Element tree, VisualElement, View, gestures, effects, event args.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal class ObservedCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> _added;
        readonly Action<T> _removed;

        public ObservedCollection(Action<T> added, Action<T> removed)
        {
            _added = added;
            _removed = removed;
        }

        public static ObservedCollection<T> Parented(Element owner) => new ObservedCollection<T>(
            i => { if (i is Element e) e.Parent = owner; },
            i => { if (i is Element e && e.Parent == owner) e.Parent = null; });

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _added?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _removed?.Invoke(item);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            _removed?.Invoke(old);
            _added?.Invoke(item);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var i in old)
            {
                _removed?.Invoke(i);
            }
        }
    }

    public abstract class Element : BindableObject
    {
        internal readonly List<Element> ChildrenInternal = new List<Element>();
        Element _parent;
        string _styleId;
        IList<Effect> _effects;

        public string StyleId
        {
            get => _styleId;
            set { _styleId = value; OnPropertyChanged(); }
        }

        public Guid Id { get; } = Guid.NewGuid();

        public IList<Effect> Effects => _effects ?? (_effects = new ObservedCollection<Effect>(e => e.Attach(this), e => e.Detach()));

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                {
                    return;
                }
                OnPropertyChanging();
                var old = _parent;
                if (old != null)
                {
                    var index = old.ChildrenInternal.IndexOf(this);
                    old.ChildrenInternal.Remove(this);
                }
                _parent = value;
                if (value != null)
                {
                    value.ChildrenInternal.Add(this);
                    SetInheritedBindingContext(this, value.BindingContext);
                }
                ReapplyDynamicTree(this);
                OnParentSet();
                ParentChangedInternal?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged();
            }
        }

        static void ReapplyDynamicTree(Element e)
        {
            if (e.HasDynamicResources)
            {
                e.ReapplyDynamicResources();
            }
            foreach (var c in e.ChildrenInternal.ToArray())
            {
                ReapplyDynamicTree(c);
            }
        }

        internal event EventHandler ParentChangedInternal;

        internal virtual IEnumerable<Element> LogicalChildrenInternal => Enumerable.Empty<Element>();

        protected virtual void OnParentSet()
        {
        }

        protected override void OnBindingContextChanged()
        {
            var bc = BindingContext;
            foreach (var c in ChildrenInternal.ToArray())
            {
                SetInheritedBindingContext(c, bc);
            }
            if (_effects != null)
            {
                foreach (var e in _effects)
                {
                    e.Element = this;
                }
            }
            base.OnBindingContextChanged();
        }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => { ((Style)o)?.Unapply(b); ((Style)n)?.Apply(b); });

        INavigation _navigation;

        public INavigation Navigation
        {
            get => _navigation ?? (_navigation = new NavigationProxy(this));
            internal set => _navigation = value;
        }

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }
    }

    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class VisualElement : NavigableElement, IAnimatable, IResourcesProvider
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnPropertyChanged(nameof(Width)));
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnPropertyChanged(nameof(Height)));
        static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
        static VisualElement _focused;
        ResourceDictionary _resources;
        IList<TriggerBase> _triggers;
        IList<Behavior> _behaviors;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore;
            set => SetValue(IsEnabledProperty, value);
        }

        protected virtual bool IsEnabledCore => true;

        internal void RaiseIsEnabledChanged() => OnPropertyChanged(nameof(IsEnabled));

        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public bool InputTransparent
        {
            get => (bool)GetValue(InputTransparentProperty);
            set => SetValue(InputTransparentProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public double WidthRequest
        {
            get => (double)GetValue(WidthRequestProperty);
            set => SetValue(WidthRequestProperty, value);
        }

        public double HeightRequest
        {
            get => (double)GetValue(HeightRequestProperty);
            set => SetValue(HeightRequestProperty, value);
        }

        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        /// <summary>
        /// Unlike Xamarin.Forms, where Width and Height come from layout bounds, the stub echoes
        /// the requests. So an element with no request reports -1.
        /// </summary>
        public double Width => WidthRequest;
        public double Height => HeightRequest;
        /// <summary>
        /// In this stub, positions are synthetic, unlike Xamarin.Forms, which measures them. A
        /// child of a horizontal StackLayout gets X = 100 × the number of visible siblings before
        /// it, and Y = 0. A Grid child gets 100 × its column for X and 100 × its row for Y. For
        /// example, column 2 gives X = 200. In any other Layout, Y follows the sibling count while
        /// X is 0.
        /// </summary>
        public double X => Parent is StackLayout s && s.Orientation == StackOrientation.Horizontal ? Offset() : Parent is Grid ? Grid.GetColumn(this) * 100 : 0;
        public double Y => Parent is StackLayout s && s.Orientation == StackOrientation.Horizontal ? 0 : Parent is Grid ? Grid.GetRow(this) * 100 : Parent is Layout ? Offset() : 0;

        double Offset()
        {
            var index = 0;
            foreach (var c in ((Layout)Parent).LogicalChildrenInternal)
            {
                if (c == this)
                {
                    break;
                }
                if (c is VisualElement v && v.IsVisible)
                {
                    index++;
                }
            }
            return index * 100;
        }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set
            {
                _resources = value;
                OnPropertyChanged();
                RefreshAllDynamicResources();
            }
        }

        bool IResourcesProvider.IsResourcesCreated => _resources != null;

        public IList<TriggerBase> Triggers => _triggers ?? (_triggers = new ObservedCollection<TriggerBase>(t => ((IAttachedObject)t).AttachTo(this), t => ((IAttachedObject)t).DetachFrom(this)));

        public IList<Behavior> Behaviors => _behaviors ?? (_behaviors = new ObservedCollection<Behavior>(b => ((IAttachedObject)b).AttachTo(this), b => ((IAttachedObject)b).DetachFrom(this)));

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        /// <summary>
        /// Unlike Xamarin.Forms, which asks the platform and may refuse, this stub always succeeds.
        /// It tracks a single static focused element, so focusing one element unfocuses the
        /// previous one across every page.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused)
            {
                return true;
            }
            if (_focused != null && _focused != this)
            {
                _focused.Unfocus();
            }
            _focused = this;
            SetValue(IsFocusedPropertyKey, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused)
            {
                return;
            }
            if (_focused == this)
            {
                _focused = null;
            }
            SetValue(IsFocusedPropertyKey, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>
        /// These are empty in this stub. Batching has no effect.
        /// </summary>
        public void BatchBegin()
        {
        }

        public void BatchCommit()
        {
        }

        /// <summary>
        /// Unlike Xamarin.Forms, the stub discards bounds. It raises SizeChanged on every call,
        /// even when nothing changed, and never calls OnSizeAllocated.
        /// </summary>
        internal void Layout(Rectangle bounds) => SizeChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        IList<IGestureRecognizer> _gestures;

        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public LayoutOptions HorizontalOptions
        {
            get => (LayoutOptions)GetValue(HorizontalOptionsProperty);
            set => SetValue(HorizontalOptionsProperty, value);
        }

        public LayoutOptions VerticalOptions
        {
            get => (LayoutOptions)GetValue(VerticalOptionsProperty);
            set => SetValue(VerticalOptionsProperty, value);
        }

        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = ObservedCollection<IGestureRecognizer>.Parented(this));
    }

    public class GestureElement : Element
    {
        IList<IGestureRecognizer> _gestures;

        public IList<IGestureRecognizer> GestureRecognizers => _gestures ?? (_gestures = ObservedCollection<IGestureRecognizer>.Parented(this));
    }

    public interface IGestureRecognizer : INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public event EventHandler Tapped;

        internal void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter))
            {
                cmd.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public abstract class Effect
    {
        internal Effect()
        {
        }

        public Element Element { get; internal set; }
        public bool IsAttached { get; private set; }

        internal void Attach(Element element)
        {
            Element = element;
            IsAttached = true;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetached();
            IsAttached = false;
        }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        protected virtual void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public class DynamicResource
    {
        public DynamicResource(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
