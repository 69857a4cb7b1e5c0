/*
 * Shows a modal progress dialog while work runs, and refuses to close unless DestroyBusyIndicator
 * is called. Callers use one of the two ShowBusyIndicator overloads. These set up Indicator in
 * ranged or indeterminate mode, then block in ShowDialog. Once the content renders, the indicator
 * starts and the owner window's taskbar progress turns indeterminate. A permitted close stops the
 * indicator and clears the taskbar state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.CodeDom.Compiler;
using TalnoVan;

namespace PELVAVAN
{
	/// <summary>
	/// Interaction logic for BusyIndicatorDialog.xaml
	/// </summary>
	public partial class BusyIndicatorDialog : Window
	{
		#region Constructors

		public BusyIndicatorDialog()
		{
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Set only by DestroyBusyIndicator. While it is false, OnClosing cancels every close
		/// attempt, so the user cannot dismiss the dialog.
		/// </summary>
		private bool IsClosingByDoneButton { get; set; }

		#region Event Handlers

		void OnClosing( object sender, CancelEventArgs e )
		{
			if( IsClosingByDoneButton )
			{
				// Only an indeterminate indicator is stopped here.
				if( Indicator.IsIndeterminate )
				{
					Indicator.stopIndeterminate();
				}

				parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
			}
			else
			{
				e.Cancel = true;
			}
		}

		#endregion

		public void DestroyBusyIndicator()
		{
			IsClosingByDoneButton = true;
			Close();
		}

		public void ShowBusyIndicator( int min, int max, int step, 
										ProgressBarOwner.ProgressBarOwnerStarted started, 
										ProgressBarOwner.ProgressBarOwnerStopped stopped,
										string message )
		{
			// A second call while the dialog is already shown throws an internal-error exception
			// instead of reinitializing the indicator.
			if( this.IsVisible )
			{
				throw new Exception( String.Format( Properties.Resources.InternalErrorMessage_format, Properties.Resources.UnexpectedState_1 ) );
			}

			Indicator.init( min, max, step, started, stopped, message, false );
			// Blocks the caller until DestroyBusyIndicator closes the window.
			this.ShowDialog();
		}

		public void ShowBusyIndicator( 	ProgressBarOwner.ProgressBarOwnerStarted started, 
										ProgressBarOwner.ProgressBarOwnerStopped stopped,
										string message )
		{
			if( this.IsVisible )
			{
				throw new Exception( String.Format( Properties.Resources.InternalErrorMessage_format, Properties.Resources.UnexpectedState_1 ) );
			}
			
			Indicator.initIndeterminate( started, stopped, message );
			this.ShowDialog();
		}

		private void OnContentRendered( object sender, EventArgs e )
		{
			// Starting here rather than before ShowDialog means the indicator only starts once the
			// dialog has been drawn.
			Indicator.start();
			parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
		}


		#region Private Impl.

		/// <summary>
		/// Локальная ссылка на родительское окно
		/// </summary>
		private Window parentWindow
		{
			get	{ return this.Owner; }
		}

		#endregion
	}
}
