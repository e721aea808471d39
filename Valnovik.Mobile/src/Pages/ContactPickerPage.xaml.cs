/*
 * Lets the user pick contacts, each with one chosen phone number, and hands the selection to
 * DoneAction. The view model comes from the dependency container and is released to it when the
 * page is finalized. Contacts load once the page is attached to a parent, and any contacts passed
 * to the constructor are then reapplied. Tapping a row toggles that contact, asking which number
 * to use when there are several.
 */
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static Plugin.DeviceInfo.CrossDeviceInfo;
using ListView = Xamarin.Forms.ListView;

namespace Valnovik.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPickerPage : ContentPage, INavigationModal
    {
        private readonly ContactPickerViewModel _viewModel;

        public System.Action CanceledAction { get; set; }
        public System.Action<IReadOnlyCollection<Contact>> DoneAction { get; set; }

        private readonly IReadOnlyCollection<Contact> _selectedContacts;

        public ContactPickerPage(IReadOnlyCollection<Contact> selectedContacts = null)
        {
            InitializeComponent();

            _selectedContacts = selectedContacts;
            _viewModel = DependencyContainer.Get<ContactPickerViewModel>(new { pageViewModelHandler = new PageViewModelHandler(this) });
            BindingContext = _viewModel;

            // On iOS 11 and later the safe-area setting insets the content. Earlier versions get a
            // fixed 20-unit top padding instead.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Current.VersionNumber.Major >= 11)
                {
                    On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
                }
                else
                {
                    Padding = new Thickness(0, 20, 0, 0);
                }
            }
        }

        ~ContactPickerPage()
        {
            DependencyContainer.Release(_viewModel);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent is null when the page is detached, so loading runs only on attachment, and
            // again on each new attachment.
            if (Parent != null)
            {
                // The alert is posted with BeginInvokeOnMainThread. Preselected contacts are
                // applied only after a successful load.
                _viewModel.LoadContacts(success =>
                {
                    if (!success)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert(Strings.Alert_Title_Generic, Strings.Error_ContactsNotAccessible, Strings.Common_OK);
                        });
                    }
                    else if (_selectedContacts != null)
                    {
                        _viewModel.SetSelectedContacts(_selectedContacts);
                    }
                });
            }
        }

        public void OnDone()
        {
            var selectedContacts = _viewModel.GetSelectedContacts();

            DoneAction?.Invoke(selectedContacts);
        }

        public async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            var contact = e.Item as ContactPickerItemViewModel;

            if (contact.IsSelected)
            {
                contact.IsSelected = false;
                return;
            }

            // With one number, index 0 is used without prompting. A negative index from the picker
            // leaves the contact unselected.
            int numberIndex = 0;
            if (contact.PhoneNumbers.Count > 1)
            {
                numberIndex = await PickNumberForContact(contact.PhoneNumbers);

                if (numberIndex < 0)
                {
                    return;
                }
            }

            contact.SelectedPhoneIndex = numberIndex;
            contact.IsSelected = true;
        }

        private async Task<int> PickNumberForContact(IReadOnlyCollection<PhoneNumber> numbers)
        {
            // Entries read "label - value". The picked text is mapped back by position, so
            // choosing the second entry returns 1. Cancel gives text not in the array, which
            // yields -1.
            var numberLabels = numbers.Select(m => $"{m.Label} - {m.Value}").ToArray();

            var pickedNumberLabel = await DisplayActionSheet(Strings.Contact_ActionSheetTitle, Strings.Common_Cancel, null, numberLabels);

            return Array.IndexOf(numberLabels, pickedNumberLabel);
        }
    }
}
