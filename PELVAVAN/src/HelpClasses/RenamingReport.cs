/*
 * Builds a plain-text log of one renaming run. addFilesCount resets the counters and logs the file
 * count, and each addRenameFileDetails call logs one "source ===> target" or "source ===> error"
 * line and counts it as a success or a failure. done then appends the totals, and save writes the
 * whole log to a file.
 */
using System.Linq;
using System.Text;
using PELVAVAN.ModelClasses;
using PELVAVAN.MainObjects;
using System.IO;

namespace PELVAVAN.HelpClasses
{
    public class RenamingReport
    {
        private StringBuilder log_ = new StringBuilder();
        private int countFiles;
        private int sucessProcessedFiles;
        private int errorProcessedFiles;

        internal void addFilesCount(int count)
        {
            // Only the counters are reset; the log text keeps growing, so a second run on the same
            // object is appended after the first.
            this.sucessProcessedFiles = 0;
            this.errorProcessedFiles = 0;
            this.countFiles = count;
            this.addMessage(string.Format("Count of files: {0}.", this.countFiles));
        }

        internal void addMessage(string message)
        {
            log_.Append(message + "\n");
        }

        internal void addRenameFileDetails(FilesManager.FileInfoData file)
        {
            ++this.sucessProcessedFiles;

            this.addMessage(string.Format("{0} ===> {1}", Path.Combine(file.Location, file.Name), Path.Combine(file.NewLocation, file.NewName)));
        }

        internal void addRenameFileDetails(FilesManager.FileInfoData file, System.Exception ex)
        {
            ++errorProcessedFiles;

            this.addMessage(string.Format("{0} ===> {1}", Path.Combine(file.Location, file.Name), ex.Message));
        }

        internal void done()
        {
            // The total is successes plus errors, not the count passed to addFilesCount. For
            // example, 4 renamed and 1 failed prints 5 even if 6 files were announced.
            this.addMessage(string.Format("Total amount of processed files: {0}.", this.sucessProcessedFiles + this.errorProcessedFiles));
            this.addMessage(string.Format("Success processed files: {0}.", this.sucessProcessedFiles));
            this.addMessage(string.Format("Error processed files: {0}.", this.errorProcessedFiles));
        }

        internal void save(string path)
        {
            File.WriteAllText(path, this.log_.ToString());
        }
    }
}
