using System;
using System.Text.RegularExpressions;
using PELVAVAN.HelpClasses;

namespace PELVAVAN.Items.ReplaceText
{
	/// <summary>
	/// Заменяет в именах файлов заданную строку
	/// </summary>
	public class ReplaceTextItem : BaseRenameItem
	{
		/// <summary>
		/// Строка, которую нужно заменить
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public string FindString { get; set; }


		/// <summary>
		/// На какую строку нужно заменить
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public string ReplaceString { get; set; }


		/// <summary>
		/// Учитывать регистр
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public bool IsMatchCase { get; set; }


		/// <summary>
		/// Использовать регуллярные выражения
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public bool IsRegex { get; set; }


		/// <summary>
		/// Реализация абстрактного метода
		/// </summary>
		internal override void process( FilesManager.FileInfoData fileObject, Variables.Remapping remapping )
		{
			// Обязательный параметр
			if( FindString == null ) return;

			// A null replacement deletes the matches.
			string replaceString = ReplaceString != null ? ReplaceString : "";
			string findString = FindString;

			// Plain mode remaps variables in both strings. Match case compares by current culture,
			// otherwise OrdinalIgnoreCase.
			if( !IsRegex )
			{
				//
				// Обычный режим
				//

				remapping.Remap( Utils.GetPropertyName( () => ReplaceString ), ref replaceString );
				remapping.Remap( Utils.GetPropertyName( () => FindString ), ref findString );

				fileObject.NewName = Utils.ReplaceString( fileObject.NewName, findString, replaceString, 
															IsMatchCase ? StringComparison.CurrentCulture : StringComparison.OrdinalIgnoreCase );
			}
			else
			{
				//
				// Режим регулярных выражений
				//
				fileObject.NewName = Regex.Replace( fileObject.NewName, 
													 findString, 				// регулярное выражение
													 replaceString, 			// то, на что заменить то, что найшлось
													 (!IsMatchCase) ? RegexOptions.IgnoreCase : RegexOptions.None );
			}
		}
	}
}
