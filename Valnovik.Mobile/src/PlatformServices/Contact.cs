/*
 * Holds a contact's name fields and phone numbers, and builds a display name from them on first
 * request, caching it together with a flag for the fallback case.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valnovik.Mobile.PlatformServices
{
    public class Contact
    {
        /// <summary>
        /// Cached result of GetDisplayName; null until the first call, after which later changes to
        /// PhoneNumbers are not reflected.
        /// </summary>
        private string _displayName;
        /// <summary>
        /// Set only in the fallback branch where no name part was found; otherwise stays false.
        /// </summary>
        private bool _displayNameIsPhoneNumber;

        public int Id { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string AlternateName { get; private set; }

        public IReadOnlyList<PhoneNumber> PhoneNumbers { get; set; }

        public Contact(int id, string firstName, string lastName, string alternateName)
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            AlternateName = alternateName;
        }

        public string GetDisplayName(out bool isPhoneNumber)
        {
            if (_displayName == null)
            {
                var nameParts = new List<string>();
                if (!string.IsNullOrEmpty(FirstName))
                    nameParts.Add(FirstName);

                if (!string.IsNullOrEmpty(LastName))
                    nameParts.Add(LastName);

                // AlternateName is used only when both first and last names are null or empty.
                if (nameParts.Count == 0 && !string.IsNullOrEmpty(AlternateName))
                    nameParts.Add(AlternateName);

                // still nothing! Get the first phone number as the name
                if (nameParts.Count == 0)
                {
                    var number = PhoneNumbers.FirstOrDefault();
                    // Uses the first entry's Value, or a resource string when the list is empty.
                    var numberString = (number != null) ? number.Value : Resources.Strings.Contact_UnknownName;
                    nameParts.Add(numberString);
                    _displayNameIsPhoneNumber = true;
                }

                // Example: first "Ana" with an empty last name gives "Ana", while first "Ana" and
                // last "Ruiz" give "Ana Ruiz".
                _displayName = string.Join(" ", nameParts);
            }

            isPhoneNumber = _displayNameIsPhoneNumber;
            return _displayName;
        }
    }
}
