/*
 * An exception carrying a list of files that would end up at the same target path. Its Message
 * spells out that target and every source path that maps to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELVAVAN.HelpClasses
{
    class DuplicateFileNames : Exception
    {
        private List<FilesManager.FileInfoData> duplicateFiles_;
        public List<FilesManager.FileInfoData> DuplicateFiles
        {
            get { return duplicateFiles_; }
            private set { duplicateFiles_ = value; }
        }

        public DuplicateFileNames(ICollection<FilesManager.FileInfoData> duplicateFileNames, string error) : base(error)
        {
            // Copies the given collection, so later changes to the caller's collection do not
            // alter the list this exception reports.
            DuplicateFiles = new List<FilesManager.FileInfoData>(duplicateFileNames);
        }

        public override string Message
        {
            get
            {
                StringBuilder result = new StringBuilder();

                result.AppendLine(base.Message);

                // Fewer than two entries means there is no clash. Otherwise the first entry's
                // NewLocation and NewName give the shared target. For example, a.jpg and b.jpg
                // both going to out/1.jpg produce that path, followed by one tab-indented line per
                // source.
                if (DuplicateFiles.Count < 2)
                {
                    result.AppendLine("No duplicates");
                }
                else if (DuplicateFiles[0].NewLocation != null && DuplicateFiles[0].NewName != null)
                {
                    result.AppendLine(string.Format("All followed files renamed to one file {0}:", Path.Combine(DuplicateFiles[0].NewLocation, DuplicateFiles[0].NewName)));
                    foreach (FilesManager.FileInfoData f in DuplicateFiles)
                    {
                        result.AppendLine(string.Format("\t{0}", Path.Combine(f.Location, f.Name)));
                    }
                }
                else
                {
                    result.AppendLine("Internal error in the 'DuplicateFileNames'");
                }

                result.AppendLine("Please fix current script and try again.");

                return result.ToString();
            }
        }
    }
}
