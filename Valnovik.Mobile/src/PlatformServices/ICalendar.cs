/*
 * Platform calendar access. Both inserts run asynchronously and give the caller a boolean result.
 */
using System;
using System.Threading.Tasks;

namespace Valnovik.Mobile.PlatformServices
{
    public interface ICalendar
    {
        Task<bool> InsertEventAsync(string title, string address, DateTime startDate, DateTime endDate);
        Task<bool> InsertReminderAsync(string title, DateTime date);
    }
}
