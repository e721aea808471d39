/*
 * Notification row mapped by SQLite with Id as its key. IsDeleted hides a row instead of removing
 * it.
 */
using System;
using SQLite;

namespace Valnovik.Mobile.Data.Models
{
    public class NotificationData
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int MerchantId { get; set; }

        public string Message { get; set; }

        public DateTime DateSent { get; set; }

        public bool IsDeleted { get; set; }
    }
}
