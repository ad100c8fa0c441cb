// Stand-in for Xamarin.Forms (core): pages, navigation, the application, Device, DependencyService, platform configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Page : VisualElement, IElementConfiguration<Page>
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create("BackgroundImageSource", typeof(ImageSource), typeof(Page), null);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }

        public event EventHandler Appearing, Disappearing;
        internal bool HasAppeared;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            (this as NavigationPage)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!HasAppeared) return;
            (this as NavigationPage)?.CurrentPage?.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public Task DisplayAlert(string title, string message, string cancel) => Screen.AlertAsync(title, message, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await Screen.AlertAsync(title, message, accept, cancel) == accept;

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Page>(this);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { if (o is Element oe && oe.Parent == b) oe.Parent = null; ((Element)b).Adopt((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        void RemovePage(Page page);
    }

    // The navigation of an element: the nearest NavigationPage above it (else the application's main page).
    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }
        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
                for (var e = _owner; e != null; e = e.Parent)
                    if (e is Page p && p.Parent is NavigationPage n) return n;
                return Application.Current?.MainPage as NavigationPage
                    ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }
        public Task PushAsync(Page page) => Nav.PushAsync(page);
        /// <summary>
        /// The animated flag is dropped here and in NavigationPage.PushAsync; this stub swaps pages
        /// at once and returns a completed task, unlike Xamarin.Forms, which can animate the
        /// transition and completes the task when it ends.
        /// </summary>
        public Task PushAsync(Page page, bool animated) => Nav.PushAsync(page);
        public Task<Page> PopAsync() => Nav.PopAsync();
        public Task<Page> PopAsync(bool animated) => Nav.PopAsync();
        public void RemovePage(Page page) => Nav.RemovePage(page);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        internal readonly List<Page> Stack = new List<Page>();
        public NavigationPage() { }
        public NavigationPage(Page root) { Stack.Add(root); Adopt(root); }

        public Page CurrentPage => Stack.LastOrDefault();
        public int StackDepth => Stack.Count;
        internal override IEnumerable<Element> LogicalChildren => Stack.ToList();

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            Stack.Add(page);
            Adopt(page);
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var top = CurrentPage;
            Stack.RemoveAt(Stack.Count - 1);
            if (HasAppeared) { top.SendDisappearing(); CurrentPage.SendAppearing(); }
            top.Parent = null;
            return Task.FromResult(top);
        }

        public void RemovePage(Page page)
        {
            if (page == CurrentPage) { PopAsync(); return; }
            if (Stack.Remove(page)) page.Parent = null;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1) { PopAsync(); return true; }
            return false;
        }
    }

    public class Application : Element
    {
        static Application _current;
        public static Application Current { get => _current; set => _current = value; }

        public Application() { Current = this; }

        Page _mainPage;
        internal bool Shown;
        internal readonly List<Page> Modals = new List<Page>();

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                _mainPage = value;
                if (old != null) { if (Shown) old.SendDisappearing(); old.Parent = null; }
                Adopt(value);
                if (Shown) value?.SendAppearing();
            }
        }

        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        internal ResourceDictionary ResourcesIfAny => _resources;
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public INavigation Navigation => new NavigationProxy(MainPage ?? (Element)this);
        internal override IEnumerable<Element> LogicalChildren => _mainPage == null ? Enumerable.Empty<Element>() : new Element[] { _mainPage };

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();

        // Shows the main page (after OnStart): it appears.
        internal void Show() { Shown = true; MainPage?.SendAppearing(); }

        // The page on top: the last modal page, else the main page (inside a NavigationPage its current page).
        internal Page TopPage
        {
            get
            {
                var p = Modals.LastOrDefault() ?? MainPage;
                while (p is NavigationPage n && n.CurrentPage != null) p = n.CurrentPage;
                return p;
            }
        }

        internal Task<Page> PopModal()
        {
            var top = Modals.LastOrDefault();
            if (top == null) return Task.FromResult<Page>(null);
            Modals.Remove(top);
            if (Shown) { top.SendDisappearing(); (Modals.LastOrDefault() ?? MainPage)?.SendAppearing(); }
            top.Parent = null;
            return Task.FromResult(top);
        }
    }

    public enum TargetIdiom { Phone, Tablet }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        /// <summary>
        /// Always "Android" in this stub, whatever the host, unlike Xamarin.Forms, which reports
        /// the platform the app is actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        /// <summary>
        /// Always Phone in this stub, unlike Xamarin.Forms, which reports the real device idiom
        /// (its enum also has Desktop, TV, Watch and Unsupported).
        /// </summary>
        public static TargetIdiom Idiom => TargetIdiom.Phone;

        public static void BeginInvokeOnMainThread(Action action) => Screen.Post(action);

        internal static void BeginInvokeOnMainThreadIfNeeded(Action action)
        {
            if (Screen.OnMainThread) action(); else Screen.Post(action);
        }

        /// <summary>
        /// Fixed sizes that ignore both the platform and targetElementType in this stub, unlike
        /// Xamarin.Forms, which asks the platform for a size that can differ by element type and
        /// device.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    // Finds implementations named by [assembly: Dependency(typeof(X))] in the loaded assemblies (scanned when asked).
    public static class DependencyService
    {
        static readonly List<Type> _types = new List<Type>();
        static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        /// <summary>
        /// Only this one overload exists in this stub: no DependencyFetchTarget argument and no
        /// Register method, unlike Xamarin.Forms. Each interface type gets one cached instance,
        /// built from the first type that fits among the Dependency attributes read so far.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (_types)
            {
                if (_instances.TryGetValue(typeof(T), out var known)) return (T)known;
                var impl = Find(typeof(T));
                if (impl == null) { Scan(); impl = Find(typeof(T)); }
                if (impl == null) return null;
                var inst = (T)Activator.CreateInstance(impl);
                _instances[typeof(T)] = inst;
                return inst;
            }
        }

        static Type Find(Type t) => _types.FirstOrDefault(t.IsAssignableFrom);

        static void Scan()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scanned.Add(a) || a.IsDynamic) continue;
                try { foreach (var d in a.GetCustomAttributes<DependencyAttribute>()) _types.Add(d.Implementor); }
                catch (Exception) { }
            }
        }
    }

    public interface IConfigPlatform { }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        TElement Element { get; }
    }
    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }
    sealed class PlatformConfig<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformConfig(TElement element) { Element = element; }
        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(FormsElement), false);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
        {
            config.Element.SetValue(UseSafeAreaProperty, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public enum DeviceOrientation { Portrait, Landscape }
}
