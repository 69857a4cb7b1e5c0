using System.Xml.Serialization;
using System;

namespace PELVAVAN.MainObjects
{
	/// <summary>
	/// Настройки, используемые при переименовании и для сохранения состояния
	/// </summary>
	[Serializable]
	public class ProjectSettings : ICloneable
	{
		public enum DestinationFolderType
		{
			CustomFolder = 0,
			SubFolder = 1
		}

		[Serializable]
		public class DestinationCopyFolder
		{
			/// <summary>
			/// Copying is off and the folder type is CustomFolder. FolderPath stays null until set.
			/// </summary>
			public DestinationCopyFolder()
			{
				IsEnableDestinationCopyFolder = false;
				FolderType = DestinationFolderType.CustomFolder;
			}

			/// <summary>
			/// Включать/выключать функцию копирования файлов в отдельную папку
			/// </summary>
			[XmlAttribute]
			public bool IsEnableDestinationCopyFolder { get; set; }


			/// <summary>
			/// Тип выбранной папки
			/// </summary>
			[XmlAttribute]
			public DestinationFolderType FolderType { get; set; }


			/// <summary>
			/// Путь в папке
			/// </summary>
			[XmlAttribute]
			public string FolderPath { get; set; }
		}


		#region Fields

		/// <summary>
		/// Non-null by default, though the setter accepts null.
		/// </summary>
		DestinationCopyFolder destinationFolder_ = new DestinationCopyFolder();

		#endregion

		#region Constructors

		public ProjectSettings()
		{
		}

		#endregion

		#region Properties

		public DestinationCopyFolder DestinationFolder
		{
			get { return destinationFolder_; }
			set { destinationFolder_ = value; }
		}

		#endregion

		#region Interface Implementation

		#region ICloneable Members

		/// <summary>
		/// Deep copy, so changes to the clone's DestinationFolder leave this instance untouched.
		/// </summary>
		public object Clone()
		{
			return HelpClasses.DeepObjectCopier.Clone<ProjectSettings>( this );
		}

		#endregion

		#endregion
	}
}
