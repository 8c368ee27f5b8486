// Stand-in for Xamarin.Forms (not the real library): Shell, ShellItem/TabBar, ShellSection/Tab, ShellContent and Shell attached properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Models the navigation tree Shell → ShellItem → ShellSection → ShellContent. At each level,
    /// Items is a ConvertingCollection. It wraps an added page or lower-level item in the needed
    /// parent types through the implicit operators, points its Parent at the owner, and makes it
    /// CurrentItem if none is set yet. Shell.CurrentPage follows the CurrentItem chain down to the
    /// top of the current section's stack. The first entry of that stack is kept in step with the
    /// current content's page.
    /// </summary>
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

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(BaseShellItem), true);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BaseShellItem), true);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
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
    }

    [ContentProperty("Content")]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null,
            propertyChanged: (b, o, n) => ContentView.SetChild((Element)b, o, n));

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Only a Page set directly through Content is seen here; the Xamarin.Forms ShellContent
        /// can also build its page from ContentTemplate, which this stub does not have.
        /// </summary>
        internal Page Page => Content as Page;

        public static implicit operator ShellContent(TemplatedPage page) => new ShellContent { Content = page, Title = page.Title };
    }

    [ContentProperty("Items")]
    public class ShellSection : BaseShellItem, IStackHost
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
            var s = new ShellSection { Title = shellContent.Title };
            s.Items.Add(shellContent);
            return s;
        }

        public static implicit operator ShellSection(TemplatedPage page) => (ShellContent)page;
    }

    public class Tab : ShellSection
    {
    }

    [ContentProperty("Items")]
    public class ShellItem : BaseShellItem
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
            var i = new ShellItem { Title = shellSection.Title };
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

    [ContentProperty("Items")]
    public class Shell : Page
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(ShellItem), typeof(Shell), null, BindingMode.TwoWay);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null,
            propertyChanged: (b, o, n) => ContentView.SetChild(b as Element, o, n));
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty FlyoutItemIsVisibleProperty = BindableProperty.CreateAttached("FlyoutItemIsVisible", typeof(bool), typeof(Shell), true);
        public new static readonly BindableProperty BackgroundColorProperty = ColorProperty("BackgroundColor");
        public static readonly BindableProperty TabBarBackgroundColorProperty = ColorProperty("TabBarBackgroundColor");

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

        internal override Page VisibleChild => CurrentPage;

        internal override IEnumerable<Element> LogicalChildrenInternal => CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { CurrentPage };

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

        /// <summary>
        /// Only a getter exists here for the attached TitleView; Xamarin.Forms also provides
        /// Shell.SetTitleView.
        /// </summary>
        public static View GetTitleView(BindableObject obj) => (View)obj.GetValue(TitleViewProperty);
        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
    }
}
