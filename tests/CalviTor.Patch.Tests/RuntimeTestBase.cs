using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Example;

namespace CalviTor.Patch.Tests
{
    /// <summary>
    /// The services wired as the example program wires them, on a test server and a new temporary
    /// work folder.
    /// </summary>
    public abstract class RuntimeTestBase : IDisposable
    {
        protected readonly TestServer Server = new TestServer();
        protected readonly DownloadMetrics Metrics = new DownloadMetrics();
        protected readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "calvitor-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly RuntimeContext Context;

        protected RuntimeTestBase()
        {
            Directory.CreateDirectory(WorkFolder);
            Context = PatchRuntime.Create(Server.Url, WorkFolder, Metrics);
        }

        protected T Get<T>()
        {
            return Context.GetService<T>();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(WorkFolder, true);
        }
    }
}
