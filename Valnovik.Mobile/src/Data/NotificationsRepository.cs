/*
 * Keeps notifications in a SQLite table named after NotificationData, using hand-written SQL.
 * Column names come from nameof, so the SQL stays in step with the property names. Deletion is
 * soft: rows are flagged and the read filters them out, so a later batch update cannot bring them
 * back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnovik.Mobile.Data.Models;

namespace Valnovik.Mobile.Data
{
    public class NotificationsRepository : Repository, INotificationsRepository
    {
        protected override async Task CreateTablesAsync()
        {
            await Store.CreateTableAsync<NotificationData>();
        }

        public async Task<IList<NotificationData>> GetNotificationsAsync()
        {
            // Thirty days back from now in UTC. Rows with an older DateSent are left out of the
            // result but stay in the table.
            DateTime retentionStartDateUtc = DateTime.UtcNow.AddDays(-30);

            // COALESCE reads a NULL IsDeleted as 0. This matters because newly upserted rows get
            // NULL in that column.
            string query = string.Format(@"SELECT
                    [{0}], 
                    [{1}], 
                    [{2}], 
                    [{3}]
                FROM [{4}]
                WHERE COALESCE([{5}], 0) = 0
                    AND [{6}] >= ?",
                nameof(NotificationData.Id),
                nameof(NotificationData.MerchantId),
                nameof(NotificationData.Message),
                nameof(NotificationData.DateSent),
                nameof(NotificationData),
                nameof(NotificationData.IsDeleted),
                nameof(NotificationData.DateSent));

            return await Store.QueryAsync<NotificationData>(query, retentionStartDateUtc);
        }

        /// <summary>
        /// One transaction for the whole batch. INSERT OR REPLACE keys on Id, so a known
        /// notification is overwritten rather than duplicated, and keeps its IsDeleted flag.
        /// </summary>
        public async Task UpdateNotificationsAsync(ICollection<NotificationData> notifications)
        {
            // The fifth value is a subquery that reads the current IsDeleted for the same Id. It
            // gives NULL for a new notification and the stored flag for an existing one.
            string upsertQuery = string.Format(@"INSERT OR REPLACE INTO [{0}] 
                (
                    [{1}], 
                    [{2}], 
                    [{3}], 
                    [{4}],
                    [{5}]
                ) 
                VALUES (?, ?, ?, ?, (SELECT [{5}] FROM [{0}] WHERE [{1}] = ?))",
                nameof(NotificationData),
                nameof(NotificationData.Id),
                nameof(NotificationData.MerchantId),
                nameof(NotificationData.Message),
                nameof(NotificationData.DateSent),
                nameof(NotificationData.IsDeleted));

            await Store.RunInTransactionAsync(conn =>
            {
                foreach (var item in notifications)
                {
                    // Id is passed twice: once for the Id column and once for the WHERE clause of
                    // the subquery.
                    conn.Execute(upsertQuery, item.Id, item.MerchantId, item.Message, item.DateSent, item.Id);
                }
            });
        }

        public async Task SetNotificationDeletedAsync(int id)
        {
            // Flags the row instead of deleting it, so the Id stays known and later upserts keep
            // it hidden. An unknown id updates no rows.
            string query = string.Format(@"UPDATE [{0}] SET [{1}] = 1 WHERE [{2}] = ?",
                nameof(NotificationData),
                nameof(NotificationData.IsDeleted),
                nameof(NotificationData.Id));

            await Store.ExecuteAsync(query, id);
        }
    }
}
