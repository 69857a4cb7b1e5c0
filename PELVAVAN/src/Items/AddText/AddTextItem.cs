using System.Xml.Serialization;
using PELVAVAN.Variables;

namespace PELVAVAN.Items.AddText
{
	public class AddTextItem : BaseRenameItem
	{
		[XmlElement]
		public string Suffix { get; set; }

		[XmlElement]
		public string Prefix { get; set; }

		[XmlElement]
		public InsertTextCustomPosition CustomPosition { get; set; }

		public AddTextItem ()
			{
			CustomPosition = new InsertTextCustomPosition ();
			}

		/// <summary>
		/// Applies the custom position insert first, then wraps the result in prefix and suffix, so
		/// the custom position counts from the start of the unprefixed name.
		/// </summary>
		internal override void process ( FilesManager.FileInfoData fileObject, Remapping remapping )
			{
			string cpText = CustomPosition.Text;
			string pref = Prefix;
			string suff = Suffix;


			// Remapping works on copies, so the stored property values stay unchanged for later
			// files.
			remapping.Remap ( HelpClasses.Utils.GetPropertyName ( () => CustomPosition.Text ), ref cpText );
			remapping.Remap ( HelpClasses.Utils.GetPropertyName ( () => Prefix ), ref pref );
			remapping.Remap ( HelpClasses.Utils.GetPropertyName ( () => Suffix ), ref suff );


			if ( CustomPosition . IsEnable && null != CustomPosition . Position && null != CustomPosition . Text )
				{
				// Position is one-based: the text goes in before that character. A position past the
				// name length inserts nothing unless appending to the end is enabled; for "abc" with
				// position 4, text is added only at the end.
				if ( CustomPosition . PositionInt <= fileObject . NewName . Length )
					{
					fileObject . NewName = fileObject . NewName . Insert ( CustomPosition . PositionInt - 1, cpText );
					}
				else if ( CustomPosition . IsAddTextToEnd )
					{
					fileObject . NewName = fileObject . NewName + cpText;
					}
				}

			fileObject . NewName = pref + fileObject . NewName + suff;
			}
		}
	}
