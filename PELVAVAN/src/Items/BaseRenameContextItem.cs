using System.Collections.Generic;

namespace PELVAVAN.Items
{
	/// <summary>
	/// A rule that needs the whole set of files: it is started before the first file is processed and
	/// finished after the last.
	/// </summary>
	public abstract class BaseRenameContextItem : BaseRenameItem
	{
		internal abstract void start( ICollection<FilesManager.FileInfoData> files, bool isPreviewMode );

		internal abstract void finish( ICollection<FilesManager.FileInfoData> files, bool isPreviewMode );
	}
}
