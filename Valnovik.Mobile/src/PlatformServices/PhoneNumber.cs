namespace Valnovik.Mobile.PlatformServices
{
    /// <summary>
    /// One of a contact's numbers, as read from the address book.
    /// </summary>
    public class PhoneNumber
    {
        /// <summary>
        /// The address book's label for the number, such as "mobile".
        /// </summary>
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
