// Stands in for the SMS sign-in service (a verification API the head calls) and the phone that
// receives the SMS: codes are printed and kept so tests can read them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WhiteLabel.Shared.Services;

namespace Valnovik.Phone
{
    public sealed class SmsVerificationService : IMobileVerificationService
    {
        sealed class Request
        {
            public string Number;
            public string Code;
        }

        static readonly Dictionary<string, Request> Pending = new Dictionary<string, Request>(); // by request id
        static readonly Dictionary<string, string> LastCodes = new Dictionary<string, string>(); // by number digits
        static readonly Random Random = new Random();

        static string Digits(string number) => new string((number ?? "").Where(char.IsDigit).ToArray());

        public static string LastCode(string number)
        {
            lock (Pending) return LastCodes.TryGetValue(Digits(number), out var code) ? code : null;
        }

        internal static void Reset()
        {
            lock (Pending) { Pending.Clear(); LastCodes.Clear(); }
        }

        public async Task<string> RequestVerificationCode(string number, string brand)
        {
            await Task.Delay(20);
            var digits = Digits(number);
            string id, code;
            lock (Pending)
            {
                if (Pending.Values.Any(r => r.Number == digits))
                    throw new ConcurrentVerificationException($"A verification of {number} is already in progress.");
                id = Guid.NewGuid().ToString();
                code = Random.Next(10000).ToString("D4");
                Pending[id] = new Request { Number = digits, Code = code };
                LastCodes[digits] = code;
            }
            Console.WriteLine($"[sms] to +{digits}: Your {brand} code is {code}");
            return id;
        }

        public async Task CheckVerificationCode(string number, string code, string requestId)
        {
            await Task.Delay(20);
            lock (Pending)
            {
                if (requestId == null || !Pending.TryGetValue(requestId, out var request)
                    || request.Number != Digits(number) || request.Code != code?.Trim())
                    throw new VerificationException("The code does not match.", isHttpError: false);
                Pending.Remove(requestId);
            }
        }

        public async Task CancelVerificationRequest(string requestId)
        {
            await Task.Delay(20);
            lock (Pending)
            {
                if (requestId == null || !Pending.Remove(requestId))
                    throw new NotCancelableVerificationException($"The request {requestId} cannot be cancelled.");
            }
        }
    }
}
