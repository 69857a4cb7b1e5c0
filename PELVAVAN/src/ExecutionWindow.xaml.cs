/*
 * Runs a rename job in a modal window in two phases, showing progress, a log and a saveable
 * report. Run builds a RenamingTask with report, sorted files, rename items, saver, settings and a
 * Sync object, then shows the dialog. OnLoaded arms CurrentIndicator, and OnStartProcessig_
 * attaches the name-evaluation handler and starts a background thread that calls
 * ProcessManager.rename. Evaluated files tick both indicators until CurrentIndicator.tick()
 * returns false, which switches to the save phase with the rename handler and OnRenamingDone.
 * StopWorking ends a run, and the shared Sync events let the Stop button pause, resume or cancel
 * the worker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using PELVAVAN.HelpClasses;
using static PELVAVAN.FilesManager;
using PELVAVAN.MainObjects;
using PELVAVAN.MainObjects.Renaming;
using PELVAVAN.MainObjects.Savers;

using System.IO;

using SettingsManager = PELVAVAN.Singletons.SettingsManager;
using ProcessManager = PELVAVAN.Singletons.ProcessManager;

using PELVAVAN.Properties;


namespace PELVAVAN
{
   /// <summary>
   /// Interaction logic for ExecutionWindow.xaml
   /// </summary>
   public partial class ExecutionWindow : Window
   {
      /// <summary>
      /// Handlers are kept in fields so the same delegate instances attached with += are the ones
      /// removed with -= in StopWorking, OnEvaluateNamesDone_ and OnLoaded.
      /// </summary>
      private InteropServices.EvaluateNewNameDelegate      evaluateFileNameHandler_;
      private InteropServices.FileRenamedDelegate          renamedFileHandler_;

      private System.Diagnostics.Stopwatch                 stopWatch_;


      public ExecutionWindow()
      {
         InitializeComponent();

         evaluateFileNameHandler_ = new InteropServices.EvaluateNewNameDelegate(OnEvaluatedFileName);
         renamedFileHandler_      = new InteropServices.FileRenamedDelegate(OnRenamedFileName);

         stopWatch_ = new System.Diagnostics.Stopwatch();
      }

      /// <summary>
      /// Same Sync instance that createSyncObject_ puts into the task, so the Stop button signals
      /// the worker through the events they share.
      /// </summary>
      private MainObjects.Renaming.Sync SyncObject
      {
         get;
         set;
      }

      private MainObjects.Renaming.RenamingTask Task
      {
         get;
         set;
      }

      /// <summary>
      /// Background thread running Executing_; StopButton_Click polls IsAlive to tell whether there
      /// is still a worker to talk to.
      /// </summary>
      private System.Threading.Thread ProcessingThread
      {
         get;
         set;
      }

      /// <summary>
      /// Set only by the Done button; OnClosing cancels every other close attempt.
      /// </summary>
      private bool IsClosingByDoneButton 
      { 
         get; 
         set; 
      }


      /// <summary>
      /// Owner must be set and have a TaskbarItemInfo before Run, since the taskbar code reads it
      /// without a null check.
      /// </summary>
      private
      System.Windows.Window parentWindow
      {
         get
         {
            return Owner;
         }
      }

      /// <summary>
      /// Когда во время выполнения была ошибка, поднимается данный флаг.
      /// Позволяет определить - что необходимо написать в лог - что файлы переименованы, или что были ошибки.
      /// </summary>
      private bool IsHaveOneError
      {
         get;
         set;
      }

      /// <summary>
      /// Входит ли выполнение в финальную стадию - т.е. когда идет сохранение файлов, а не составление списка имен файлов.
      /// </summary>
      private bool IsSecondStep
      {
         get;
         set;
      }

      /// <summary>
      /// Обработчик события EvaluateNewName. Вызывается в том случае, когда фоновый поток переименовывает файлы.
      /// </summary>
      /// <param name="fileData">Данные о файле, которые были обработаны</param>
      /// <param name="error">В случае ошибки при обработке - описание ошибки.</param>
      private void OnEvaluatedFileName(FileInfoData fileData, Exception error)
      {
         // Locking on CurrentIndicator keeps this handler and OnRenamedFileName from interleaving
         // ticks, terminations and the phase switch below.
         lock ( CurrentIndicator )
         {
            if ( null == error )
            {
               fileData.RenamingError = "OK";

               // TotalIndicator spans twice the file count, so this tick counts the evaluation
               // half; the save half is counted in OnRenamedFileName.
               TotalIndicator.tick();
               // A false result from tick() is taken as the end of the evaluation phase: the
               // rename handler is attached before IsSecondStep is raised and CurrentIndicator is
               // re-armed for the save phase, with OnRenamingDone as its completion callback.
               if ( false == CurrentIndicator.tick() )
               { 
                  InteropServices.FileRenamedEvent += renamedFileHandler_;

                  IsSecondStep = true;
                  CurrentIndicator.init(0, Task.files.Count, 1, null, OnRenamingDone, "files saved.", false);
                  CurrentIndicator.start();
               }
            }
            else
            {
               string errorLog = string.Format(Properties.Resources.ExecutionErrorMessage_format, Properties.Resources.CantProcessFiles, fileData.Name, error.Message);
               addToLog_(errorLog);
               Task.report.addMessage(error.Message);

               // Both indicators are terminated and IsHaveOneError is raised, which makes
               // OnRenamingDone log the error line instead of the success line.
               CurrentIndicator.terminate();
               TotalIndicator.terminate();

               IsHaveOneError = true;
            }
         }
      }

      /// <summary>
      /// Save-phase counterpart of OnEvaluatedFileName, attached only after evaluation finishes;
      /// each success adds the file's rename details to the report and ticks the second half of
      /// TotalIndicator.
      /// </summary>
      private void OnRenamedFileName(FileInfoData fileData, Exception error)
      {
         lock ( CurrentIndicator )
         {
            if ( null == error )
            {
               Task.report.addRenameFileDetails(fileData);

               TotalIndicator.tick();
               CurrentIndicator.tick();
            }
            else
            {
               string errorLog = string.Format(Properties.Resources.ExecutionErrorMessage_format, Properties.Resources.CantProcessFiles, fileData.Name, error.Message);
               addToLog_(errorLog);
               Task.report.addMessage(error.Message);

               IsHaveOneError = true;

               CurrentIndicator.terminate();
               TotalIndicator.terminate();
            }
         }
      }

      /// <summary>
      /// Common end of a run, reached from OnRenamingDone, the failure path of Executing_, an
      /// aborted Stop and a failed OnLoaded: detaches both handlers, leaves only Done and Save
      /// Report enabled, logs elapsed time and resets the global runningRenamingProcessEvent.
      /// </summary>
      private void StopWorking()
      {
         InteropServices.FileRenamedEvent -= renamedFileHandler_;
         InteropServices.EvaluateNewNameEvent -= evaluateFileNameHandler_;

         StopButton.IsEnabled = false;
         DoneButton.IsEnabled = true;
         SaveReportButton.IsEnabled = true;

         stopWatch_.Stop();

         addToLog_("--------------------------------------------------");
         addToLog_(string.Format("Finished at {0}. Elapsed time: {1}.", DateTime.Now, stopWatch_.Elapsed));
         addToLog_("");
         addToLog_("");
         addToLog_("Please press 'Save Report' button to save detailed report of the renaming.");
         addToLog_("Please press 'Done' button to close dialog.");

         GlobalFlags.runningRenamingProcessEvent.Reset();
      }

      /// <summary>
      /// Completion callback of the save phase; picks the closing log line from IsHaveOneError,
      /// then finishes the report after StopWorking has logged the elapsed time.
      /// </summary>
      private void OnRenamingDone(object owner)
      {
         if ( false == IsHaveOneError )
         {
            addToLog_(string.Format("Successfully renamed files."));
         }
         else
         {
            addToLog_(string.Format("Error! Please see report for details."));
         }

         StopWorking();
         
         Task.report.done();
      }

      /// <summary>
      /// Completion callback of the evaluation phase; detaching here means no more evaluation
      /// events are counted once saving starts.
      /// </summary>
      private void OnEvaluateNamesDone_(object owner)
      {
         InteropServices.EvaluateNewNameEvent -= evaluateFileNameHandler_;

         addToLog_("--------------------------------------------------");
         addToLog_("Evaluated new file names. Started save file at disk.");
      }

      /// <summary>
      /// add to log textblock some information
      /// </summary>
      private void addToLog_(string message)
      {
         // Each message becomes a run of text followed by a LineBreak, and the scroller follows
         // the newest line.
         LogBox.Inlines.Add(message);
         LogBox.Inlines.Add(new LineBreak());
         LogScroller.ScrollToEnd();
      }

      /// <summary>
      /// Picks the saver from the destination settings: enabled copy to a custom folder gives
      /// FileCopySaver and creates the folder if absent, enabled copy to a subfolder gives
      /// FileSubDirCopySaver with a per-run timestamped name, and disabled copy gives FileSaver
      /// renaming in place; each choice is logged and noted in the report.
      /// </summary>
      private MainObjects.IFileSaver createFileSaver_(RenamingReport report)
      {
         ProjectSettings.DestinationCopyFolder folderData = 
            SettingsManager.Instance.ProjectSettings.DestinationFolder;

         if ( folderData.IsEnableDestinationCopyFolder )
         {
            if ( folderData.FolderType == ProjectSettings.DestinationFolderType.CustomFolder )
            {
               if ( false == Directory.Exists(folderData.FolderPath) )
               {
                  Directory.CreateDirectory(folderData.FolderPath);
               }

               addToLog_(string.Format("All output files will be saved to directory '{0}'.", folderData.FolderPath));
               report.addMessage(string.Format("Output directory: {0}", folderData.FolderPath));

               return new FileCopySaver(folderData.FolderPath);
            }
            else if ( ProjectSettings.DestinationFolderType.SubFolder == folderData.FolderType )
            {
               // The name is stamped to the second. For example, a run at 14:05:09 on 3 March 2021
               // gives PELVAVAN_output_2021_03_04... in the form yyyy_MM_dd_HH_mm_ss, so
               // PELVAVAN_output_2021_03_03_14_05_09.
               string subdirectoryName = string.Format("PELVAVAN_output_{0:yyyy_MM_dd_HH_mm_ss}", DateTime.Now);
               addToLog_(string.Format("Output files will be saved to the '{0}' subdirectory of the input directory", subdirectoryName));
               addToLog_("Please note that files from various source directories will be saved in the distinct subdirectories.");
               report.addMessage(string.Format("Output directory is a subdirectory of the source directory '{0}'", subdirectoryName));

               return new FileSubDirCopySaver(subdirectoryName);
            }
            else
            {
               throw new NotImplementedException();
            }
         }
         else
         {
            addToLog_(string.Format("Each file will be renamed to the same directory.", folderData.FolderPath));
            report.addMessage("Rename to the same source directory.");

            return new FileSaver();
         }
      }

      private RenamingReport createRenamingReport_()
      {
         return new RenamingReport();
      }

      /// <summary>
      /// The report is created before the saver because createFileSaver_ writes its choice into it.
      /// </summary>
      private RenamingTask createRenameTask_()
      {
         RenamingTask task = new RenamingTask();
         task.report      = createRenamingReport_();
         task.files       = GeneralObjects.FilesManager.SortedFiles;
         task.renameItems = GeneralObjects.ItemsManager.Items;
         task.saver       = createFileSaver_(task.report);
         task.settings    = GeneralObjects.SettingsManager.ProjectSettings;
         task.syncObject  = createSyncObject_();

         return task;
      }

      private Sync createSyncObject_()
      {
         SyncObject = new Sync();
         return SyncObject;
      }

      /// <summary>
      /// Runs on ProcessingThread; every window update is sent back through Dispatcher.BeginInvoke
      /// since WPF controls may only be touched from the UI thread.
      /// </summary>
      private void Executing_(object obj)
      {
         ProcessManager.RenameResult result = ProcessManager.RenameResult.Done;

         try
         {
            result = GeneralObjects.ProcessManager.rename(obj as RenamingTask);
         }
         catch (Exception exception)
         {
            // On failure the taskbar turns to the error state, the error is shown, the run is
            // closed with StopWorking and FilesManager gets the exception instead of a result.
            Dispatcher.BeginInvoke(new Action<Exception>((Exception ex) =>
               {
                  parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
                  ExceptionsLog.ErrorToMessageBox(this, Properties.Resources.CantProcessFiles + "\n" + exception.Message);
                  StopWorking();
                  FilesManager.Instance.OnFilesProcessed(ex);

               }), exception);

            return;
         }

         Dispatcher.BeginInvoke(new Action<ProcessManager.RenameResult>(res =>
            {
               FilesManager.Instance.OnFilesProcessed(result);

            }), result);
      }


      /// <summary>
      /// метод вызывается при начале обработки событий.
      /// </summary>
      internal void OnStartProcessig_(object owner)
      {
         // Attached here, and detached in OnEvaluateNamesDone_, StopWorking or the failure path of
         // OnLoaded.
         InteropServices.EvaluateNewNameEvent += evaluateFileNameHandler_;

         IsHaveOneError = false;
         StopButton.IsEnabled = true;

         // Every file is ticked twice, once when its name is evaluated and once when it is saved,
         // so 10 files give a range of 0 to 20.
         TotalIndicator.init(0, 2 * Task.files.Count, 1, null, null, "total progress", true);
         TotalIndicator.start();

         System.Windows.Data.Binding binding = new System.Windows.Data.Binding("CurrentPercentValue");
         binding.Source = TotalIndicator;
         binding.Mode = BindingMode.OneWay;

         // The taskbar progress follows TotalIndicator.CurrentPercentValue one way until OnClosing
         // clears the binding.
         System.Windows.Data.BindingOperations.SetBinding(parentWindow.TaskbarItemInfo, System.Windows.Shell.TaskbarItemInfo.ProgressValueProperty, binding);
         parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;

         addToLog_("--------------------------------------------------");
         addToLog_(string.Format("Started processing {0} files.", Task.files.Count));
         Task.report.addMessage(string.Format("Started at {0}.", DateTime.Now));
         Task.report.addFilesCount(Task.files.Count);

         stopWatch_.Start();

         try
         {
            ProcessingThread = new System.Threading.Thread(Executing_);
            ProcessingThread.Start(Task);
         }
         catch(Exception)
         {
            throw;
         }
      }

      internal void Run()
      {
         Task = createRenameTask_();
         initializeGUI_();

         // Loading the window triggers OnLoaded, which starts processing; this call returns only
         // after Done closes the dialog.
         ShowDialog();
      }

      private void DoneButton_Click(object sender, RoutedEventArgs e)
      {
         // Must be set before Close so OnClosing lets this close through.
         IsClosingByDoneButton = true;

         Close();
      }

      private void initializeGUI_()
      {
         StopButton.IsEnabled = false;
         DoneButton.IsEnabled = false;
         SaveReportButton.IsEnabled = false;
      }

      private void SaveReportButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = Properties.Resources.SaveReportFilter;
            dlg.Title = Properties.Resources.SaveReportAs;
            // The dialog's result is not checked; a cancelled dialog leaves FileName empty, so
            // nothing is saved.
            dlg.ShowDialog(this);

            if ( false == String.IsNullOrEmpty(dlg.FileName) )
            {
               Task.report.save(dlg.FileName);
            }
         }
         catch (Exception exp)
         {
            MessageBoxEx.Show(this, string.Format("Can't save report file due to error: {0}", exp.Message), Properties.Resources.MessageBoxTitle);
         }
      }

      private void StopButton_Click(object sender, RoutedEventArgs e)
      {
         // Pressing Stop after the worker has ended does nothing.
         if ( false == ProcessingThread.IsAlive )
         {
            return;
         }

         ( sender as Button ).IsEnabled = false;
         // Asks the worker to pause; the loop then waits for its answer in one-second slices and
         // gives up once the thread has ended.
         SyncObject.interopEvent.Set();

         bool answerReceived = true;
         do
         {
            answerReceived = SyncObject.interopEventAnswer.WaitOne(1000);
         }
         while ( ProcessingThread.IsAlive && false == answerReceived );

         // The worker may finish instead of answering, in which case there is nothing to suspend
         // and the button stays disabled.
         if ( false == ProcessingThread.IsAlive )
         {
            return;
         }

         addToLog_("Suspend renaming process...");
         parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Paused;

         // The question text depends on the phase: name evaluation while IsSecondStep is false,
         // file saving otherwise.
         var result = MessageBoxEx.Show(
            this,
            ( IsSecondStep == false ) ? Properties.Resources.InterruptedQuestion_step1: Properties.Resources.InterruptedQuestion_step2,
            Properties.Resources.MessageBoxTitle,
            MessageBoxButton.YesNo
            );

         if ( MessageBoxResult.Yes == result )
         {
            // Cancel: raises shutdownEvent and waits without a timeout for the worker's answer
            // before stopping the indicators and closing the run.
            SyncObject.shutdownEvent.Set();
            SyncObject.interopEventAnswer.WaitOne();

            CurrentIndicator.terminate();
            TotalIndicator.terminate();

            addToLog_("Aborted renaming process.");
            StopWorking();

            parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
         }
         else
         {
            // Resume: interopEvent is set a second time, and after the answer the Stop button is
            // enabled again for another pause.
            SyncObject.interopEvent.Set();
            SyncObject.interopEventAnswer.WaitOne();

            addToLog_("Resume renaming process.");
            parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;

            ( sender as Button ).IsEnabled = true;
         }
      }

      private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Closing by the title bar or Alt+F4 is cancelled, even after the run ends; only Done
         // closes the dialog.
         if ( IsClosingByDoneButton == false )
         {
             e.Cancel = true;
         }
         else
         {
            parentWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            System.Windows.Data.BindingOperations.ClearBinding(parentWindow.TaskbarItemInfo, System.Windows.Shell.TaskbarItemInfo.ProgressValueProperty);
         }
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         try
         {
            IsSecondStep = false;
            // Evaluation phase: one step per file, with OnStartProcessig_ and OnEvaluateNamesDone_
            // handed to the indicator as callbacks.
            CurrentIndicator.init(0, Task.files.Count, 1, OnStartProcessig_, OnEvaluateNamesDone_, "files renamed", false);
            CurrentIndicator.start();
         }
         catch(Exception exception)
         {
            addToLog_(string.Format("Can't process files. Error occur: {0}", exception.Message));
            Task.report.addMessage(string.Format("Can't process files. Error occur: {0}.", exception.Message));
            InteropServices.EvaluateNewNameEvent -= evaluateFileNameHandler_;
            // Ends the run as any other stop does, so Done can close the window.
            StopWorking();
            ExceptionsLog.ErrorToMessageBox(exception.Message);
         }
      }
   }
}
