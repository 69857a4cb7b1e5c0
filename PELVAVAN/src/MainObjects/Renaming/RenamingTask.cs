using System.Collections.Generic;
using System.Collections;
using static PELVAVAN.FilesManager;
using PELVAVAN.HelpClasses;
using PELVAVAN.MainObjects.Savers;

namespace PELVAVAN.MainObjects.Renaming
{
	/// <summary>
	/// Предоставляет доступ к данным, которые обрабатывает renaming-процесс
	/// </summary>
	public class RenamingTask
	{
		/// <summary>
		/// Файлы, которые обработывает renaming-процесс
		/// </summary>
		public ICollection<FileInfoData> files;


		/// <summary>
		/// Список применяемых элементов переименования
		/// </summary>
		public ICollection<BaseRenameItem> renameItems;


		/// <summary>
		/// Объект для сохранения имён
		/// </summary>
		public IFileSaver saver;


		/// <summary>
		/// Настройки основного окна
		/// </summary>
		public ProjectSettings settings;


		/// <summary>
		/// Объект синхронизации
		/// </summary>
		public Renaming.Sync syncObject;


		/// <summary>
		/// Отчёт об обработанных файлах
		/// </summary>
		public RenamingReport report;
	}
}
