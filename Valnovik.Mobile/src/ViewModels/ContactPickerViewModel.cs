using System;
using System.Collections.Generic;
using System.Linq;
using Valnovik.Mobile.Components;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// The address book grouped by initial, for choosing contacts and one number of each.
    /// </summary>
    public class ContactPickerViewModel : BaseViewModel
    {
        public ObservableCollectionEx<ContactPickerGroup> Groups { get; }

        private IEnumerable<ContactPickerItemViewModel> Items => Groups.SelectMany(m => m);

        public ContactPickerViewModel(IViewModelHandler pageViewModelHandler)
            : base(pageViewModelHandler)
        {
            Groups = new ObservableCollectionEx<ContactPickerGroup>();
        }

        /// <summary>
        /// onComplete runs on the UI thread after Groups is filled, so a selection can be applied
        /// from it.
        /// </summary>
        public void LoadContacts(Action<bool> onComplete)
        {
            DependencyService.Get<IContacts>().GetContacts((success, contacts) =>
            {
                // Contacts without a number cannot be chosen, since a number is what gets picked.
                var groups = (contacts ?? new List<Contact>())
                    .Where(m => m.PhoneNumbers != null && m.PhoneNumbers.Count > 0)
                    .Select(m => new ContactPickerItemViewModel(m))
                    .OrderBy(m => m.FullName, StringComparer.CurrentCultureIgnoreCase)
                    .GroupBy(m => GetLabel(m.FullName))
                    .Select(m => new ContactPickerGroup(m.Key, m))
                    .ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    Groups.Replace(groups);
                    onComplete(success);
                });
            });
        }

        /// <summary>
        /// Each contact passed in carries only its chosen number; a number no longer in the address
        /// book falls back to the first one.
        /// </summary>
        public void SetSelectedContacts(IReadOnlyCollection<Contact> contacts)
        {
            foreach (var contact in contacts)
            {
                var item = Items.FirstOrDefault(m => m.Contact.Id == contact.Id);
                if (item == null)
                    continue;

                var number = contact.PhoneNumbers?.FirstOrDefault()?.Value;
                var index = item.PhoneNumbers.Select(m => m.Value).ToList().IndexOf(number);

                item.SelectedPhoneIndex = Math.Max(index, 0);
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// New Contact instances whose PhoneNumbers hold only the chosen number.
        /// </summary>
        public IReadOnlyCollection<Contact> GetSelectedContacts()
        {
            return Items
                .Where(m => m.IsSelected)
                .Select(m => m.GetSelectedContact())
                .ToList();
        }

        /// <summary>
        /// The upper-cased first letter of the name, or "#" when it does not start with a letter.
        /// </summary>
        private static string GetLabel(string name)
        {
            return !string.IsNullOrEmpty(name) && char.IsLetter(name[0])
                ? char.ToUpper(name[0]).ToString()
                : "#";
        }
    }

    public class ContactPickerGroup : List<ContactPickerItemViewModel>
    {
        public string Label { get; }

        public ContactPickerGroup(string label, IEnumerable<ContactPickerItemViewModel> items)
            : base(items)
        {
            Label = label;
        }
    }

    public class ContactPickerItemViewModel : BindableObject
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof (bool), typeof (ContactPickerItemViewModel), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((ContactPickerItemViewModel) bindable).OnPropertyChanged(nameof(CheckImage)));

        public Contact Contact { get; }

        public string FullName { get; }

        public IReadOnlyList<PhoneNumber> PhoneNumbers => Contact.PhoneNumbers;

        public int SelectedPhoneIndex { get; set; }

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public string CheckImage => IsSelected ? "CheckOn" : "CheckOff";

        public ContactPickerItemViewModel(Contact contact)
        {
            Contact = contact;
            FullName = contact.GetDisplayName(out _);
        }

        public Contact GetSelectedContact()
        {
            return new Contact(Contact.Id, Contact.FirstName, Contact.LastName, Contact.AlternateName)
            {
                PhoneNumbers = new[] { PhoneNumbers[SelectedPhoneIndex] }
            };
        }
    }
}
