// Stands in for the phone's screen and Xamarin.Forms' page renderers: shows pages (IsPlatformEnabled,
// layout to 360x640), sends Appearing/Disappearing, and shows alerts and action sheets.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valnovik.Phone
{
    static class Screen
    {
        /// <summary>
        /// Pages are always laid out to this fixed area, the scaled size PhoneDeviceInfo reports,
        /// rather than to the size of a real window.
        /// </summary>
        public static readonly Rectangle Bounds = new Rectangle(0, 0, 360, 640);
        static readonly Rectangle MasterBounds = new Rectangle(0, 0, 300, 640); // the menu drawer
        static readonly ConditionalWeakTable<Page, object> Hooked = new ConditionalWeakTable<Page, object>();
        static readonly object Subscriber = new object(); // MessagingCenter holds subscribers weakly
        static Application _app;
        static List<Page> _visible = new List<Page>();
        static bool _refreshing, _again;

        public static void Init()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => OnAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) => OnActionSheet(args));
        }

        // Called on the UI thread with the app just created; forgets the previous app's screen.
        public static void Attach(Application app)
        {
            if (_app != null)
            {
                _app.PropertyChanged -= OnPropertyChanged;
                _app.ModalPushed -= OnModalChanged;
                _app.ModalPopped -= OnModalChanged;
            }
            _app = app;
            _visible = new List<Page>();
            app.PropertyChanged += OnPropertyChanged;
            app.ModalPushed += OnModalChanged;
            app.ModalPopped += OnModalChanged;
            Refresh();
        }

        static void OnModalChanged(object sender, EventArgs e) => Refresh();

        static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Master")
                Refresh();
        }

        static void OnNavigated(object sender, EventArgs e) => Refresh();

        // Works out which pages are on screen now and tells the ones that came and went.
        public static void Refresh()
        {
            if (!UiThread.IsCurrent) { UiThread.Post(Refresh); return; }
            if (_refreshing) { _again = true; return; }
            _refreshing = true;
            try
            {
                do
                {
                    _again = false;
                    var now = new List<Page>();
                    if (_app != null)
                    {
                        foreach (var modal in _app.NavigationProxy.ModalStack) Show(modal, null, Bounds);
                        Show(_app.NavigationProxy.ModalStack.LastOrDefault() ?? _app.MainPage, now, Bounds);
                        if (_app.NavigationProxy.ModalStack.Count > 0) Show(_app.MainPage, null, Bounds);
                    }
                    var before = _visible;
                    _visible = now;
                    foreach (var page in before.Where(p => !now.Contains(p)).Reverse())
                        ((IPageController)page).SendDisappearing();
                    var appearing = now.Where(p => !before.Contains(p)).ToList();
                    foreach (var page in appearing.Where(p => !(p is NavigationPage)))
                        Console.WriteLine($"[page] {page.GetType().Name} \"{page.Title}\"{NameInParent(page)}");
                    foreach (var page in appearing)
                        ((IPageController)page).SendAppearing();
                } while (_again);
            }
            finally { _refreshing = false; }
        }

        // Readies a page and the pages it contains as a renderer would; collects the visible ones.
        static void Show(Page page, List<Page> visible, Rectangle bounds)
        {
            if (page == null) return;
            page.IsPlatformEnabled = true;
            if (!Hooked.TryGetValue(page, out _))
            {
                Hooked.Add(page, null);
                page.PropertyChanged += OnPropertyChanged;
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed += OnNavigated;
                    navigation.Popped += OnNavigated;
                    navigation.PoppedToRoot += OnNavigated;
                }
            }
            if (page is MasterDetailPage md && md.Master != null && md.Detail != null)
            {
                ((IMasterDetailPageController)md).MasterBounds = MasterBounds;
                ((IMasterDetailPageController)md).DetailBounds = bounds;
            }
            if (visible != null)
            {
                page.Layout(bounds);
                visible.Add(page);
            }
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    Show(masterDetail.Master, visible, MasterBounds);
                    Show(masterDetail.Detail, visible, bounds);
                    break;
                case IPageContainer<Page> container: // NavigationPage and MultiPage: all children ready, current one shown
                    foreach (var child in ((IPageController)page).InternalChildren.OfType<Page>())
                        Show(child, child == container.CurrentPage ? visible : null, bounds);
                    break;
            }
        }

        // A child page's x:Name in its parent, e.g. " (LoginPage.PhoneNumberPage)", for the log.
        static string NameInParent(Page page)
        {
            var parent = page.Parent as Page;
            var field = parent?.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.GetValue(parent) == page);
            return field == null ? "" : $" ({parent.GetType().Name}.{field.Name})";
        }

        static void OnAlert(AlertArguments args)
        {
            // The alert never waits for a tap as on a phone: the next scripted answer is taken at
            // once, and only an answer equal to the Accept text gives true, so none queued or any
            // other text counts as Cancel.
            string answer = PhoneHost.NextAnswer();
            bool result = answer != null && answer == args.Accept;
            PhoneHost.Record(PhoneHost.Alerts, $"{args.Title}|{args.Message}");
            var buttons = string.Join(" ", new[] { args.Accept, args.Cancel }.Where(b => b != null).Select(b => $"[{b}]"));
            Console.WriteLine($"[alert] \"{args.Title}\" \"{args.Message}\" {buttons} -> {answer ?? args.Cancel}");
            UiThread.Post(() => args.SetResult(result));
        }

        static void OnActionSheet(ActionSheetArguments args)
        {
            // A scripted null dismisses the sheet without a choice (the back button).
            string answer = PhoneHost.ScriptedAnswers.TryDequeue(out var scripted) ? scripted : args.Cancel;
            var buttons = args.Buttons?.ToList() ?? new List<string>();
            PhoneHost.Record(PhoneHost.Alerts, $"{args.Title}|{string.Join(",", buttons)}");
            var shown = buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).Select(b => $"[{b}]");
            Console.WriteLine($"[action sheet] \"{args.Title}\" {string.Join(" ", shown)} -> {answer ?? "(dismissed)"}");
            // The scripted text becomes the choice even when it matches none of the buttons shown,
            // whereas on a phone the choice comes from a tap on the sheet.
            UiThread.Post(() => args.SetResult(answer));
        }
    }
}
