/*
 * Adds and cancels a membership, each identified by a merchant id.
 */
using System.Threading.Tasks;

namespace Valnovik.Mobile.Services
{
    public interface IMembershipService
    {
        Task AddMembershipAsync(int merchantId);
        Task CancelMembershipAsync(int merchantId);
    }
}
