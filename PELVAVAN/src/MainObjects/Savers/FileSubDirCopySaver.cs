/*
 * Implements the IFileSaver steps by copying each file, under its new name, into a fixed
 * sub-folder of the file's own folder. InitFileSaver and DoneFileSaver do nothing.
 */
using PELVAVAN.MainObjects;
using System;
using System.Collections.Generic;
using System.IO;

namespace PELVAVAN.MainObjects.Savers
{
    class FileSubDirCopySaver : MainObjects.IFileSaver
    {
        private string SubStringName { get; set; }

        HashSet<string> creatingDirectories = new HashSet<string>();

        public FileSubDirCopySaver(string templateSubDirName)
        {
            SubStringName = templateSubDirName;
        }

        public void InitFileSaver(object data)
        {
            // Nothing to do
        }

        public void DoneFileSaver(object data)
        {
            // Nothing to do
        }

        public string GetNewFileLocation(FilesManager.FileInfoData file)
        {
            return Path.Combine(file.Location, SubStringName);
        }

        public void SaveFile(FilesManager.FileInfoData file)
        {
            try
            {
                string dirPath = GetNewFileLocation(file);
                // Remembers the folders this saver has already created, so CreateDirectory runs
                // once per folder.
                if (!creatingDirectories.Contains(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                    creatingDirectories.Add(dirPath);
                }
                // File.Copy does not overwrite, so an existing target throws IOException.
                // NewLocation is set only after a copy succeeds, and the catch rethrows the
                // exception unchanged.
                File.Copy(Path.Combine(file.Location, file.Name), Path.Combine(dirPath, file.NewName));

                file.NewLocation = dirPath;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
