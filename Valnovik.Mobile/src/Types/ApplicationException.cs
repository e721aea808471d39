namespace Valnovik.Mobile.Types
{
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }
}
