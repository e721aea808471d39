using System;
using System.Threading.Tasks;

namespace WhiteLabel.Shared.Services
{
	/// <summary>
	/// Signs a phone number in by a code sent by SMS.
	/// </summary>
	public interface IMobileVerificationService
	{
		/// <summary>
		/// Sends a code to the number and returns the request's id.
		/// </summary>
		Task<string> RequestVerificationCode(string number, string brand);

		/// <summary>
		/// Throws VerificationException when the code or the request doesn't match.
		/// </summary>
		Task CheckVerificationCode(string number, string code, string requestId);

		Task CancelVerificationRequest(string requestId);
	}

	public class VerificationException : Exception
	{
		/// <summary>
		/// True when the service could not be reached, rather than the code being wrong.
		/// </summary>
		public bool IsHttpError { get; }

		public VerificationException(string message, bool isHttpError = false) : base(message)
		{
			IsHttpError = isHttpError;
		}
	}

	public class NotCancelableVerificationException : VerificationException
	{
		public NotCancelableVerificationException(string message) : base(message) { }
	}

	public class ConcurrentVerificationException : VerificationException
	{
		public ConcurrentVerificationException(string message) : base(message) { }
	}
}
