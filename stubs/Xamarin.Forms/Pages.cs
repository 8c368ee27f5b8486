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

        /// <summary>
        /// Removing a page here only drops it from the stack list. A page that is not in the stack
        /// is silently ignored, and removing the only page is allowed. Xamarin.Forms throws an
        /// ArgumentException for a page outside the stack. It throws an InvalidOperationException
        /// when asked to remove the root page while it is also the current page.
        /// </summary>
        public void RemovePage(Page page)
        {
            var host = Required(nameof(RemovePage));
            Application.ChangeVisible(() => host.Stack.Remove(page));
        }

        public Task<Page> PopAsync() => PopAsync(true);

        /// <summary>
        /// The animated flag is ignored. The page is taken off the stack before this returns, so
        /// the task is already complete. In Xamarin.Forms the pop is handed to the platform, which
        /// can animate it and complete the task later. PushAsync and PopToRootAsync below behave
        /// the same way in this stub.
        /// </summary>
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

        /// <summary>
        /// As with the other navigation calls here, animated is ignored. The modal page is added
        /// synchronously and the task is returned already completed. Xamarin.Forms leaves the
        /// presentation and its animation to the platform.
        /// </summary>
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
        /// <summary>
        /// The system theme is a fixed stored value, Light unless reassigned, so RequestedTheme
        /// falls back to it whenever UserAppTheme is Unspecified. Xamarin.Forms instead asks the
        /// device for its current theme.
        /// </summary>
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
                }
            }
        }

        public OSAppTheme RequestedTheme => _userAppTheme != OSAppTheme.Unspecified ? _userAppTheme : PlatformTheme;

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

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public IList<ToolbarItem> ToolbarItems { get; }

        internal virtual Page VisibleChild => null;

        internal override IEnumerable<Element> LogicalChildrenInternal
            => ToolbarItems.Cast<Element>().Concat(new Element[] { Shell.GetNavBarIsVisible(this) ? Shell.GetTitleView(this) : null, NavigationPage.GetTitleView(this) }.Where(e => e != null));

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal void SendAppearing()
        {
            if (_hasAppeared)
            {
                return;
            }
            _hasAppeared = true;
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            if (!_hasAppeared)
            {
                return;
            }
            _hasAppeared = false;
            OnDisappearing();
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
        internal override Page VisibleChild => CurrentPage;
        internal override IEnumerable<Element> LogicalChildrenInternal => CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { CurrentPage };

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

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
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
