// Stands in for the phone's launcher and the Android head (MainActivity/Forms.Init): sets the
// platform up, starts the app, and keeps what the phone showed (alerts, opened URIs, HUD, SMS) for tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Valnovik.Mobile;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valnovik.Phone
{
    public static class PhoneHost
    {
        static bool _initialized;

        /// <summary>Every alert ("Title|Message") and action sheet ("Title|Button1,Button2") shown.</summary>
        public static readonly List<string> Alerts = new List<string>();
        /// <summary>Every URI the phone was asked to open (Device.OpenUri, the maps app).</summary>
        public static readonly List<string> OpenedUris = new List<string>();
        /// <summary>Button texts answering the next alerts/action sheets, in order; null dismisses an action sheet; empty: Cancel.</summary>
        public static readonly ConcurrentQueue<string> ScriptedAnswers = new ConcurrentQueue<string>();
        /// <summary>HUD calls: "show: MESSAGE" and "dismissed".</summary>
        public static List<string> HudLog => PhoneHud.Log;
        public static bool HudShowing => PhoneHud.Showing;
        /// <summary>Exceptions that escaped work on the UI thread (a crash on a real phone).</summary>
        public static List<Exception> Crashes => UiThread.Crashes;

        /// <summary>The app's data folder: VALNOVIK_DATA, or LocalApplicationData/Valnovik.</summary>
        public static string DataFolder =>
            Environment.GetEnvironmentVariable("VALNOVIK_DATA") is string data && data != ""
                ? data
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valnovik");

        /// <summary>Answers the next alert or action sheet by pressing the button with this text.</summary>
        public static void Answer(string button) => ScriptedAnswers.Enqueue(button);

        /// <summary>The last SMS code sent to the number (any format: digits are compared), or null.</summary>
        public static string LastCode(string number) => SmsVerificationService.LastCode(number);

        /// <summary>Empties the records above, the scripted answers and the pending SMS requests.</summary>
        public static void Reset()
        {
            lock (Alerts) Alerts.Clear();
            lock (OpenedUris) OpenedUris.Clear();
            lock (HudLog) HudLog.Clear();
            lock (Crashes) Crashes.Clear();
            ScriptedAnswers.Clear();
            SmsVerificationService.Reset();
        }

        /// <summary>
        /// Launches the app as the phone does (the platform is set up once per process). Again: a
        /// restart with a fresh App. With appLink, hands the link to the app once it is up.
        /// </summary>
        public static App Start(string appLink = null)
        {
            Init();
            var app = Invoke(() =>
            {
                // A restart: the old app's process is gone, so the phone's messages no longer reach it.
                if (Application.Current is Application old)
                {
                    MessagingCenter.Unsubscribe<Application, string>(old, Messaging.PushIdAvailable);
                    MessagingCenter.Unsubscribe<Application, PushPayload>(old, Messaging.PushNotificationOpened);
                }
                var created = new App();
                Screen.Attach(created);
                created.SendStart();
                return created;
            });
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (appLink != null)
            {
                Console.WriteLine($"[link] {appLink}");
                UiThread.Post(() => app.HandleAppLink(appLink));
            }
            return app;
        }

        /// <summary>The user opens a push notification.</summary>
        public static void OpenNotification(PushPayload payload)
        {
            Console.WriteLine($"[push] notification opened: {payload.Category} app {payload.AppId}");
            Invoke(() => MessagingCenter.Send<Application, PushPayload>(Application.Current, Messaging.PushNotificationOpened, payload));
        }

        /// <summary>Runs on the UI thread and waits for it; exceptions are rethrown here.</summary>
        public static void Invoke(Action action) => UiThread.Invoke(action);
        public static T Invoke<T>(Func<T> func) => UiThread.Invoke(func);

        /// <summary>Polls the condition on the UI thread until it is true (true) or the time is up (false).</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (Invoke(condition)) return true;
                if (clock.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(25);
            }
        }

        internal static string NextAnswer() => ScriptedAnswers.TryDequeue(out var answer) ? answer : null;

        internal static void Record<T>(List<T> list, T entry) { lock (list) list.Add(entry); }

        internal static void RecordOpenedUri(Uri uri)
        {
            Record(OpenedUris, uri.OriginalString);
            Console.WriteLine($"[open] {uri.OriginalString}");
        }

        // Once per process: what Forms.Init and the head's setup do on the phone.
        static void Init()
        {
            lock (Alerts)
            {
                if (_initialized) return;
                _initialized = true;
            }
            UiThread.EnsureStarted();
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            DependencyService.Register<IDeserializer, PhoneDeserializer>();
            DependencyService.Register<IHud, PhoneHud>();
            DependencyService.Register<IContacts, AddressBook>();
            DependencyService.Register<ICalendar, CalendarApp>();
            DependencyService.Register<IMaps, MapsApp>();
            DependencyService.Register<IUserLocationProvider, Gps>();
            DependencyService.Register<IPushService, PushService>();
            DependencyService.Register<IMobileVerificationService, SmsVerificationService>();
            Screen.Init();
        }
    }
}
