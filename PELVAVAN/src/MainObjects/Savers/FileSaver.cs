/*
 * Renames each file in place. SaveFile runs DoFile, which moves the file to its new name within
 * its own folder and records that folder as NewLocation. Subclasses override DoFile and
 * GetNewFileLocation to place files elsewhere. The init and done hooks do nothing.
 */
using System;
using System.IO;

namespace PELVAVAN.MainObjects.Savers
{
	/// <summary>
	/// Класс для сохранения имён                                                                
	/// </summary>                                                                               
	class FileSaver : MainObjects.IFileSaver
	{
		public void SaveFile( FilesManager.FileInfoData file )
		{
			try
			{
				DoFile(file);
			}
			catch (Exception)
			{
				throw;
			}
		}


		public void InitFileSaver( object data )
		{
		}

		public void DoneFileSaver( object data )
		{
		}


		/// <summary>
		/// Метод расширяется классами-наследниками
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public virtual string GetNewFileLocation( FilesManager.FileInfoData file )
		{
			return file.Location;
		}

		/// <summary>
		/// Метод расширяется классами-наследниками
		/// </summary>
		/// <param name="file"></param>
		protected virtual void DoFile( FilesManager.FileInfoData file )
		{
			// When the names are equal, the move is skipped.
			if( !file.Name.Equals( file.NewName ) )
			{
				File.Move( Path.Combine( file.Location, file.Name ),
									Path.Combine( file.Location, file.NewName ) );
			}

			// NewLocation is set even when the name is unchanged, so every saved file has one.
			file.NewLocation = file.Location;
		}
	}
}
