/*
 * Tests RecentFilesManager with a pipe-separated list. Repeats are dropped, the list is cut to
 * RecentFilesMaxCount, new or re-added paths move to the front, and saveMenuToSettings joins the
 * list with pipes. The shared settings limit is changed for the test and restored in finally.
 */
using PELVAVAN.Singletons;
using Xunit;

namespace PELVAVAN.Tests
{
    public class RecentFilesTests
    {
        [Fact]
        public void NewestFirstWithoutRepeatsUpToTheLimit()
        {
            var settings = Properties.Settings.Default;
            int maxCount = settings.RecentFilesMaxCount;
            var recent = RecentFilesManager.Instance;
            try
            {
                // With a limit of 3, the second "a" is dropped as a repeat and "d" falls past the
                // limit.
                settings.RecentFilesMaxCount = 3;
                recent.initRecentFilesMenu(@"C:\a.frmrnmr|C:\b.frmrnmr|C:\a.frmrnmr|C:\c.frmrnmr|C:\d.frmrnmr");
                Assert.Equal(new[] { @"C:\a.frmrnmr", @"C:\b.frmrnmr", @"C:\c.frmrnmr" }, recent.RecentFiles);

                // "e" goes first and pushes "c" off the end.
                recent.addNewRecentFile(@"C:\e.frmrnmr");
                Assert.Equal(new[] { @"C:\e.frmrnmr", @"C:\a.frmrnmr", @"C:\b.frmrnmr" }, recent.RecentFiles);

                // "b" is already listed, so it moves to the front instead of appearing twice.
                recent.addNewRecentFile(@"C:\b.frmrnmr");
                Assert.Equal(@"C:\b.frmrnmr|C:\e.frmrnmr|C:\a.frmrnmr", recent.saveMenuToSettings());

                recent.initRecentFilesMenu("");
                Assert.Empty(recent.RecentFiles);
            }
            finally
            {
                settings.RecentFilesMaxCount = maxCount;
            }
        }
    }
}
