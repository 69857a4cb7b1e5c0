using System;

namespace PELVAVAN.Items.Misc
{
	/// <summary>
	/// Разные функции
	/// </summary>
	public class MiscItem : BaseRenameItem
	{
		public enum CaseMode
		{
			Upper, Lower
		}


		public MiscItem()
		{
			// Created here so process can read CaseModification without a null check.
			CaseModification = new TextCaseModification();
		}


		/// <summary>
		/// Stored as XML attributes; everything is off by default and Mode defaults to Upper.
		/// </summary>
		public class TextCaseModification
		{
			public TextCaseModification()
			{
				IsEnable = false;
				IsProcessExtension = false;
			}

			/// <summary>
			/// Управляет включением/выключением функции изменения регистра в именах
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public bool IsEnable { get; set; }
			
			/// <summary>
			/// Обрабатывать расширение 
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public bool IsProcessExtension { get; set; }

			/// <summary>
			/// Режим: все верхним или все нижним регистром
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public CaseMode Mode { get; set; }
		}


		[System.Xml.Serialization.XmlElement]
		public TextCaseModification CaseModification { get; set; }


		/// <summary>
		/// Does nothing unless IsEnable is set. The extension changes only with IsProcessExtension.
		/// ToUpper and ToLower use the current culture.
		/// </summary>
		internal override void process( FilesManager.FileInfoData fileObject, Variables.Remapping remapping )
		{
			// Изменяем регистр в файле, если включена соответствующая функция
			if( CaseModification.IsEnable )
			{
				switch( CaseModification.Mode )
				{
					case MiscItem.CaseMode.Upper:
						fileObject.NewName = fileObject.NewName.ToUpper();
						if( CaseModification.IsProcessExtension )
						{
							fileObject.NewExtension = fileObject.NewExtension.ToUpper();
						}
						break;

					case MiscItem.CaseMode.Lower:
						fileObject.NewName = fileObject.NewName.ToLower();
						if( CaseModification.IsProcessExtension )
						{
							fileObject.NewExtension = fileObject.NewExtension.ToLower();
						}

						break;
				}
			}
		}
	}
}
