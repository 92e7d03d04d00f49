/*
 * Covers the path value types and the path service. The tests resolve relative paths and log files
 * against the base and turn an absolute path back into a relative one. They also check that a base
 * path change is announced through the core publisher, and the slash and separator rules each path
 * type applies.
 */
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.IO.Paths.Messages;
using CalviTor.Patch.Core.Utilities.Messaging;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class PathsTests : RuntimeTestBase
    {
        [Fact]
        public void PathServiceResolvesPathsAgainstItsBase()
        {
            var pathService = Get<IPathService>();
            var basePath = new BasePath(WorkFolder);

            // The expected values put exactly one forward slash between WorkFolder and the rest of
            // the path.
            Assert.Equal(WorkFolder + "/builds/1.0/manifest.json", pathService.GetAbsolutePath(new RelativePath("builds/1.0/manifest.json")).ToString());
            Assert.Equal("builds/1.0", pathService.GetRelativePath(new AbsolutePath(basePath, "builds", "1.0")).ToString());
            Assert.Equal(WorkFolder + "/logs/patch.log", pathService.GetLogFilePath("patch.log").ToString());
        }

        [Fact]
        public void SetBasePathReachesTheSubscribersOfThePublisher()
        {
            // Messages are collected into a list so the assertion can check both how many were
            // published and their text.
            var announced = new List<string>();
            ((CorePublisher)Get<ICorePublisher>()).Subscribe<BasePathChangedMessage>(message => announced.Add(message.BasePath));

            Get<IPathService>().SetBasePath("/games/client");

            // The announced base gains a trailing slash, and the next assertion shows the service
            // now resolves paths against the new base.
            Assert.Equal(new[] { "/games/client/" }, announced);
            Assert.Equal("/games/client/a.txt", Get<IPathService>().GetAbsolutePath(new RelativePath("a.txt")).ToString());
        }

        [Fact]
        public void PathTypesKeepTheirSeparatorRules()
        {
            // A leading slash is dropped from a relative path, while AbsolutePath.From keeps it,
            // as seen below.
            Assert.Equal("a/b", new RelativePath("/a/b").ToString());
            // Backslashes become forward slashes, and a base path ends with exactly one slash
            // whether or not the input had one.
            Assert.Equal("C:/game/", new BasePath("C:\\game").ToString());
            Assert.Equal("root/", new BasePath("root/").ToString());
            Assert.Equal("root/a/b", new AbsolutePath(new BasePath("root"), "a").Combine("b").ToString());
            Assert.Equal("/root/a/b", AbsolutePath.From("/root/a").Combine("b").ToString());
            Assert.Equal("a/b", PathsUtility.AsRelative(AbsolutePath.From("C:\\game\\a\\b"), new BasePath("C:/game")).ToString());
            // A base path made relative to itself gives an empty relative path.
            Assert.Equal("", PathsUtility.AsRelative(new BasePath("C:/game"), new BasePath("C:/game")).ToString());
        }
    }
}
