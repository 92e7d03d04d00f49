/*
 * Verifies that the compound network checker initializes every registered checker and reports the
 * network as available when at least one checker does. It reports unavailable when every checker
 * says no or when no checker is registered. FixedChecker returns a preset answer and records
 * whether Initialize ran.
 */
using CalviTor.Patch.Core.IO.Networks;
using CalviTor.Patch.Core.Runtimes;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class NetworksTests
    {
        private class FixedChecker : INetworkChecker
        {
            private readonly bool _available;

            public bool Initialized { get; private set; }

            public FixedChecker(bool available)
            {
                _available = available;
            }

            public void Initialize()
            {
                Initialized = true;
            }

            public void ToggleLogging(bool enabled)
            {
            }

            public Task<bool> IsNetworkAvailableAsync(CancellationToken token)
            {
                return Task.FromResult(_available);
            }
        }

        /// <summary>
        /// A fresh compound checker is built per call so registrations from earlier cases never
        /// carry over. Assert.All runs before the availability query, proving Initialize reached
        /// each registered checker.
        /// </summary>
        private static async Task<bool> CheckAsync(params FixedChecker[] checkers)
        {
            var compound = new CompoundNetworkChecker(new RuntimeContext());
            foreach (var checker in checkers)
            {
                compound.RegisterChecker(checker);
            }

            compound.Initialize();
            Assert.All(checkers, checker => Assert.True(checker.Initialized));

            return await compound.IsNetworkAvailableAsync(CancellationToken.None);
        }

        [Fact]
        public async Task CompoundCheckerIsAvailableWhenAnyCheckerIs()
        {
            Assert.True(await CheckAsync(new FixedChecker(false), new FixedChecker(true)));
            Assert.False(await CheckAsync(new FixedChecker(false), new FixedChecker(false)));
            // With no checkers registered the expected answer is false.
            Assert.False(await CheckAsync());
        }
    }
}
