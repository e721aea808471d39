using System;
using System.Threading.Tasks;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;

namespace Valnovik.Mobile
{
    /// <summary>
    /// Runs an action and reports its failure instead of letting it escape.
    /// </summary>
    public static class Run
    {
        /// <summary>
        /// Returns true when the action completed. A failure is reported and shown in one alert:
        /// the message of an ApplicationException, which also carries the server's errors, or the
        /// generic error for anything else.
        /// </summary>
        public static Task<bool> SafelyAsync(Func<Task> action)
        {
            return RunAsync(action, true);
        }

        /// <summary>
        /// As SafelyAsync, without the alert.
        /// </summary>
        public static Task<bool> SafelyAndSilentlyAsync(Func<Task> action)
        {
            return RunAsync(action, false);
        }

        private static async Task<bool> RunAsync(Func<Task> action, bool showAlert)
        {
            try
            {
                await action();
                return true;
            }
            catch (Exception ex)
            {
                Metrics.ReportException(ex);

                if (showAlert)
                {
                    var message = (ex as Types.ApplicationException)?.Message ?? Strings.Error_Generic;
                    await DependencyContainer.Get<IAlertService>().DisplayAlert(Strings.Alert_Title_Generic, message, Strings.Common_OK);
                }

                return false;
            }
        }
    }
}
