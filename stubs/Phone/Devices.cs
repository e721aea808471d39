// Stands in for the phone's device services the head supplies: the HUD overlay, the address book,
// the calendar, the maps app, the GPS and the push service (OneSignal).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Valnovik.Mobile;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Services;
using Xamarin.Forms;

namespace Valnovik.Phone
{
    public sealed class PhoneHud : IHud
    {
        internal static readonly List<string> Log = new List<string>();
        internal static volatile bool Showing;

        public void SetOptions(HudOptions options) { }

        public void ShowProgess(string message)
        {
            Showing = true;
            PhoneHost.Record(Log, $"show: {message}");
            Console.WriteLine($"[hud] {message ?? "(busy)"}");
        }

        public void Dismiss()
        {
            Showing = false;
            PhoneHost.Record(Log, "dismissed");
            Console.WriteLine("[hud] dismissed");
        }
    }

    /// <summary>The address book: the JSON file VALNOVIK_CONTACTS names; no file: access denied.</summary>
    public sealed class AddressBook : IContacts
    {
        sealed class Entry
        {
            public int Id { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string AlternateName { get; set; }
            public List<Number> Numbers { get; set; }
        }

        sealed class Number
        {
            public string Label { get; set; }
            public string Value { get; set; }
        }

        static string FilePath => Environment.GetEnvironmentVariable("VALNOVIK_CONTACTS");

        public ContactPermissionStatus PermissionStatus =>
            !string.IsNullOrEmpty(FilePath) && File.Exists(FilePath) ? ContactPermissionStatus.Allowed : ContactPermissionStatus.Denied;

        public void GetContacts(Action<bool, IReadOnlyList<Contact>> onComplete)
        {
            Task.Run(() =>
            {
                List<Contact> contacts = null;
                if (PermissionStatus == ContactPermissionStatus.Allowed)
                {
                    try
                    {
                        var entries = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath),
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                        contacts = entries.Select(e => new Contact(e.Id, e.FirstName, e.LastName, e.AlternateName)
                        {
                            PhoneNumbers = (e.Numbers ?? new List<Number>())
                                .Select(n => new PhoneNumber { Label = n.Label, Value = n.Value }).ToList()
                        }).ToList();
                    }
                    catch (Exception e) when (e is IOException || e is JsonException)
                    {
                        Console.WriteLine($"[contacts] cannot read {FilePath}: {e.Message}");
                    }
                }
                Console.WriteLine(contacts == null ? "[contacts] access denied" : $"[contacts] {contacts.Count} contacts read");
                onComplete(contacts != null, contacts ?? new List<Contact>());
            });
        }
    }

    /// <summary>The calendar: events (VEVENT) and reminders (VTODO) go to calendar.ics in the data folder.</summary>
    public sealed class CalendarApp : ICalendar
    {
        public static string FilePath => Path.Combine(PhoneHost.DataFolder, "calendar.ics");

        public Task<bool> InsertEventAsync(string title, string address, DateTime startDate, DateTime endDate) =>
            Append("VEVENT", $"SUMMARY:{Escape(title)}", $"LOCATION:{Escape(address)}",
                $"DTSTART:{Utc(startDate)}", $"DTEND:{Utc(endDate)}");

        public Task<bool> InsertReminderAsync(string title, DateTime date) =>
            Append("VTODO", $"SUMMARY:{Escape(title)}", $"DUE:{Utc(date)}");

        static async Task<bool> Append(string component, params string[] lines)
        {
            await Task.Yield();
            lock (typeof(CalendarApp))
            {
                Directory.CreateDirectory(PhoneHost.DataFolder);
                var text = File.Exists(FilePath)
                    ? File.ReadAllText(FilePath).Replace("END:VCALENDAR\r\n", "")
                    : "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Valnovik//Phone//EN\r\n";
                var entry = new StringBuilder($"BEGIN:{component}\r\nUID:{Guid.NewGuid()}\r\nDTSTAMP:{Utc(DateTime.UtcNow)}\r\n");
                foreach (var line in lines) entry.Append(line).Append("\r\n");
                entry.Append($"END:{component}\r\n");
                File.WriteAllText(FilePath, text + entry + "END:VCALENDAR\r\n");
            }
            Console.WriteLine($"[calendar] {component} {string.Join(" ", lines)}");
            return true;
        }

        static string Utc(DateTime date) => date.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);

        static string Escape(string text) => (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r", "").Replace("\n", "\\n");
    }

    /// <summary>The maps app: opens a directions URI.</summary>
    public sealed class MapsApp : IMaps
    {
        /// <summary>
        /// Device.OpenUri reaches PhonePlatformServices.OpenUriAction, which only records and
        /// prints the URI, so no maps app or browser opens, unlike Xamarin.Forms on a phone.
        /// </summary>
        public void OpenMapsWithDirections(string name, double latitude, double longitude) =>
            Device.OpenUri(new Uri(string.Format(CultureInfo.InvariantCulture,
                "https://maps.example/dir/?destination={0},{1}&name={2}", latitude, longitude, Uri.EscapeDataString(name ?? ""))));
    }

    /// <summary>The GPS: the position VALNOVIK_LOCATION gives ("lat,lon"); unset: no position (null).</summary>
    public sealed class Gps : IUserLocationProvider
    {
        public async Task<UserLocation> GetUserLocationAsync(TimeSpan? timeout = null)
        {
            await Task.Delay(10);
            var parts = (Environment.GetEnvironmentVariable("VALNOVIK_LOCATION") ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                Console.WriteLine($"[gps] {latitude.ToString(CultureInfo.InvariantCulture)},{longitude.ToString(CultureInfo.InvariantCulture)}");
                return new UserLocation { Latitude = latitude, Longitude = longitude };
            }
            Console.WriteLine("[gps] no position");
            return null;
        }
    }

    /// <summary>The push service: one push id per phone, kept in push-id.txt in the data folder.</summary>
    public sealed class PushService : IPushService
    {
        public void Register()
        {
            Task.Run(() =>
            {
                string id;
                lock (typeof(PushService))
                {
                    var path = Path.Combine(PhoneHost.DataFolder, "push-id.txt");
                    id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (id == "")
                    {
                        // The push id is a random GUID made and kept locally with no server
                        // contact, whereas OneSignal assigns the id when the device registers with
                        // its service.
                        id = Guid.NewGuid().ToString();
                        Directory.CreateDirectory(PhoneHost.DataFolder);
                        File.WriteAllText(path, id);
                    }
                }
                Console.WriteLine($"[push] registered, push id {id}");
                Device.BeginInvokeOnMainThread(() =>
                    MessagingCenter.Send<Application, string>(Application.Current, Messaging.PushIdAvailable, id));
            });
        }
    }
}
