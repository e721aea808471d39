/*
 * Setup step in which the shown repositories open their store.
 */
using System.Threading.Tasks;

namespace Valnovik.Mobile.Data
{
    public interface IRepository
    {
        Task InitializeAsync();
    }
}
