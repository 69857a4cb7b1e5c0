using System.Collections.Generic;

namespace PELVAVAN.Items.Counter
{
	/// <summary>
	/// Встроенный элемент для переименования - добавляет циферки в файл
	/// </summary>
	public class CounterItem : BaseRenameContextItem
	{
		/// <summary>
		/// Where the number goes; AtCustom uses CustomPosition.
		/// </summary>
		public enum TextPosition
		{
			AtBegin,
			AtEnd,
			AtCustom
		}


		/// <summary>
		/// ctor
		/// </summary>
		public CounterItem()
		{
			PositionToInsert = TextPosition.AtBegin;
			BeginNumber = 1;
			StepNumber = 1;
			DigitCount = 2;
		}


		/// <summary>
		/// Начальное число
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public int BeginNumber { get; set; }

		/// <summary>
		/// Шаг
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public int StepNumber { get; set; }

		/// <summary>
		/// Количество знаков в циферках
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public int DigitCount { get; set; }

		/// <summary>
		/// Куда вставлять цифорки
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public TextPosition PositionToInsert { get; set; }

		/// <summary>
		/// Кастомная позиция
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public int? CustomPosition { get; set; }


		/// <summary>
		/// Обработка файла
		/// </summary>
		/// <param name="fileObject"></param>
		internal override void process( FilesManager.FileInfoData fileObject, Variables.Remapping remapping )
		{
			// Вычисляем реальное значение циферки с учётом шага и стартового чила
			long realPosition = currentFileIndexInList * StepNumber + BeginNumber;

			// Генерим формат циферки для string.Format
			string digitFormat = string.Format( "{0}D{1:D}{2}", "{0:", DigitCount, "}" );

			switch( PositionToInsert )
			{
				case CounterItem.TextPosition.AtBegin:
					fileObject.NewName = string.Format( digitFormat + "{1}", realPosition, fileObject.NewName );
					break;

				case CounterItem.TextPosition.AtEnd:
					fileObject.NewName = string.Format( "{1}" + digitFormat, realPosition, fileObject.NewName );
					break;

				case CounterItem.TextPosition.AtCustom:
					// A null CustomPosition leaves the name unchanged; a position at or past the
					// end appends the number.
					if( CustomPosition != null && CustomPosition >= fileObject.NewName.Length )
					{		// позиция за пределами фалйа
						fileObject.NewName = string.Format( "{1}" + digitFormat, realPosition, fileObject.NewName );
					}
					else if( CustomPosition != null )
					{
						string begin = fileObject.NewName.Substring( 0, CustomPosition.Value );
						string end = fileObject.NewName.Substring( CustomPosition.Value );
						fileObject.NewName = string.Format( "{1}" + digitFormat + "{2}", realPosition, begin, end );
					}
					break;
			}

			// Увеличиваем индекс файла
			currentFileIndexInList++;
		}


		/// <summary>
		/// Keeps its value between calls and is reset only in start.
		/// </summary>
		long currentFileIndexInList;

		internal override void start( ICollection<FilesManager.FileInfoData> files, bool isPreviewMode )
		{
			// In preview mode numbering continues from the first file's CurrentPositionInList, not
			// from zero.
			if( isPreviewMode && files.Count > 0 )
			{
				var enumr = files.GetEnumerator();
				enumr.MoveNext();
				currentFileIndexInList = enumr.Current.CurrentPositionInList;
			}
			else
			{
				currentFileIndexInList = 0;
			}
		}
		internal override void finish( ICollection<FilesManager.FileInfoData> files, bool isPreviewMode )
		{
		}
	}
}
