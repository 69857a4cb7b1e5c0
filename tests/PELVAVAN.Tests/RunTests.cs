/*
 * Tests the three savers and the run report. FileSaver renames a file in its own folder.
 * FileCopySaver copies into a fixed folder. FileSubDirCopySaver copies into a named subfolder of
 * the file's folder. Each saver returns its target folder from GetNewFileLocation and sets
 * NewLocation once SaveFile succeeds. RenamingReport writes the file count, one line per file and
 * the totals.
 */
using System;
using System.IO;
using PELVAVAN.HelpClasses;
using PELVAVAN.MainObjects.Savers;
using Xunit;

namespace PELVAVAN.Tests
{
    /// <summary>
    /// The savers ExecutionWindow picks from the destination settings, and the run's report.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// Wraps an existing file with the name a saver should give it.
        /// </summary>
        static FilesManager.FileInfoData Renamed(string path, string newName)
        {
            return new FilesManager.FileInfoData(path) { NewName = newName };
        }

        [Fact]
        public void FileSaverRenamesInPlace()
        {
            using (var folder = new TempFolder())
            {
                var saver = new FileSaver();
                var file = Renamed(folder.File("a.txt"), "b.txt");
                // Renaming in place targets the file's own folder.
                Assert.Equal(folder.Path, saver.GetNewFileLocation(file));

                saver.SaveFile(file);
                Assert.False(File.Exists(Path.Combine(folder.Path, "a.txt")));
                Assert.True(File.Exists(Path.Combine(folder.Path, "b.txt")));
                Assert.Equal(folder.Path, file.NewLocation);

                // Saving under the unchanged name does not throw, and the file stays where it was.
                var same = Renamed(folder.File("c.txt"), "c.txt");
                saver.SaveFile(same);
                Assert.True(File.Exists(Path.Combine(folder.Path, "c.txt")));
            }
        }

        [Fact]
        public void FileCopySaverCopiesIntoTheFolderAndRefusesAnExistingTarget()
        {
            using (var folder = new TempFolder())
            using (var target = new TempFolder())
            {
                var saver = new FileCopySaver(target.Path);
                var file = Renamed(folder.File("a.txt"), "b.txt");
                Assert.Equal(target.Path, saver.GetNewFileLocation(file));

                saver.SaveFile(file);
                // The source is kept, so this saver copies rather than moves.
                Assert.True(File.Exists(Path.Combine(folder.Path, "a.txt")));
                Assert.True(File.Exists(Path.Combine(target.Path, "b.txt")));
                Assert.Equal(target.Path, file.NewLocation);

                // A second save targets the b.txt already copied, and the copy does not overwrite
                // it, so it throws IOException.
                Assert.Throws<IOException>(() => saver.SaveFile(file));
            }
        }

        [Fact]
        public void FileSubDirCopySaverCopiesIntoOneSubfolder()
        {
            using (var folder = new TempFolder())
            {
                // "out" is resolved against each file's own folder, giving folder/out here.
                var saver = new FileSubDirCopySaver("out");
                var first = Renamed(folder.File("a.txt"), "1.txt");
                var second = Renamed(folder.File("b.txt"), "2.txt");
                string sub = Path.Combine(folder.Path, "out");
                Assert.Equal(sub, saver.GetNewFileLocation(first));

                saver.SaveFile(first);
                // The second save succeeds after the first has created the subfolder, and both
                // copies land in the same place.
                saver.SaveFile(second);
                Assert.True(File.Exists(Path.Combine(sub, "1.txt")));
                Assert.True(File.Exists(Path.Combine(sub, "2.txt")));
                Assert.True(File.Exists(Path.Combine(folder.Path, "a.txt")));
                Assert.Equal(sub, second.NewLocation);
            }
        }

        [Fact]
        public void ReportCountsAndSaves()
        {
            using (var folder = new TempFolder())
            {
                var done = Renamed(folder.File("a.txt"), "b.txt");
                // Only the successful file gets NewLocation; the failed one is logged with the
                // exception message instead of a new path.
                done.NewLocation = folder.Path;
                var failed = Renamed(folder.File("c.txt"), "d.txt");

                var report = new RenamingReport();
                // The count from addFilesCount heads the report, and done adds the totals, with
                // success and error counts split by whether an exception was passed.
                report.addFilesCount(2);
                report.addRenameFileDetails(done);
                report.addRenameFileDetails(failed, new Exception("denied"));
                report.done();
                string path = Path.Combine(folder.Path, "report.txt");
                report.save(path);

                // Each line ends with "\n" only, and a success line shows the old path, " ===> "
                // and NewLocation joined with NewName.
                Assert.Equal(
                    "Count of files: 2.\n" +
                    Path.Combine(folder.Path, "a.txt") + " ===> " + Path.Combine(folder.Path, "b.txt") + "\n" +
                    Path.Combine(folder.Path, "c.txt") + " ===> denied\n" +
                    "Total amount of processed files: 2.\nSuccess processed files: 1.\nError processed files: 1.\n",
                    File.ReadAllText(path));
            }
        }
    }
}
