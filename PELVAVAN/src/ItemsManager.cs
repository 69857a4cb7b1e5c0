using System;
using System.Linq;
using System.Windows.Controls;
using System.Collections;
using PELVAVAN.Items;
using System.Collections.Generic;
using PELVAVAN.HelpClasses;
using System.Collections.ObjectModel;
using System.Xml.Serialization;


namespace PELVAVAN
	{
	public sealed class ItemsManager
		{
		#region Public members

		public static ItemsManager Instance
			{
			get
				{
				return _instance;
				}
			}

		[XmlArrayItem ( "Item", Type = typeof ( AbstractXmlSerializer<BaseRenameItem> ) )]
		public ObservableCollection<BaseRenameItem> Items
			{
			get
				{
				return items_;
				}
			}
		#endregion Public members

		#region Internal members

		internal void addItems ( List<BaseRenameItem> itemsToAdd )
			{
			itemsToAdd . ForEach ( item => items_ . Add ( item ) );
			}


		internal BaseRenameItem addNewItem ( Type t )
			{
			BaseRenameItem newItem = ( BaseRenameItem ) Activator . CreateInstance ( t );

			items_ . Add ( newItem );

			setItemGUI<BaseRenameItem> ( newItem );

			return newItem;
			}


		/// <summary>
		/// Clones are disabled and inserted as one block right after the last item of the
		/// selection, keeping their original order; returns false if the selection is empty or any
		/// clone fails, and then nothing is inserted.
		/// </summary>
		internal bool cloneItems ( IList<BaseRenameItem> itemsToClone )
			{
			if ( itemsToClone . Count <= 0 )
				{
				return false;
				}

			List<BaseRenameItem> clonedItems = new List<BaseRenameItem> ();

			foreach ( BaseRenameItem item in itemsToClone )
				{
				BaseRenameItem clonedItem = HelpClasses.Utils.CloneItem ( item );

				if ( null != clonedItem )
					{
					clonedItem . IsEnable = false;
					clonedItems . Add ( clonedItem );
					}
				else
					{
					return false;
					}
				}

			// If the last selected item is no longer in Items, IndexOf gives -1, so the clones go
			// to the front.
			int lastIndex = Items . IndexOf ( itemsToClone [ itemsToClone . Count - 1 ] ) + 1;

			if ( lastIndex >= Items . Count )
				{
				lastIndex = Items . Count;
				}

			// Every clone is inserted at the same index, so reversing first keeps the original
			// order; clones A, B inserted reversed give A, B.
			clonedItems . Reverse ();
			clonedItems . ForEach ( newItem => items_ . Insert ( lastIndex, newItem ) );

			// Shows the editor for the last item in the list, which is not always one of the
			// clones.
			setItemGUI<BaseRenameItem> ( items_ [ items_ . Count - 1 ] );

			return true;
			}


		internal BaseRenameItem cloneNewItem ( BaseRenameItem sourceObject )
			{
			BaseRenameItem newItem = HelpClasses.Utils.CloneItem ( sourceObject );

			if ( null != newItem )
				{
				newItem . IsEnable = false;
				items_ . Add ( newItem );

				setItemGUI<BaseRenameItem> ( newItem );

				return newItem;
				}

			return null;
			}


		internal BaseRenameItem addNewItem<T> () where T : BaseRenameItem
			{
			return addNewItem ( typeof ( T ) );
			}


		internal bool IsHaveEnableItems ()
			{
			return null != items_.FirstOrDefault ( item => item.IsEnable );
			}


		internal void moveItem ( BaseRenameItem item, bool isUp )
			{
			int index = items_ . IndexOf ( item );

			if ( -1 == index )
				{
				return;
				}

			if ( isUp )
				{
				// Moving up from the first item or down from the last does nothing.
				if ( -1 < index - 1 )
					{
					items_ . Move ( index, index - 1 );
					}
				}
			else
				{
				if ( items_ . Count > index + 1 )
					{
					items_ . Move ( index, index + 1 );
					}
				}
			}


		internal void removeAllItems ()
			{
			// Clear gives no removed items to the handlers, so their variables are released here.
			Singletons . VariablesManager . Instance . GarbageVariables ( Items . GetEnumerator () );
			Items . Clear ();

			GeneralObjects . MainWindowInstance . itemViewOwner . Content = null;

			userControls_ . Clear ();
			}


		/// <summary>
		/// Remove items specified by objects as IList collection.
		/// </summary>
		internal int removeItems ( IList itemsObjects )
			{
			int minIndex = int.MaxValue;

			while ( 0 < itemsObjects . Count )
				{
				// get index of element to be removed
				int elementIndex = Items . IndexOf ( ( BaseRenameItem ) itemsObjects [ 0 ] );

				// store minimal index
				if ( minIndex > elementIndex )
					{
					minIndex = elementIndex;
					}

				Items . Remove ( ( BaseRenameItem ) itemsObjects [ 0 ] );
				}

			// clear item user control if all items are removed
			if ( Items . Count == 0 )
				{
				GeneralObjects . MainWindowInstance . itemViewOwner . Content = null;
				}

			// if user added too many different types of items, user control library will contains unnecessary controls
			// so check correspondence of types of user controls and items, remove not used type of user controls if necessary
			if ( userControls_ . Count > 3 )
				{
				removeNotUsedControls_ ();
				}

			// set new index as index of next element after removed one
			if ( minIndex >= Items . Count )
				{
				// With items left, this clamps to the last item; with none left it yields -1.
				minIndex = Items . Count - 1;
				}

			return minIndex;
			}
		#endregion Internal members

		#region Private members

		private static readonly ItemsManager _instance = new ItemsManager ();


		private ItemsManager ()
			{ }


		/// <summary>
		/// Drops cached controls whose matching item type, the control name plus "Item", no longer
		/// has an item in the list.
		/// </summary>
		private void removeNotUsedControls_ ()
			{
			HashSet<string> itemsTypes = new HashSet<string> ();

			// collect the type names of all current items
			foreach ( BaseRenameItem item in Items )
				{
				var itemType = item . GetType ();
				itemsTypes . Add ( itemType . FullName );
				}

			// store user control in temporal collection to delete it further
			List<string> removeControls = new List<string> ();

			// separate user controls collection removing
			// during the iteration is not allowed
			foreach ( var pair in userControls_ )
				{
				// user control and item are in one namespace and have names ControlName and ControlNameItem
				var controlType = pair . Value . GetType ();
				string controlFullName = controlType.FullName;

				if ( false == itemsTypes . Contains ( controlFullName + "Item" ) )
					{
					removeControls . Add ( pair . Key );
					}
				}
			// separate this collection removing
			// during the iteration is not allowed
			foreach ( string controlKey in removeControls )
				{
				userControls_ . Remove ( controlKey );
				}
			}


		private void setItemGUI<T> ( T item ) where T : BaseRenameItem
			{
			Type t = item . GetType ();

			// The control type name is the item name with every "Item" removed, in the same
			// namespace; AddTextItem maps to AddText.
			string key = t . Namespace + "." + t . Name . Replace ( "Item", "" );


			if ( false == userControls_ . ContainsKey ( key ) )
				{
				// Type.GetType with a plain name only finds types in the calling assembly or
				// mscorlib, so the control has to live in this assembly.
				Type controlType = Type . GetType ( key );

				if ( null != controlType && controlType . IsSubclassOf ( typeof ( BaseRenameUserControl ) ) )
					{
					userControls_ [ key ] = ( UserControl ) Activator . CreateInstance ( controlType );
					}
				else
					{
					// Throws when there is no matching control deriving from
					// BaseRenameUserControl, after the item has already been added.
					throw new TypeAccessException ( "User control is not accessible" );
					}
				}

			var ctrl = userControls_ [ key ];

			ctrl . DataContext = item;

			// Only swaps the content when it changes, so the shown control is not reloaded each
			// time the selection changes.
			if ( false == ctrl . Equals ( GeneralObjects . MainWindowInstance . itemViewOwner . Content ) )
				{
				GeneralObjects . MainWindowInstance . itemViewOwner . Content = ctrl;
				}
			}


		internal void setCurrentItem ( BaseRenameItem item )
			{
			setItemGUI<BaseRenameItem> ( item );
			}

		#endregion Private members

		// keep collection of added items
		ObservableCollection<BaseRenameItem> items_ = new ObservableCollection<BaseRenameItem> ();
		// keep collection of user controls that are used to show user conrtol for item, which has keys as control type names, values as corresponds user controls
		Dictionary<string, UserControl> userControls_ = new Dictionary<string, UserControl> ();
		}
	}
