/*
 * Holds the user's settings in a private Values object. That object is loaded from settings.json
 * when the instance is built, or takes its defaults when no file exists. Every property reads
 * Values directly, and every setter goes through Save, which applies the change and rewrites the
 * whole file under a lock. Reset swaps in defaults and writes them. The class is registered as a
 * single instance, so all consumers share these values.
 */
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Types;
using Xamarin.Forms;

namespace Valnovik.Mobile.Settings
{
    /// <summary>
    /// Kept as JSON in the app's data folder; every change is written at once.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        private const string FileName = "settings.json";

        private readonly IFileIO _fileIO;
        private Values _values;

        private class Values
        {
            public int UserId { get; set; }
            public string UserAuthToken { get; set; }
            public string UserFirstName { get; set; }
            public string UserLastName { get; set; }
            public string UserCountryCode { get; set; }
            public string UserPhoneNumber { get; set; }
            public DetailLevel DetailLevel { get; set; }
            public SortByOption SortByOption { get; set; }
            /// <summary>
            /// Json.NET starts from a new Values, so a saved file that lacks these two fields still
            /// loads them as true.
            /// </summary>
            public bool ShowUpcomingRewards { get; set; } = true;
            public bool ShowReferralOffers { get; set; } = true;
        }

        public AppSettings()
        {
            _fileIO = DependencyService.Get<IFileIO>();
            // The existence check and the read both resolve to GetAppDataPath()/settings.json. A
            // file that exists but does not parse throws from this constructor.
            _values = _fileIO.FileExists(_fileIO.GetDefaultFilePath(FileName))
                ? _fileIO.DeserializeFromFile<Values>(FileName)
                : new Values();
        }

        public int UserId { get => _values.UserId; set => Save(() => _values.UserId = value); }
        public string UserAuthToken { get => _values.UserAuthToken; set => Save(() => _values.UserAuthToken = value); }
        public string UserFirstName { get => _values.UserFirstName; set => Save(() => _values.UserFirstName = value); }
        public string UserLastName { get => _values.UserLastName; set => Save(() => _values.UserLastName = value); }
        public string UserCountryCode { get => _values.UserCountryCode; set => Save(() => _values.UserCountryCode = value); }
        public string UserPhoneNumber { get => _values.UserPhoneNumber; set => Save(() => _values.UserPhoneNumber = value); }
        public DetailLevel DetailLevel { get => _values.DetailLevel; set => Save(() => _values.DetailLevel = value); }
        public SortByOption SortByOption { get => _values.SortByOption; set => Save(() => _values.SortByOption = value); }
        public bool ShowUpcomingRewards { get => _values.ShowUpcomingRewards; set => Save(() => _values.ShowUpcomingRewards = value); }
        public bool ShowReferralOffers { get => _values.ShowReferralOffers; set => Save(() => _values.ShowReferralOffers = value); }

        public void Reset()
        {
            _values = new Values();
            // The empty change still writes, so the file ends up holding the defaults.
            Save(() => { });
        }

        private void Save(System.Action change)
        {
            // Concurrent setters take turns, so one change cannot land in the middle of another's
            // write. Getters are not locked.
            lock (this)
            {
                change();
                _fileIO.SerializeToFile(_values, FileName);
            }
        }
    }
}
