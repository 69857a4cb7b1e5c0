/*
 * Tests FilesManager. FileInfoData builds a file's name, extension, folder and human-readable
 * size, and a relative path is resolved against the current directory. ValidateFiles returns false
 * for a batch when any path in it is already in the shared singleton list.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PELVAVAN.Tests
{
    public class FilesTests
    {
        [Fact]
        public void FileInfoDataDescribesTheFile()
        {
            using (var folder = new TempFolder())
            {
                // 1572864 bytes is 1.5 × 1048576, and the expected "1 Mb" shows the half unit is
                // not rounded up; 1500 bytes likewise gives "1 Kb", and 12 stays in bytes.
                folder.File("big.bin", 1572864);
                string previous = Directory.GetCurrentDirectory();
                // The current directory is process-wide, so the relative "big.bin" resolves inside
                // the temp folder here, and the old directory is put back in finally.
                Directory.SetCurrentDirectory(folder.Path);
                try
                {
                    var file = new FilesManager.FileInfoData("big.bin");
                    Assert.Equal("big.bin", file.Name);
                    Assert.Equal(".bin", file.Extension);
                    Assert.Equal(Path.GetFullPath(folder.Path), file.Location);
                    Assert.Equal("1 Mb", file.Length);
                }
                finally
                {
                    Directory.SetCurrentDirectory(previous);
                }

                Assert.Equal("1 Kb", new FilesManager.FileInfoData(folder.File("k.bin", 1500)).Length);
                Assert.Equal("12 b", new FilesManager.FileInfoData(folder.File("b.bin", 12)).Length);
            }
        }

        [Fact]
        public void ValidateFilesRefusesAPathAlreadyListed()
        {
            using (var folder = new TempFolder())
            {
                string listed = folder.File("listed.txt");
                string other = folder.File("other.txt");
                FilesManager.Instance.AddFiles(new[] { listed });
                try
                {
                    // One already-listed path is enough to make the whole batch false, even with a
                    // new path beside it.
                    Assert.False(FilesManager.Instance.ValidateFiles(new List<string> { other, listed }));
                    Assert.True(FilesManager.Instance.ValidateFiles(new List<string> { other }));
                }
                finally
                {
                    // FilesManager.Instance is shared, so clearing it keeps the listed path from
                    // leaking into other tests.
                    FilesManager.Instance.Clear();
                }
            }
        }
    }
}
