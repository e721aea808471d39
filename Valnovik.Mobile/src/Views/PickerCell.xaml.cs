/*
 * Shows a cell with a label and a current value. Tapping it opens an action sheet listing Options,
 * stores the picked option in CurrentValue and then raises OnChanged. Options is the XAML content
 * property, so items written inside the cell's markup are added to the list built in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Valnovik.Mobile.Resources;

namespace Valnovik.Mobile.Views
{
    [ContentProperty(nameof(Options))]
    public partial class PickerCell : ViewCell
    {
        // STATIC VARIABLES //

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PickerCell));
        public static readonly BindableProperty CurrentValueProperty =
            BindableProperty.Create(nameof(CurrentValue), typeof(string), typeof(PickerCell));

        // INSTANCE VARIABLES //

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string CurrentValue
        {
            get { return (string)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }
        /// <summary>
        /// The list instance never changes after construction; callers and XAML add items to it.
        /// </summary>
        public List<string> Options { get; }

        // EVENTS //

        public event EventHandler OnChanged;

        // CONSTRUCTORS //

        public PickerCell()
        {
            InitializeComponent();
            // Bindings in the cell's XAML resolve against the cell's own Text and CurrentValue.
            BindingContext = this;

            Options = new List<string>();
        }

        // EVENT HANDLERS //

        private async void OnTapped(object sender, EventArgs e)
        {
            // Options is copied each tap, so later list changes appear next time; the null
            // argument omits a destruction button.
            string result = await Application.Current.MainPage.DisplayActionSheet(Text, Strings.Common_Cancel, null, Options.ToArray());
            // Choosing an option whose text equals the cancel caption is treated as cancelling, as
            // is dismissing the sheet without a choice (null).
            if (result == null || result == Strings.Common_Cancel) return;

            CurrentValue = result;
            // Raised after CurrentValue is set, so handlers read the new choice.
            OnChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
