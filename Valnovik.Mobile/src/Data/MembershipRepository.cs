/*
 * Stores memberships in SQLite as one DbMembership row per merchant, with the membership held as
 * JSON. Every method uses Store, which stays null until the base class InitializeAsync has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valnovik.Mobile.Data.Models;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Data
{
    public class MembershipRepository : Repository, IMembershipRepository
    {
        protected override async Task CreateTablesAsync()
        {
            await Store.CreateTableAsync<DbMembership>();
        }

        public async Task SetMembershipsAsync(ICollection<MembershipData> memberships)
        {
            // This projection is lazy and is enumerated by InsertAll inside the transaction. Two
            // memberships with the same MerchantId collide on the primary key.
            var items = memberships.Select(m => new DbMembership() { Membership = m });

            await Store.RunInTransactionAsync(conn =>
            {
                // Deleting and then inserting in one transaction makes this a full replace, so
                // memberships missing from the input are removed.
                conn.DeleteAll<DbMembership>();
                conn.InsertAll(items);
            });
        }

        public async Task<List<MembershipData>> GetMembershipsAsync()
        {
            var all = await Store.Table<DbMembership>().ToListAsync();

            return all.Select(m => m.Membership).ToList();
        }

        public async Task<MembershipData> FindMembershipAsync(int id)
        {
            // id is a merchant id, because DbMembership keys its rows by MerchantId. If no row
            // matches, the result is null.
            var item = await Store.Table<DbMembership>().Where(m => m.Id == id).FirstOrDefaultAsync();

            return item?.Membership;
        }

        public async Task AddMembership(MembershipData membership)
        {
            await Store.InsertAsync(new DbMembership { Membership = membership });
        }

        public async Task UpdateMembershipAsync(MembershipData membership)
        {
            await Store.UpdateAsync(
                new DbMembership { Membership = membership });
        }

        public async Task RemoveMembershipAsync(int id)
        {
            // Only the key is set, which is all a delete by primary key needs.
            await Store.DeleteAsync(new DbMembership { Id = id });
        }
    }
}
