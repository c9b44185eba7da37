// Stand-in for Xamarin.Forms (not served here): the application, pages, tabs and navigation stacks,
// raising Appearing/Disappearing as pages become (or stop being) the visible one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        ResourceDictionary _resources;
        internal bool Started;

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }

        public Page MainPage
        {
            get => Get<Page>();
            set
            {
                var old = MainPage;
                if (!Set(value)) return;
                if (old != null) { if (Started) old.SendDisappearing(); old.Parent = null; }
                Adopt(value);
                if (Started) value?.SendAppearing();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => MainPage == null ? Enumerable.Empty<Element>() : new[] { MainPage };

        // Called by the platform once the app is on the screen.
        internal void Start()
        {
            Started = true;
            MainPage?.SendAppearing();
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        /// <summary>
        /// Layout uses a fixed 412 by 800 unit screen rather than the device's real size as in
        /// Xamarin.Forms.
        /// </summary>
        internal const double ScreenWidth = 412, ScreenHeight = 800;
        // (title, message, cancel, destruction, buttons) -> the button chosen; set by the platform.
        internal static Func<string, string, string, string, string[], Task<string>> ShowDialog;
        bool _shown;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public string Title { get => Get<string>(); set => Set(value); }
        public FileImageSource Icon { get => Get<FileImageSource>(); set => Set(value); }

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                // The getter itself throws outside a NavigationPage. In Xamarin.Forms, reading
                // Navigation always works and only PushAsync fails with this message.
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }

        internal bool IsShown => _shown;
        internal virtual Page VisibleChild => null;

        internal void SendAppearing()
        {
            if (_shown) return;
            _shown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            VisibleChild?.SendAppearing();
        }

        internal void SendDisappearing()
        {
            if (!_shown) return;
            VisibleChild?.SendDisappearing();
            _shown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        public Task DisplayAlert(string title, string message, string cancel) => Dialog(title, message, cancel, null, new string[0]);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Dialog(title, null, cancel, destruction, buttons ?? new string[0]);

        static Task<string> Dialog(string title, string message, string cancel, string destruction, string[] buttons) =>
            (ShowDialog ?? throw new InvalidOperationException("Xamarin.Forms is not initialised: call Forms.Init"))(title, message, cancel, destruction, buttons);

        internal override double ArrangeChildren()
        {
            foreach (var c in LogicalChildren.OfType<VisualElement>().Where(c => c == VisibleChild || !(c is Page)))
                c.Arrange(0, 0, Width);
            return ScreenHeight;
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get => Get<View>();
            set { var old = Content; if (Set(value)) { if (old != null) old.Parent = null; Adopt(value); } }
        }

        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        readonly ElementCollection<Page> _children;

        public TabbedPage()
        {
            _children = new ElementCollection<Page>(this);
            _children.CollectionChanged += (s, e) => { if (CurrentPage == null && _children.Count > 0) CurrentPage = _children[0]; };
        }

        public IList<Page> Children => _children;
        public Color BarBackgroundColor { get => Get<Color>(); set => Set(value); }
        public Color BarTextColor { get => Get<Color>(); set => Set(value); }

        public Page CurrentPage
        {
            get => Get<Page>();
            set
            {
                var old = CurrentPage;
                if (!Set(value) || !IsShown) return;
                old?.SendDisappearing();
                value?.SendAppearing();
            }
        }

        internal override Page VisibleChild => CurrentPage;
        internal override IEnumerable<Element> LogicalChildren => _children.ToList();
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root) { PushAsync(root); }

        public Color BarBackgroundColor { get => Get<Color>(); set => Set(value); }
        public Color BarTextColor { get => Get<Color>(); set => Set(value); }
        public Page CurrentPage => _stack.LastOrDefault();

        public IReadOnlyList<Page> NavigationStack => _stack.ToList();

        public Task PushAsync(Page page)
        {
            var old = CurrentPage;
            _stack.Add(page);
            Adopt(page);
            OnPropertyChanged(nameof(CurrentPage));
            if (IsShown) { old?.SendDisappearing(); page.SendAppearing(); }
            // The task is already complete, with no transition. In Xamarin.Forms it completes only
            // after the page change has been shown.
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (_stack.Count < 2) return Task.FromResult<Page>(null);
            var top = CurrentPage;
            _stack.Remove(top);
            OnPropertyChanged(nameof(CurrentPage));
            if (IsShown) { top.SendDisappearing(); CurrentPage.SendAppearing(); }
            top.Parent = null;
            return Task.FromResult(top);
        }

        public void RemovePage(Page page)
        {
            if (page == CurrentPage) { PopAsync(); return; }
            if (_stack.Remove(page)) page.Parent = null;
        }

        internal override Page VisibleChild => CurrentPage;
        internal override IEnumerable<Element> LogicalChildren => _stack.ToList();
    }
}
