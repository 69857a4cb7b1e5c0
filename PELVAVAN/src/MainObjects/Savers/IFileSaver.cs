
namespace PELVAVAN.MainObjects.Savers
{
	/// <summary>
	/// Интерфейс объекта для сохранения имён файлов
	/// </summary>
	public interface IFileSaver
	{
		/// <summary>
		/// Writes one file under its NewName. FileSaver renames it and FileCopySaver copies it.
		/// </summary>
		void SaveFile( FilesManager.FileInfoData file );
		void InitFileSaver( object data );
		void DoneFileSaver( object data );
	}
}
