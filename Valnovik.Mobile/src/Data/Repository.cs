/*
 * Base for repositories that open a DataStore once and create their tables on the first
 * InitializeAsync. A one-slot semaphore handles callers one at a time, so concurrent first calls
 * create the store only once and later calls return after the null check.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Valnovik.Mobile.Data
{
    public abstract class Repository : IRepository
    {
        private readonly SemaphoreSlim _lock;

        protected DataStore Store { get; private set; }

        protected Repository()
        {
            _lock = new SemaphoreSlim(1);
        }

        protected abstract Task CreateTablesAsync();

        public async Task InitializeAsync()
        {
            await _lock.WaitAsync();

            if (Store == null)
            {
                Store = DataStore.Create();

                await CreateTablesAsync();
            }

            _lock.Release();
        }
    }
}
