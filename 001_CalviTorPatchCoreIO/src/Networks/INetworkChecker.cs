using System.Threading;
using System.Threading.Tasks;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Networks
{
    public interface INetworkChecker : IService
    {
        /// <summary>
        /// False when the checked address cannot be reached.
        /// </summary>
        Task<bool> IsNetworkAvailableAsync(CancellationToken token);
    }
}
