/*
 * Checks the file service against the runtime test base's work folder, mixing service calls with
 * plain System.IO to set up or confirm files. One test takes a file through write, copy, rename,
 * truncate, metadata and delete. The others cover files created at a preset size or under missing
 * folders, tombstone deletion, and skipping operating-system files when collecting.
 */
using CalviTor.Patch.Core.IO.Files;
using CalviTor.Patch.Core.IO.Paths;
using Xunit;

namespace CalviTor.Patch.Tests
{
    public class FilesTests : RuntimeTestBase
    {
        private IFileService Files => Get<IFileService>();

        [Fact]
        public void FileServiceManagesFilesUnderTheBase()
        {
            RelativePath original = "a.txt";
            RelativePath copy = "copies/b.txt";
            RelativePath renamed = "copies/c.txt";
            // A fixed UTC time, so the LastWriting value from CollectInfo can be compared exactly.
            var lastWrite = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            Files.WriteContent(original, "content");
            Files.Copy(original, copy);
            Files.Rename(copy, renamed);
            // Truncate empties the original to zero bytes, while the renamed copy keeps its seven.
            Files.Truncate(original);
            Assert.True(Files.TrySetLastWrite(renamed, lastWrite));
            Assert.True(Files.TrySetAttributes(renamed, FileAttributes.ReadOnly));

            Assert.Equal("", Files.ReadContentAsString(original));
            using (var handle = Files.OpenRead(original))
            {
                Assert.Equal(0, handle.GetSize());
            }

            Assert.False(Files.Exists(copy));
            Assert.Equal("content"u8.ToArray(), Files.ReadContentAsBytes(renamed));
            // An absolute path into the work folder comes back from CollectInfo as a path relative
            // to the base.
            var info = Files.CollectInfo(AbsolutePath.From(WorkFolder + "/copies/c.txt"));
            // 7 is the byte length of content.
            Assert.Equal(("copies/c.txt", 7L, lastWrite), (info.RelativePath.ToString(), info.Size, info.LastWriting));
            Assert.True(info.Attributes.HasFlag(FileAttributes.ReadOnly));

            Assert.False(Files.IsLocked(renamed));
            // The file is read-only at this point, yet DeleteWithUnlock removes it; the empty
            // listing at the end proves both deletes worked.
            Files.DeleteWithUnlock(renamed);
            Files.Delete(original);
            Assert.Empty(Files.CollectFromDirectory(new BasePath(WorkFolder)));
        }

        [Fact]
        public void CreateAndWriteMakeWhatIsMissing()
        {
            // The handle reports 4096 before anything is written, and the file on disk still has
            // that length after the handle is disposed.
            using (var handle = Files.CreateWithSize(new RelativePath("blobs/a.data"), 4096))
            {
                Assert.Equal(4096, handle.GetSize());
            }

            Files.WriteContent(new RelativePath("new/folder/b.txt"), "text");

            Assert.Equal(4096, new System.IO.FileInfo(WorkFolder + "/blobs/a.data").Length);
            Assert.Equal("text", File.ReadAllText(WorkFolder + "/new/folder/b.txt"));
        }

        [Fact]
        public void DeleteTombstonesRemovesOnlyTombstones()
        {
            foreach (var name in new[] { "a.dll.tombstone", "b.dll.tombstone", "b.dll", "c.tombstone.txt" })
            {
                File.WriteAllText(Path.Combine(WorkFolder, name), name);
            }

            // Only the two names ending in .tombstone go. b.dll stays even though its tombstone
            // went, and c.tombstone.txt stays because the marker is not its extension.
            Assert.Equal(2, Files.DeleteTombstones(new BasePath(WorkFolder)));
            Assert.Equal(new[] { "b.dll", "c.tombstone.txt" }, Directory.GetFiles(WorkFolder).Select(Path.GetFileName).Order());
        }

        [Fact]
        public void CollectSkipsOperatingSystemFiles()
        {
            foreach (var name in new[] { ".DS_Store", "desktop.ini", "sub/.DS_Store", "sub/a.bin", "b.bin" })
            {
                Files.WriteContent(new RelativePath(name), "x");
            }

            // Both lists are sorted because listing order isn't part of the check; system files
            // are skipped at the top and in sub alike.
            var collected = Files.CollectFromDirectory(new BasePath(WorkFolder)).Select(path => path.ToString()).Order();
            var withInfo = Files.CollectFromDirectoryWithInfo(new BasePath(WorkFolder)).Select(info => info.RelativePath.ToString()).Order();

            Assert.Equal(new[] { "b.bin", "sub/a.bin" }, collected);
            Assert.Equal(collected, withInfo);
        }
    }
}
