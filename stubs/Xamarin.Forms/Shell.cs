// Stand-in for Xamarin.Forms (not the real library): Shell, ShellItem/TabBar, ShellSection/Tab, ShellContent, routes and Shell attached properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    internal class ConvertingCollection<T> : ObservedCollection<T>, IList
    {
        readonly Func<object, T> _convert;

        public ConvertingCollection(Element owner, Func<object, T> convert, Action<T> added)
            : base(i => { if (i is Element e) e.Parent = owner; added?.Invoke(i); }, i => { if (i is Element e && e.Parent == owner) e.Parent = null; })
        {
            _convert = convert;
        }

        int IList.Add(object value)
        {
            Add(_convert(value));
            return Count - 1;
        }

        void IList.Insert(int index, object value) => Insert(index, _convert(value));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId)
        {
            Name = name;
            QueryId = queryId;
        }

        public string Name { get; }
        public string QueryId { get; }
    }

    public static class Routing
    {
        static readonly Dictionary<string, Type> Routes = new Dictionary<string, Type>();
        public static readonly BindableProperty RouteProperty = BindableProperty.CreateAttached("Route", typeof(string), typeof(Routing), null);

        public static void RegisterRoute(string route, Type type) => Routes[route] = type;

        public static void UnRegisterRoute(string route) => Routes.Remove(route);

        public static string GetRoute(BindableObject obj) => (string)obj.GetValue(RouteProperty);

        public static void SetRoute(BindableObject obj, string value) => obj.SetValue(RouteProperty, value);

        internal static Page Create(string route) => Routes.TryGetValue(route, out var t) ? (Page)Activator.CreateInstance(t) : null;
    }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location)
        {
            Location = new Uri(location ?? "", UriKind.RelativeOrAbsolute);
        }

        public ShellNavigationState(Uri location)
        {
            Location = location;
        }

        public Uri Location { get; }

        public static implicit operator ShellNavigationState(string location) => new ShellNavigationState(location);

        public static implicit operator ShellNavigationState(Uri location) => new ShellNavigationState(location);
    }

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty FlyoutIconProperty = BindableProperty.Create(nameof(FlyoutIcon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(BaseShellItem), true);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BaseShellItem), true);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ImageSource FlyoutIcon
        {
            get => (ImageSource)GetValue(FlyoutIconProperty);
            set => SetValue(FlyoutIconProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public string Route
        {
            get => Routing.GetRoute(this);
            set => Routing.SetRoute(this, value);
        }
    }

    public class ShellGroupItem : BaseShellItem
    {
        public static readonly BindableProperty FlyoutDisplayOptionsProperty = BindableProperty.Create(nameof(FlyoutDisplayOptions), typeof(FlyoutDisplayOptions), typeof(ShellGroupItem), FlyoutDisplayOptions.AsSingleItem);

        public FlyoutDisplayOptions FlyoutDisplayOptions
        {
            get => (FlyoutDisplayOptions)GetValue(FlyoutDisplayOptionsProperty);
            set => SetValue(FlyoutDisplayOptionsProperty, value);
        }
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null,
            propertyChanged: (b, o, n) => ContentView.SetChild((Element)b, o, n));
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        internal Page Page
        {
            get
            {
                if (Content == null && ContentTemplate != null)
                {
                    Content = ContentTemplate.CreateContent();
                }
                return Content as Page;
            }
        }

        public static implicit operator ShellContent(TemplatedPage page) => new ShellContent { Content = page, Title = page.Title, Route = Routing.GetRoute(page) };
    }

    [ContentProperty("Items")]
    public class ShellSection : ShellGroupItem, IStackHost
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellContent), typeof(ShellSection), null, BindingMode.TwoWay);
        readonly List<Page> _stack = new List<Page>();

        public ShellSection()
        {
            Items = new ConvertingCollection<ShellContent>(this, o => o as ShellContent ?? (ShellContent)(TemplatedPage)o, c => { if (CurrentItem == null) CurrentItem = c; });
        }

        public IList<ShellContent> Items { get; }

        public ShellContent CurrentItem
        {
            get => (ShellContent)GetValue(CurrentItemProperty);
            set => Application.ChangeVisible(() => SetValue(CurrentItemProperty, value));
        }

        List<Page> IStackHost.Stack
        {
            get
            {
                var root = CurrentItem?.Page;
                if (_stack.Count == 0 && root != null)
                {
                    _stack.Add(root);
                }
                else if (_stack.Count > 0 && _stack[0] != root)
                {
                    if (root == null)
                    {
                        _stack.Clear();
                    }
                    else
                    {
                        _stack[0] = root;
                    }
                }
                return _stack;
            }
        }

        Element IStackHost.Host => this;

        public IReadOnlyList<Page> Stack => ((IStackHost)this).Stack.ToList();

        internal Page CurrentPage
        {
            get
            {
                var s = ((IStackHost)this).Stack;
                return s.Count == 0 ? null : s[s.Count - 1];
            }
        }

        public static implicit operator ShellSection(ShellContent shellContent)
        {
            var s = new ShellSection { Title = shellContent.Title, Icon = shellContent.Icon, Route = shellContent.Route };
            s.Items.Add(shellContent);
            return s;
        }

        public static implicit operator ShellSection(TemplatedPage page) => (ShellContent)page;
    }

    public class Tab : ShellSection
    {
    }

    [ContentProperty("Items")]
    public class ShellItem : ShellGroupItem
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellSection), typeof(ShellItem), null, BindingMode.TwoWay);

        public ShellItem()
        {
            Items = new ConvertingCollection<ShellSection>(this, ToSection, s => { if (CurrentItem == null) CurrentItem = s; });
        }

        static ShellSection ToSection(object o) => o as ShellSection ?? (o is ShellContent c ? (ShellSection)c : (ShellSection)(TemplatedPage)o);

        public IList<ShellSection> Items { get; }

        public ShellSection CurrentItem
        {
            get => (ShellSection)GetValue(CurrentItemProperty);
            set => Application.ChangeVisible(() => SetValue(CurrentItemProperty, value));
        }

        public static implicit operator ShellItem(ShellSection shellSection)
        {
            var i = new ShellItem { Title = shellSection.Title, Icon = shellSection.Icon, Route = shellSection.Route };
            i.Items.Add(shellSection);
            return i;
        }

        public static implicit operator ShellItem(ShellContent shellContent) => (ShellSection)shellContent;

        public static implicit operator ShellItem(TemplatedPage page) => (ShellSection)(ShellContent)page;

        internal static ShellItem From(object o) => o as ShellItem ?? (o is ShellSection s ? (ShellItem)s : o is ShellContent c ? (ShellItem)c : (ShellItem)(TemplatedPage)o);
    }

    public class TabBar : ShellItem
    {
    }

    public class FlyoutItem : ShellItem
    {
    }

    public class ShellNavigatedEventArgs : EventArgs
    {
        public ShellNavigatedEventArgs(ShellNavigationState previous, ShellNavigationState current)
        {
            Previous = previous;
            Current = current;
        }

        public ShellNavigationState Previous { get; }
        public ShellNavigationState Current { get; }
    }

    public class BackButtonBehavior : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(BackButtonBehavior), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(BackButtonBehavior), true);
        public static readonly BindableProperty TextOverrideProperty = BindableProperty.Create(nameof(TextOverride), typeof(string), typeof(BackButtonBehavior), null);

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public string TextOverride
        {
            get => (string)GetValue(TextOverrideProperty);
            set => SetValue(TextOverrideProperty, value);
        }
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellItem), typeof(Shell), null, BindingMode.TwoWay);
        public static readonly BindableProperty FlyoutBehaviorProperty = BindableProperty.CreateAttached("FlyoutBehavior", typeof(FlyoutBehavior), typeof(Shell), FlyoutBehavior.Flyout);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null,
            propertyChanged: (b, o, n) => ContentView.SetChild(b as Element, o, n));
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty NavBarHasShadowProperty = BindableProperty.CreateAttached("NavBarHasShadow", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty FlyoutItemIsVisibleProperty = BindableProperty.CreateAttached("FlyoutItemIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty BackButtonBehaviorProperty = BindableProperty.CreateAttached("BackButtonBehavior", typeof(BackButtonBehavior), typeof(Shell), null);
        public static readonly BindableProperty PresentationModeProperty = BindableProperty.CreateAttached("PresentationMode", typeof(int), typeof(Shell), 0);
        public new static readonly BindableProperty BackgroundColorProperty = ColorProperty("BackgroundColor");
        public static readonly BindableProperty ForegroundColorProperty = ColorProperty("ForegroundColor");
        public static readonly BindableProperty TitleColorProperty = ColorProperty("TitleColor");
        public static readonly BindableProperty DisabledColorProperty = ColorProperty("DisabledColor");
        public static readonly BindableProperty UnselectedColorProperty = ColorProperty("UnselectedColor");
        public static readonly BindableProperty TabBarBackgroundColorProperty = ColorProperty("TabBarBackgroundColor");
        public static readonly BindableProperty TabBarForegroundColorProperty = ColorProperty("TabBarForegroundColor");
        public static readonly BindableProperty TabBarTitleColorProperty = ColorProperty("TabBarTitleColor");
        public static readonly BindableProperty TabBarUnselectedColorProperty = ColorProperty("TabBarUnselectedColor");
        public static readonly BindableProperty TabBarDisabledColorProperty = ColorProperty("TabBarDisabledColor");
        public static readonly BindableProperty FlyoutBackgroundColorProperty = BindableProperty.Create(nameof(FlyoutBackgroundColor), typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty FlyoutHeaderProperty = BindableProperty.Create(nameof(FlyoutHeader), typeof(object), typeof(Shell), null);
        public static readonly BindableProperty FlyoutIsPresentedProperty = BindableProperty.Create(nameof(FlyoutIsPresented), typeof(bool), typeof(Shell), false, BindingMode.TwoWay);

        static BindableProperty ColorProperty(string name) => BindableProperty.CreateAttached(name, typeof(Color), typeof(Shell), Color.Default);

        public Shell()
        {
            Items = new ConvertingCollection<ShellItem>(this, ShellItem.From, i => { if (CurrentItem == null) CurrentItem = i; });
        }

        public static Shell Current => Application.Current?.MainPage as Shell;

        public IList<ShellItem> Items { get; }

        public ShellItem CurrentItem
        {
            get => (ShellItem)GetValue(CurrentItemProperty);
            set => Application.ChangeVisible(() => SetValue(CurrentItemProperty, value));
        }

        public Page CurrentPage => CurrentItem?.CurrentItem?.CurrentPage;

        public ShellNavigationState CurrentState => new ShellNavigationState("//" + string.Join("/", new BaseShellItem[] { CurrentItem, CurrentItem?.CurrentItem, CurrentItem?.CurrentItem?.CurrentItem }.Select(i => i?.Route).Where(r => r != null)));

        public FlyoutBehavior FlyoutBehavior
        {
            get => (FlyoutBehavior)GetValue(FlyoutBehaviorProperty);
            set => SetValue(FlyoutBehaviorProperty, value);
        }

        public Color FlyoutBackgroundColor
        {
            get => (Color)GetValue(FlyoutBackgroundColorProperty);
            set => SetValue(FlyoutBackgroundColorProperty, value);
        }

        public object FlyoutHeader
        {
            get => GetValue(FlyoutHeaderProperty);
            set => SetValue(FlyoutHeaderProperty, value);
        }

        public bool FlyoutIsPresented
        {
            get => (bool)GetValue(FlyoutIsPresentedProperty);
            set => SetValue(FlyoutIsPresentedProperty, value);
        }

        internal override Page VisibleChild => CurrentPage;

        internal override IEnumerable<Element> LogicalChildrenInternal => CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { CurrentPage };

        public event EventHandler<ShellNavigatedEventArgs> Navigated;

        protected override bool OnBackButtonPressed()
        {
            var page = CurrentPage;
            if (page != null && page.SendBackButtonPressed())
            {
                return true;
            }
            if (CurrentItem?.CurrentItem?.Stack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }
            return false;
        }

        public async Task GoToAsync(ShellNavigationState state, bool animate = true)
        {
            var previous = CurrentState;
            var location = state.Location.OriginalString;
            var query = new Dictionary<string, string>();
            var q = location.IndexOf('?');
            if (q >= 0)
            {
                foreach (var pair in location.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }
                location = location.Substring(0, q);
            }
            var segments = location.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (location.StartsWith("//"))
            {
                var item = Items.FirstOrDefault(i => i.Route == segments.FirstOrDefault()) ?? Items.FirstOrDefault(i => i.Items.Any(s => s.Route == segments.FirstOrDefault() || s.Items.Any(c => c.Route == segments.FirstOrDefault())));
                if (item == null)
                {
                    throw new ArgumentException("unable to figure out route for: " + state.Location);
                }
                if (item.Route == segments[0])
                {
                    segments.RemoveAt(0);
                }
                var section = item.Items.FirstOrDefault(s => s.Route == segments.FirstOrDefault()) ?? item.Items.FirstOrDefault(s => s.Items.Any(c => c.Route == segments.FirstOrDefault())) ?? item.CurrentItem;
                if (section != null && section.Route == segments.FirstOrDefault())
                {
                    segments.RemoveAt(0);
                }
                var content = section?.Items.FirstOrDefault(c => c.Route == segments.FirstOrDefault());
                if (content != null)
                {
                    segments.RemoveAt(0);
                }
                ChangeVisibleTo(item, section, content);
                await section.Navigation.PopToRootAsync();
            }
            foreach (var segment in segments)
            {
                if (segment == "..")
                {
                    await Navigation.PopAsync();
                    continue;
                }
                var page = Routing.Create(segment);
                if (page == null)
                {
                    var item = Items.FirstOrDefault(i => i.Route == segment);
                    var section = item == null ? Items.SelectMany(i => i.Items).FirstOrDefault(s => s.Route == segment) : null;
                    if (item == null && section == null)
                    {
                        throw new ArgumentException("unable to figure out route for: " + state.Location);
                    }
                    ChangeVisibleTo(item ?? (ShellItem)section.Parent, section, null);
                    continue;
                }
                ApplyQuery(page, query);
                await Navigation.PushAsync(page);
            }
            if (segments.Count == 0)
            {
                ApplyQuery(CurrentPage, query);
            }
            Navigated?.Invoke(this, new ShellNavigatedEventArgs(previous, CurrentState));
        }

        void ChangeVisibleTo(ShellItem item, ShellSection section, ShellContent content)
        {
            Application.ChangeVisible(() =>
            {
                SetValue(CurrentItemProperty, item);
                if (section != null)
                {
                    item.SetValue(ShellItem.CurrentItemProperty, section);
                    if (content != null)
                    {
                        section.SetValue(ShellSection.CurrentItemProperty, content);
                    }
                }
            });
        }

        static void ApplyQuery(Page page, Dictionary<string, string> query)
        {
            if (page == null)
            {
                return;
            }
            foreach (var a in page.GetType().GetTypeInfo().GetCustomAttributes<QueryPropertyAttribute>(true))
            {
                if (query.TryGetValue(a.QueryId, out var v))
                {
                    page.GetType().GetRuntimeProperty(a.Name)?.SetValue(page, v);
                }
            }
        }

        public static View GetTitleView(BindableObject obj) => (View)obj.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject obj, View value) => obj.SetValue(TitleViewProperty, value);
        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetNavBarHasShadow(BindableObject obj) => (bool)obj.GetValue(NavBarHasShadowProperty);
        public static void SetNavBarHasShadow(BindableObject obj, bool value) => obj.SetValue(NavBarHasShadowProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
        public static bool GetFlyoutItemIsVisible(BindableObject obj) => (bool)obj.GetValue(FlyoutItemIsVisibleProperty);
        public static void SetFlyoutItemIsVisible(BindableObject obj, bool value) => obj.SetValue(FlyoutItemIsVisibleProperty, value);
        public static FlyoutBehavior GetFlyoutBehavior(BindableObject obj) => (FlyoutBehavior)obj.GetValue(FlyoutBehaviorProperty);
        public static void SetFlyoutBehavior(BindableObject obj, FlyoutBehavior value) => obj.SetValue(FlyoutBehaviorProperty, value);
        public static BackButtonBehavior GetBackButtonBehavior(BindableObject obj) => (BackButtonBehavior)obj.GetValue(BackButtonBehaviorProperty);
        public static void SetBackButtonBehavior(BindableObject obj, BackButtonBehavior value) => obj.SetValue(BackButtonBehaviorProperty, value);
    }
}
