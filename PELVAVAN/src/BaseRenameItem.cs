using System.Xml.Serialization;

namespace PELVAVAN
{
	/// <summary>
	/// Base of the rename rules. A rule is saved with the project through XmlSerializer, so its
	/// settings are public read-write properties.
	/// </summary>
	public abstract class BaseRenameItem
	{
		protected BaseRenameItem()
		{
			IsEnable = true;
		}

		/// <summary>
		/// Only enabled rules take part in the preview and the run; a new rule is enabled.
		/// </summary>
		[XmlAttribute]
		public bool IsEnable { get; set; }

		/// <summary>
		/// Shown in the rule list: the rule's type name without "Item", e.g. "AddText".
		/// </summary>
		public string Name
		{
			get { return GetType().Name.Replace( "Item", "" ); }
		}

		/// <summary>
		/// Changes fileObject.NewName (and NewExtension); remapping holds the texts of this rule's
		/// properties with their variables already computed for the file.
		/// </summary>
		internal abstract void process( FilesManager.FileInfoData fileObject, Variables.Remapping remapping );
	}
}
