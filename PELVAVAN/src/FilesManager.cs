/*
 * Keeps one shared list of files queued for renaming, filled from paths or ready FileInfoData
 * objects and shown through WPF data binding. Each FileInfoData reads its name, extension and
 * folder from its path when it is built. Rename items such as AddTextItem write NewName, and
 * RenamingError records each file's outcome. After processing, the list is cleared on Done, on a
 * user abort with save, and on any exception except duplicate file names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Data;
using System.Linq;
using System.ComponentModel;
using System.Collections;


namespace PELVAVAN
	{
	public class FilesManager
		{
		#region Public members

		public static FilesManager Instance
			{
			get
				{
				return _instance;
				}
			}

		public ObservableCollection<FileInfoData> Files
			{
			get;
			private set;
			}

		public ICollection<FileInfoData> SortedFiles
			{
			get
				{
				// For an ObservableCollection the default view is a ListCollectionView. If a
				// CustomSort is set, this returns a new list copied in the view's sorted order.
				// Otherwise it returns Files itself, in the order files were added.
				ListCollectionView defView = (ListCollectionView) CollectionViewSource.GetDefaultView ( Files );

				if ( null != defView . CustomSort )
					{
					return new List<FileInfoData>(defView.OfType<FileInfoData>()) ;
					}

				return Files;
				}
			}


		public void AddFiles ( FileInfoData[] fileObjects )
			{
			foreach ( FileInfoData fileObject in fileObjects )
				{
				Files . Add ( fileObject );
				}
			}


		public void AddFiles ( string[] filePathes )
			{
			foreach ( string path in filePathes )
				{
				FileInfoData fileObject = new FileInfoData ( path );

				Files . Add ( fileObject );
				}
			}
		
		
		public void RemoveFiles ( IList fileObjects )
			{
			// The first entry is always the one removed, so the loop ends only when each removal
			// from Files also shrinks fileObjects.
			while ( 0 < fileObjects . Count )
				{
				Files . Remove ( (FileInfoData)fileObjects [ 0 ] );
				}
			}


		public void Clear ()
			{
			Files . Clear ();
			}


		public class FileInfoData : INotifyPropertyChanged
			{
			public long CurrentPositionInList
				{
				get;
				internal set;
				}


			public string Name
				{
				get;
				internal set;
				}


			public string NewName
				{
				get
					{
					return newName;
					}

				internal set
					{
					newName = value;
					}
				}


			public string Extension
				{
				get;
				internal set;
				}


			public string NewExtension
				{
				get;
				internal set;
				}


			public string Location
				{
				get;
				internal set;
				}

			public string NewLocation
				{
				get;
				internal set;
				}


			public FileInfo SystemInfo
				{
				get;
				internal set;
				}


			public string Length
				{
				get
					{
					try
						{
						// Formatting errors, such as a file that no longer exists, become the
						// displayed text instead of escaping the getter.
						return formatLengthSize ();
						}
					catch ( Exception err )
						{
						return err . Message;
						}
					}
				}


			public string RenamingError
				{
				get;
				set;
				}


			public bool IsFileProcessedSuccess
				{
				get
					{
					// RenamingError starts as "", so a file not yet processed reports false; only
					// the exact string "OK" counts as success.
					return RenamingError . Equals ( "OK" );
					}
				}


			public FileInfoData ( string path )
				{
				Name = Path . GetFileName ( path );

				Extension = Path . GetExtension ( Name );

				// GetFullPath makes Location absolute even when a relative path is given.
				Location = Path . GetDirectoryName (  Path . GetFullPath(path) );

				RenamingError = "";

				newName = "";

				SystemInfo = new FileInfo ( path );
				}


			private string formatLengthSize ()
				{
				long byteCount = SystemInfo . Length;

				// The cast truncates: 1,572,864 bytes gives "1 Mb", 2,048 gives "2 Kb", 500 gives
				// "500 b".
				double mBytes = byteCount / 1048576.0;

				if ( mBytes >= 1.0 )
					{
					return string . Format ( "{0} Mb", ( long ) mBytes );
					}

				double kBytes = byteCount / 1024.0;

				if ( kBytes >= 1.0 )
					{
					return string . Format ( "{0} Kb", ( long ) kBytes );
					}

				return string . Format ( "{0} b", byteCount );
				}


			public void OnPropertyChanged ( string prop )
				{
				if ( null != PropertyChanged )
					{
					PropertyChanged ( this, new PropertyChangedEventArgs ( prop ) );
					}
				}

			public event PropertyChangedEventHandler PropertyChanged;

			private string newName;
			}


		#endregion Public members

		#region Internal members
		internal void OnFilesProcessed ( Singletons.ProcessManager.RenameResult result )
			{
			switch ( result )
				{
				case Singletons.ProcessManager.RenameResult.Done:
					{
					Clear ();

					break;
					}

				case Singletons.ProcessManager.RenameResult.AbortedByUser_SaveProcess:
					{
					Clear ();
					break;
					}
				}
			}

		internal void OnFilesProcessed ( Exception exception )
			{
			// Duplicate names leave the file list intact.
			if ( exception is HelpClasses.DuplicateFileNames )
				{
				return;
				}

			Clear ();
			}

		internal bool ValidateFiles ( List<string> filesToCheck )
			{
			foreach ( FileInfoData fileObject in Files )
				{
				string conflictablePath = Path . GetFullPath ( Path . Combine ( fileObject . Location, fileObject . Name ) );

				// IndexOf uses ordinal string equality, so the same path written with different
				// letter case does not count as a match.
				if ( -1 != filesToCheck . IndexOf ( conflictablePath ) )
					{
					return false;
					}
				}

			return true;
			}
		#endregion Internal members

		#region Private Members

		private static readonly FilesManager _instance = new FilesManager ();


		private FilesManager ()
			{
			Files = new ObservableCollection<FileInfoData> ();
			}

		#endregion Private members
		}
	}
