// Stand-in for Xamarin.Forms (not the real library): Application, Page, ContentPage, NavigationPage, INavigation (push/pop, modals, appearing), alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    internal interface IStackHost
    {
        List<Page> Stack { get; }
        Element Host { get; }
    }

    internal sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;

        public NavigationProxy(Element owner)
        {
            _owner = owner;
        }

        IStackHost Resolve()
        {
            for (var e = _owner; e != null; e = e.Parent)
            {
                if (e is NavigationPage np)
                {
                    return np;
                }
                if (e is ShellSection ss)
                {
                    return ss;
                }
                if (e is Shell sh)
                {
                    return sh.CurrentItem?.CurrentItem;
                }
            }
            if (Shell.Current != null)
            {
                return Shell.Current.CurrentItem?.CurrentItem;
            }
            return Application.Current?.MainPage as NavigationPage;
        }

        IStackHost Required(string op) => Resolve() ?? throw new InvalidOperationException(op + " is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No Application.Current");

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStackInternal.ToList() ?? new List<Page>();

        public IReadOnlyList<Page> NavigationStack => Resolve()?.Stack.ToList() ?? new List<Page>();

        public void InsertPageBefore(Page page, Page before)
        {
            var stack = Required(nameof(InsertPageBefore)).Stack;
            var index = stack.IndexOf(before);
            if (index < 0)
            {
                throw new ArgumentException("before must be in the navigation stack");
            }
            page.Parent = Resolve().Host;
            stack.Insert(index, page);
        }

        public void RemovePage(Page page)
        {
            var host = Required(nameof(RemovePage));
            Application.ChangeVisible(() => host.Stack.Remove(page));
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            var host = Required(nameof(PopAsync));
            var stack = host.Stack;
            if (stack.Count <= 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = stack[stack.Count - 1];
            Application.ChangeVisible(() => stack.RemoveAt(stack.Count - 1));
            (host as NavigationPage)?.SendPopped(page);
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            var stack = Required(nameof(PopToRootAsync)).Stack;
            Application.ChangeVisible(() => stack.RemoveRange(1, Math.Max(0, stack.Count - 1)));
            return Task.CompletedTask;
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var host = Required(nameof(PushAsync));
            Application.ChangeVisible(() =>
            {
                page.Parent = host.Host;
                host.Stack.Add(page);
            });
            (host as NavigationPage)?.SendPushed(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var stack = App.ModalStackInternal;
            if (stack.Count == 0)
            {
                return Task.FromResult<Page>(null);
            }
            var page = stack[stack.Count - 1];
            Application.ChangeVisible(() => stack.Remove(page));
            return Task.FromResult(page);
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            var app = App;
            Application.ChangeVisible(() =>
            {
                page.Parent = app;
                app.ModalStackInternal.Add(page);
            });
            return Task.CompletedTask;
        }
    }

    public class Application : Element, IResourcesProvider, IElementConfiguration<Application>
    {
        static Application _current;
        Page _mainPage;
        ResourceDictionary _resources;
        OSAppTheme _userAppTheme;
        internal readonly List<Page> ModalStackInternal = new List<Page>();
        internal static OSAppTheme PlatformTheme = OSAppTheme.Light;

        public Application()
        {
            Current = this;
        }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (_mainPage == value)
                {
                    return;
                }
                OnPropertyChanging();
                ChangeVisible(() =>
                {
                    ModalStackInternal.Clear();
                    if (_mainPage != null && _mainPage.Parent == this)
                    {
                        _mainPage.Parent = null;
                    }
                    _mainPage = value;
                    value.Parent = this;
                });
                OnPropertyChanged();
            }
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

        public OSAppTheme UserAppTheme
        {
            get => _userAppTheme;
            set
            {
                if (_userAppTheme == value)
                {
                    return;
                }
                var old = RequestedTheme;
                _userAppTheme = value;
                OnPropertyChanged();
                if (old != RequestedTheme)
                {
                    AppThemeBinding.RefreshAll();
                    OnPropertyChanged(nameof(RequestedTheme));
                    RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme));
                }
            }
        }

        public OSAppTheme RequestedTheme => _userAppTheme != OSAppTheme.Unspecified ? _userAppTheme : PlatformTheme;

        public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public Task SavePropertiesAsync() => Task.CompletedTask;

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Application>(this);

        internal override IEnumerable<Element> LogicalChildrenInternal => _mainPage == null ? Enumerable.Empty<Element>() : new Element[] { _mainPage };

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void SendStart() => OnStart();

        internal void SendSleep() => OnSleep();

        internal void SendResume() => OnResume();

        internal static List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            var app = Current;
            if (app == null)
            {
                return chain;
            }
            var page = app.ModalStackInternal.Count > 0 ? app.ModalStackInternal[app.ModalStackInternal.Count - 1] : app.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                page = page.VisibleChild;
            }
            return chain;
        }

        internal static void ChangeVisible(Action change)
        {
            var before = VisibleChain();
            change();
            var after = VisibleChain();
            var i = 0;
            while (i < before.Count && i < after.Count && before[i] == after[i])
            {
                i++;
            }
            for (var j = before.Count - 1; j >= i; j--)
            {
                if (!VisibleChain().Contains(before[j]))
                {
                    before[j].SendDisappearing();
                }
            }
            for (var j = i; j < after.Count; j++)
            {
                if (VisibleChain().Contains(after[j]))
                {
                    after[j].SendAppearing();
                }
            }
        }
    }

    public class Page : VisualElement, IElementConfiguration<Page>
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        internal static event Action<Page, AlertArguments> AlertRequested;
        internal static event Action<Page, ActionSheetArguments> ActionSheetRequested;
        bool _hasAppeared;

        public Page()
        {
            ToolbarItems = ObservedCollection<ToolbarItem>.Parented(this);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public ImageSource BackgroundImageSource
        {
            get => (ImageSource)GetValue(BackgroundImageSourceProperty);
            set => SetValue(BackgroundImageSourceProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public IList<ToolbarItem> ToolbarItems { get; }

        internal bool HasAppeared => _hasAppeared;

        internal virtual Page VisibleChild => null;

        internal override IEnumerable<Element> LogicalChildrenInternal
            => ToolbarItems.Cast<Element>().Concat(new Element[] { Shell.GetNavBarIsVisible(this) ? Shell.GetTitleView(this) : null, NavigationPage.GetTitleView(this) }.Where(e => e != null));

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public void ForceLayout() => LayoutChanged?.Invoke(this, EventArgs.Empty);

        internal void SendAppearing()
        {
            if (_hasAppeared)
            {
                return;
            }
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        internal void SendDisappearing()
        {
            if (!_hasAppeared)
            {
                return;
            }
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            AlertRequested?.Invoke(this, args);
            return args.Result;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var args = new ActionSheetArguments(title, cancel, destruction, buttons);
            ActionSheetRequested?.Invoke(this, args);
            return args.Result;
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);
    }

    public class TemplatedPage : Page
    {
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ContentView.SetChild((Element)b, o, n));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override IEnumerable<Element> LogicalChildrenInternal => Content == null ? base.LogicalChildrenInternal : base.LogicalChildrenInternal.Concat(new Element[] { Content });
    }

    public class NavigationPage : Page, IStackHost
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => ContentView.SetChild(b as Element, o, n));
        public static readonly BindableProperty TitleIconImageSourceProperty = BindableProperty.CreateAttached("TitleIconImageSource", typeof(ImageSource), typeof(NavigationPage), null);
        public static readonly BindableProperty IconColorProperty = BindableProperty.CreateAttached("IconColor", typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.Create(nameof(BarBackground), typeof(Brush), typeof(NavigationPage), null);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            root.Parent = this;
            _stack.Add(root);
        }

        List<Page> IStackHost.Stack => _stack;
        Element IStackHost.Host => this;

        public Page CurrentPage => _stack.Count == 0 ? null : _stack[_stack.Count - 1];
        public Page RootPage => _stack.Count == 0 ? null : _stack[0];
        internal override Page VisibleChild => CurrentPage;
        internal override IEnumerable<Element> LogicalChildrenInternal => CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { CurrentPage };

        public Color BarBackgroundColor
        {
            get => (Color)GetValue(BarBackgroundColorProperty);
            set => SetValue(BarBackgroundColorProperty, value);
        }

        public Brush BarBackground
        {
            get => (Brush)GetValue(BarBackgroundProperty);
            set => SetValue(BarBackgroundProperty, value);
        }

        public Color BarTextColor
        {
            get => (Color)GetValue(BarTextColorProperty);
            set => SetValue(BarTextColorProperty, value);
        }

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        internal void SendPushed(Page page) => Pushed?.Invoke(this, new NavigationEventArgs(page));

        internal void SendPopped(Page page) => Popped?.Invoke(this, new NavigationEventArgs(page));

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true)
            {
                return true;
            }
            if (_stack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }
            return false;
        }

        public Task PushAsync(Page page) => Navigation.PushAsync(page);

        public Task<Page> PopAsync() => Navigation.PopAsync();

        public Task PopToRootAsync() => Navigation.PopToRootAsync();

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(BindableObject page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);
        public static ImageSource GetTitleIconImageSource(BindableObject bindable) => (ImageSource)bindable.GetValue(TitleIconImageSourceProperty);
        public static void SetTitleIconImageSource(BindableObject bindable, ImageSource value) => bindable.SetValue(TitleIconImageSourceProperty, value);
        public static Color GetIconColor(BindableObject bindable) => (Color)bindable.GetValue(IconColorProperty);
        public static void SetIconColor(BindableObject bindable, Color value) => bindable.SetValue(IconColorProperty, value);
    }
}

namespace Xamarin.Forms.Internals
{
    public class AlertArguments
    {
        readonly TaskCompletionSource<bool> _result = new TaskCompletionSource<bool>();

        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public Task<bool> Result => _result.Task;

        public void SetResult(bool result) => _result.TrySetResult(result);
    }

    public class ActionSheetArguments
    {
        readonly TaskCompletionSource<string> _result = new TaskCompletionSource<string>();

        public ActionSheetArguments(string title, string cancel, string destruction, IEnumerable<string> buttons)
        {
            Title = title;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons?.Where(b => b != null).ToList() ?? new List<string>();
        }

        public string Title { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        public IEnumerable<string> Buttons { get; }
        public Task<string> Result => _result.Task;

        public void SetResult(string result) => _result.TrySetResult(result);
    }
}
