/*
 * Copies each file into one fixed folder under its new name and leaves the original in place,
 * where the base saver moves it instead.
 */
using System.IO;

namespace PELVAVAN.MainObjects.Savers
{
    class FileCopySaver : FileSaver
    {
        private string CustomFolder { get; set; }

		public FileCopySaver (string customFolder)
        {
            CustomFolder = customFolder;
        }

        public override string GetNewFileLocation ( FilesManager.FileInfoData file )
        {
            return CustomFolder;
        }

        protected override void DoFile ( FilesManager.FileInfoData file )
        {
			// File.Copy without overwrite throws if that name already exists in the target folder.
			File.Copy( Path.Combine( file.Location, file.Name ), 
								Path.Combine( CustomFolder, file.NewName ) );

			file.NewLocation = CustomFolder;
        }
    }
}
