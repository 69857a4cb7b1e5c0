/*
 * Registers one variable for each tag name the accessor T supports, using the constructor prefix
 * plus the tag name. Every variable's delegate reads all tags of a file at once through the
 * accessor and caches the resulting dictionary under the hash of the full path. Any later variable
 * on the same file is served from that cache. Files whose read threw are remembered in a second
 * cache and yield "" without another read. Both caches start at 15 entries and are resized to the
 * preview file count whenever it changes.
 */
using System;
using System.Collections.Generic;
using PELVAVAN.HelpClasses;



namespace PELVAVAN.Variables
{
	class GenericImageInfoProvider<T> : BaseVariableProvider where T: IImageAccessor, new()
	{
		public GenericImageInfoProvider(string description, string prefix)
		{
			cacheFailedLoaded_ = new ObjectsCache<int, string>(15);
			cache_ = new ObjectsCache<int, Dictionary<string, string> >(15);
			accessor = new T();
			Prefix_ = prefix;
			DescriptionSmall = description;
			createVariables_();

			// The handler keeps the cache capacity matched to the number of previewed files.
			InteropServices.PreviewFilesCountChangedEvent += this.OnChangedPreviewFilesCount;
		}

		private void OnChangedPreviewFilesCount(int newCount)
		{
			cache_.MaxCacheSize = newCount;
			cacheFailedLoaded_.MaxCacheSize = newCount;
		}

		private Variable createVariable_(string name_)
		{
			Variable var = new Variable(Prefix_ + name_,
							delegate(FilesManager.FileInfoData fInfo, string[] arguments)
							{
								string fullName = fInfo.SystemInfo.FullName;
								int fullNameHash = fullName.GetHashCode();

								// Only the presence of this entry matters; its string value is
								// never read.
								if (cacheFailedLoaded_.TryGet(fullNameHash) != null)
								{
									return "";
								}

								Dictionary<string, string> imgTags = cache_.TryGet(fullNameHash);
								if (imgTags == null)
								{
									try
									{
										imgTags = accessor.ReadImageFile(fullName);
										// A null result returns "" without being cached, so the
										// file is read again on the next request.
										if (imgTags == null)
										{
											return "";
										}
									}
									catch (Exception)
									{
										// Only exceptions are recorded as failures, which stops
										// repeated reads of unreadable files.
										cacheFailedLoaded_.Add(fullNameHash, "failed to load image");
										return "";
									}
									cache_.Add(fullNameHash, imgTags);									
								}

								// The indexer throws KeyNotFoundException if the accessor's
								// dictionary lacks a tag it listed as supported.
								return imgTags[name_];
							}
						   );
			AddVariable(var);
			return var;
		}

		private void createVariables_()
		{
			string[] variables = accessor.GetSupportedVariables();
			foreach (string s in variables)
			{
				createVariable_(s);
			}
		}
		private ObjectsCache<int, string> cacheFailedLoaded_;
		private ObjectsCache<int, Dictionary<string, string> > cache_;
		private T accessor;
		private string Prefix_;
	};

}
