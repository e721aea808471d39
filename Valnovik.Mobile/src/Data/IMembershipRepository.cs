/*
 * Defines local membership storage: replace all, list, look up, add, update and remove.
 * MembershipRepository treats ids as merchant ids and needs the inherited InitializeAsync called
 * first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Data
{
    public interface IMembershipRepository : IRepository
    {
        Task SetMembershipsAsync(ICollection<MembershipData> memberships);

        Task<List<MembershipData>> GetMembershipsAsync();

        Task<MembershipData> FindMembershipAsync(int id);

        Task AddMembership(MembershipData membership);

        Task UpdateMembershipAsync(MembershipData membership);

        Task RemoveMembershipAsync(int id);
    }
}
