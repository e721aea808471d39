/*
 * Supplies a CancellationToken on request.
 */
using System.Threading;

namespace Valnovik.Mobile.Types
{
    public interface ICancellationTokenSource
    {
        CancellationToken GetCancellationToken();
    }
}
