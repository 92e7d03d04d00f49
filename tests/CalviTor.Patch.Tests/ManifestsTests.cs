/*
 * Serves a build, a patch and a self-update manifest at the routes the fetcher is expected to
 * request, then checks the parsed fields of each result. It also checks that a version nobody
 * serves yields an error result instead of an exception.
 */
using CalviTor.Patch.Core.IO.Manifests;
using CalviTor.Patch.Core.Versioning;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class ManifestsTests : RuntimeTestBase
    {
        [Fact]
        public async Task FetcherReadsTheManifestsAtTheirRoutes()
        {
            Server.Serve("builds/1.0/manifest.json", "{ \"Version\": \"1.0\", \"Files\": [ { \"RelativePath\": \"data/a.bin\", \"Size\": 12 } ] }");
            Server.Serve("patches/1.0_1.1/manifest.json", "{ \"From\": \"1.0\", \"To\": \"1.1\", \"Files\": [] }");
            Server.Serve("updater/manifest.json", "{ \"Version\": \"2.0\", \"Files\": [ { \"RelativePath\": \"updater.dll\" } ] }");
            var fetcher = Get<IManifestFetcher>();

            var build = await fetcher.FetchBuildManifestAsync(new VersionText("1.0"), CancellationToken.None);
            var patch = await fetcher.FetchPatchManifestAsync(new VersionText("1.0"), new VersionText("1.1"), CancellationToken.None);
            var selfUpdate = await fetcher.FetchSelfUpdateManifestAsync(CancellationToken.None);
            // Nothing is served for 9.9, so the test server answers 404 and the result should
            // carry an error.
            var missing = await fetcher.FetchBuildManifestAsync(new VersionText("9.9"), CancellationToken.None);

            Assert.Equal("data/a.bin", build.Ok.Files.Single().RelativePath.ToString());
            Assert.Equal(12, build.Ok.Files.Single().Size);
            // Comparing tuples checks From and To in a single assertion.
            Assert.Equal(("1.0", "1.1"), (patch.Ok.From, patch.Ok.To));
            Assert.Equal("2.0", selfUpdate.Ok.Version);
            Assert.True(missing.IsError);
        }
    }
}
