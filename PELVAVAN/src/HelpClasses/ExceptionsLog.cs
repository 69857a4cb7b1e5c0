/*
 * Static helpers that show message boxes through MessageBoxEx with the application's title; each
 * overload without an owner uses GeneralObjects.MainWindowInstance as the owner.
 */
using System;
using System.Windows;

using PELVAVAN.Properties;


namespace PELVAVAN.HelpClasses
{
   class ExceptionsLog
   {
      public static void ErrorToMessageBox(string message)
      {
         ErrorToMessageBox(GeneralObjects.MainWindowInstance, message);
      }

      /// <summary>
      /// Errors use the Hand icon and only an OK button.
      /// </summary>
      public static void ErrorToMessageBox(Window owner, string message)
      {
         MessageBoxEx.Show(owner, message, Properties.Resources.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
      }

      public static void WarningToMessageBox(string message)
      {
         WarningToMessageBox(GeneralObjects.MainWindowInstance, message);
      }
      
      /// <summary>
      /// Warnings differ from errors only in the Exclamation icon.
      /// </summary>
      public static void WarningToMessageBox(Window owner, string message)
      {
         MessageBoxEx.Show(owner, message, Properties.Resources.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }

      public static MessageBoxResult MessageBox(string message, MessageBoxButton buttons, MessageBoxImage icon)
      {
         return MessageBox(GeneralObjects.MainWindowInstance, message, buttons, icon);
      }

      public static 
      MessageBoxResult MessageBox(Window owner, string message, MessageBoxButton buttons, MessageBoxImage icon)
      {
         return MessageBoxEx.Show(owner, message, Properties.Resources.MessageBoxTitle, buttons, icon);
      }

      /// <summary>
      /// Shows a fixed notice for a non-null exception and nothing else: the exception's own
      /// message is not shown, and null is ignored.
      /// </summary>
      public static void UnhandledException(Exception ex)
      {
         if ( null != ex )
         {
            ErrorToMessageBox("Sorry, critical error occurred. Application will be closed.");
         }
      }
   }
}
