/*
 * Combines several network checkers into one answer: it starts every registered checker at the
 * same time, waits for all of them, and reports the network as available when at least one says
 * so. Checkers must be registered before Initialize to be initialized here, and a checker with no
 * registered members yields false.
 */
using CalviTor.Patch.Core.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalviTor.Patch.Core.Runtimes;
using System.Threading;

namespace CalviTor.Patch.Core.IO.Networks
{
    public class CompoundNetworkChecker : BaseService<CompoundNetworkChecker>, INetworkChecker
    {
        private readonly List<INetworkChecker> _checkers;

        public CompoundNetworkChecker(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
            _checkers = new List<INetworkChecker>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only checkers registered by this point are initialized; later registrations are not.
            foreach (var checker in _checkers)
            {
                checker.Initialize();
            }
        }

        public void RegisterChecker(INetworkChecker checker)
        {
            _checkers.Add(checker);
        }

        public async Task<bool> IsNetworkAvailableAsync(CancellationToken token)
        {
            // Every checker is started before any is awaited, so the checks run together instead
            // of one after another.
            var tasks = new List<Task<bool>>(_checkers.Count);

            foreach (var checker in _checkers)
            {
                tasks.Add(checker.IsNetworkAvailableAsync(token));
            }

            // Waits for every check, even after one has already returned true; if any task faults,
            // this await rethrows and no result is returned.
            await Task.WhenAll(tasks);

            foreach (var task in tasks)
            {
                if (task.Result)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
