/*
 * Checks the directory service against the real work folder of the shared runtime test base.
 * Fixtures are made with plain System.IO, and results are read back through the service or
 * System.IO. The tests cover the create, exists and delete cycle, the AlreadyExists and
 * DoesNotExist results, what IsEmpty counts, recursive copy and move, clearing, and deleting
 * subfolders by pattern.
 */
using CalviTor.Patch.Core.IO.Directories;
using CalviTor.Patch.Core.IO.Paths;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class DirectoriesTests : RuntimeTestBase
    {
        private IDirectoryService Directories => Get<IDirectoryService>();

        /// <summary>
        /// Creates the parent folders first because File.WriteAllText does not. Each file's content
        /// is its own relative path, so a later read shows which source a copy or move came from.
        /// </summary>
        private void CreateFile(string relativePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(WorkFolder, relativePath))!);
            File.WriteAllText(Path.Combine(WorkFolder, relativePath), relativePath);
        }

        [Fact]
        public void DirectoryServiceManagesFoldersUnderTheBase()
        {
            RelativePath folder = "game/data";

            Assert.True(Directories.Create(folder).IsOk);
            Assert.True(Directories.Exists(folder));
            // A folder that was just created reads as empty, and Ok is read directly because the
            // call succeeded.
            Assert.True(Directories.IsEmpty(folder).Ok);
            Assert.True(Directories.IsWriteable(folder));
            Assert.True(Directories.Delete(folder).IsOk);
            Assert.False(Directories.Exists(folder));
            // A second delete reports DoesNotExist instead of throwing.
            Assert.Equal(DirectoryServiceError.DoesNotExist, Directories.Delete(folder).Error);
        }

        [Fact]
        public void CreateAndIsEmptyTellWhatIsThere()
        {
            RelativePath folder = "game";
            // Creating game/sub also creates its parent game, so the following Create of game
            // reports AlreadyExists.
            Directories.Create(new RelativePath("game/sub"));

            Assert.Equal(DirectoryServiceError.AlreadyExists, Directories.Create(folder).Error);
            // game holds only a subfolder: it is empty when only files count and not empty once
            // directories count.
            Assert.True(Directories.IsEmpty(folder).Ok);
            Assert.False(Directories.IsEmpty(folder, alsoCountDirectories: true).Ok);
            Assert.Equal(DirectoryServiceError.DoesNotExist, Directories.IsEmpty(new RelativePath("none")).Error);
        }

        [Fact]
        public void CopyMoveAndClearKeepTheFilesWhereAsked()
        {
            CreateFile("source/a.txt");
            CreateFile("source/sub/b.txt");

            Assert.True(Directories.Copy(new RelativePath("source"), new RelativePath("copy")).IsOk);
            // The copy is recursive: the nested file arrives with the content it had under source.
            Assert.Equal("source/sub/b.txt", File.ReadAllText(Path.Combine(WorkFolder, "copy/sub/b.txt")));

            Assert.True(Directories.Move(new RelativePath("source"), new RelativePath("moved")).IsOk);
            Assert.False(Directories.Exists(new RelativePath("source")));
            // The content still names the source path, which shows the files were moved rather
            // than rewritten.
            Assert.Equal("source/a.txt", File.ReadAllText(Path.Combine(WorkFolder, "moved/a.txt")));
            Assert.Equal("source/sub/b.txt", File.ReadAllText(Path.Combine(WorkFolder, "moved/sub/b.txt")));

            Assert.True(Directories.Clear(new RelativePath("copy")).IsOk);
            Assert.True(Directories.Exists(new RelativePath("copy")));
            // Clear removed the subfolder as well, because the folder is empty even when
            // directories are counted.
            Assert.True(Directories.IsEmpty(new RelativePath("copy"), alsoCountDirectories: true).Ok);
        }

        [Fact]
        public void DeleteByPatternRemovesOnlyTheMatchingFolders()
        {
            CreateFile("builds/1.0.tmp/a.txt");
            Directory.CreateDirectory(Path.Combine(WorkFolder, "builds/1.1.tmp"));
            Directory.CreateDirectory(Path.Combine(WorkFolder, "builds/1.1"));

            // Only the top-level folders matching *.tmp go, including 1.0.tmp with its file; 1.1
            // doesn't match and stays.
            Assert.True(Directories.Delete(new RelativePath("builds"), "*.tmp", SearchOption.TopDirectoryOnly).IsOk);

            Assert.Equal(new[] { "1.1" }, Directory.GetDirectories(Path.Combine(WorkFolder, "builds")).Select(Path.GetFileName));
        }
    }
}
