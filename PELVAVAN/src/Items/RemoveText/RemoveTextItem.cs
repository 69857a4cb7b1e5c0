using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PELVAVAN.HelpClasses;

namespace PELVAVAN.Items.RemoveText
{
	/// <summary>
	/// Удаляет из имени файла заданный текст
	/// </summary>
	public class RemoveTextItem : BaseRenameItem
	{
		public RemoveTextItem()
		{
			CustomPosition = new RemoveTextCustomPosition();
		}

		[System.Xml.Serialization.XmlElement]
		public int? BeginCount { get; set; }


		[System.Xml.Serialization.XmlElement]
		public int? EndCount { get; set; }


		/// <summary>
		/// Not saved with the project, so Position and Count are lost on reload.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public RemoveTextCustomPosition CustomPosition { get; set; }


		[System.Xml.Serialization.XmlElement]
		public string RemoveString { get; set; }


		[System.Xml.Serialization.XmlElement]
		public string RemoveChars { get; set; }

		[System.Xml.Serialization.XmlElement]
		public string RemoveRegex { get; set; }

		
		[System.Xml.Serialization.XmlElement]
		public bool RemoveString_MatchCase{ get; set; }


		[System.Xml.Serialization.XmlElement]
		public bool RemoveChars_MatchCase { get; set; }


		/// <summary>
		/// Steps run in a fixed order, each on the previous result: start, end, position, string,
		/// chars, regex.
		/// </summary>
		internal override void process( FilesManager.FileInfoData fileObject, Variables.Remapping remapping )
		{
			// Убираем заданное количество символов с позиции начала и конца
			if( BeginCount != null )
			{
				// The count is clamped to the length: "abc" with BeginCount 5 becomes "".
				fileObject.NewName = fileObject.NewName.Remove( 
																0, 
																( BeginCount.Value > fileObject.NewName.Length ? fileObject.NewName.Length : BeginCount.Value ));
			}

			if( EndCount != null )
			{
				// Ограничиваем (пришлось добовить, т.к. возникает ошибка в случае, когда удаляется больше, чем размер имени файла)
				int deleteitems = fileObject.NewName.Length - EndCount.Value;
				if( deleteitems < 0 )
				{
					deleteitems = 0;
				}

				fileObject.NewName = fileObject.NewName.Remove( 
																deleteitems, 
																( EndCount.Value > fileObject.NewName.Length ? fileObject.NewName.Length : EndCount.Value ) );
			}

			//
			// Убираем заданное количество символов с определённой позиции
			//
			if( CustomPosition.Position != null && 
				CustomPosition.Count != null )
			{
				// A position at or past the end removes nothing. Count is clamped to the rest:
				// "abcde", Position 3, Count 10 removes "de".
				if( CustomPosition.Position < fileObject.NewName.Length ) 
				{
					fileObject.NewName = fileObject.NewName.Remove( 
																	CustomPosition.Position.Value, 
																	(CustomPosition.Count.Value > fileObject.NewName.Length - CustomPosition.Position.Value ? fileObject.NewName.Length - CustomPosition.Position.Value : CustomPosition.Count.Value) );
				}
			}

			// Убираем заданную строку из файла
			if( RemoveString != null )
			{
				string value = RemoveString;

				// Обрабатываем переменные
				remapping.Remap( Utils.GetPropertyName( () => RemoveString ), ref value );

				// The text is escaped, so it matches literally, and every occurrence is removed.
				fileObject.NewName = Regex.Replace( fileObject.NewName, Regex.Escape( value ), "", 
													RemoveString_MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase );
			}

			// Убираем заданные символы из файла
			if( RemoveChars != null )
			{
				string value = RemoveChars;

				// Обрабатываем переменные
				remapping.Remap( Utils.GetPropertyName( () => RemoveChars ), ref value );

				// The characters form one class, so any run of them goes: "-_" turns "a--b_c" into
				// "abc". An empty set of characters removes nothing.
				if( value.Length > 0 )
				{
					string pattern = @"[" + Utils.RegexEscape( value ) + @"]+";

					fileObject.NewName = Regex.Replace( fileObject.NewName, pattern, "", 
														RemoveChars_MatchCase ?  RegexOptions.None : RegexOptions.IgnoreCase );
				}
			}

			// Using Regex to remove file places
			if( RemoveRegex != null )
			{
				// Used as a raw pattern, case-sensitive and without variable remapping.
				fileObject.NewName = Regex.Replace( fileObject.NewName, RemoveRegex, "" );
			}
		}

		public class RemoveTextCustomPosition
		{
			/// <summary>
			/// позиция
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public int? Position { get; set; }


			/// <summary>
			/// сколько удалить
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public int? Count { get; set; }
		}
	}
}
