/*
 * A singleton that computes new file names from a list of rename items and, when renaming, writes
 * the files through an IFileSaver. Preview and rename share evaluateNewNames_, which starts the
 * context items and, for each file, substitutes variable values into each enabled item's
 * properties. It hands those values to the item as a Remapping, appends the extension, and finally
 * finishes the context items. A null Sync object selects preview mode. rename() then runs
 * renameFileNames_ through the saver's init/save/done sequence. Between files,
 * checkIsProcessAbortedByUser_ handshakes with another thread through events to pause, resume or
 * abort.
 */
using PELVAVAN.HelpClasses;
using PELVAVAN.Items;
using PELVAVAN.MainObjects;
using PELVAVAN.MainObjects.Renaming;
using PELVAVAN.Variables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PELVAVAN.Singletons;
using System.IO;
using System.Reflection;
namespace PELVAVAN.Singletons
{


    /// <summary>
    /// Class provides renaming operations over files (preview/rename)
    /// </summary>
    public class ProcessManager
    {
        #region singleton implementaion
        /// <summary>
        /// Created eagerly by the static initializer; the private constructor leaves Instance as
        /// the only way to reach it.
        /// </summary>
        private static readonly ProcessManager _instance = new ProcessManager();

        private ProcessManager()
        {

        }

        public static ProcessManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region private process methods

        /// <summary>
        /// Used by preview when the input data is known to be invalid, so no name evaluation is
        /// attempted.
        /// </summary>
        private void invalidateFiles_(ICollection<FilesManager.FileInfoData> files)
        {
            foreach (var file in files)
            {
                invalidateFile_(file);
            }
        }

        private void invalidateFile_(FilesManager.FileInfoData file)
        {
            // Puts the InvalidCharacters resource text where the new name would appear and
            // notifies bindings of the change.
            file.NewName = Properties.Resources.InvalidCharacters;
            file.OnPropertyChanged("NewName");
        }

        /// <summary>
        /// Prepares context items before the new names are evaluated
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="files"></param>
        private void startContextItems_(ICollection<BaseRenameItem> collection, ICollection<FilesManager.FileInfoData> files, Boolean isPreviewMode)
        {
            // Only items that are BaseRenameContextItem receive start; endContextItems_ applies
            // the same filter for finish.
            foreach (var item in collection.OfType<PELVAVAN.Items.BaseRenameContextItem>())
            {
                item.start(files, isPreviewMode);
            }
        }

        private void endContextItems_(ICollection<BaseRenameItem> collection, ICollection<FilesManager.FileInfoData> files, Boolean isPreviewMode)
        {
            foreach (var item in collection.OfType<PELVAVAN.Items.BaseRenameContextItem>())
            {
                item.finish(files, isPreviewMode);
            }
        }

        /// <summary>
        /// The inner methods return Done or AbortedByUser. rename() turns AbortedByUser into the
        /// phase-specific values so the caller knows which phase stopped.
        /// </summary>
        internal enum RenameResult
        {
            Done,
            DoneEvaluateNewNameProcess,
            AbortedByUser,
            AbortedByUser_EvaluateNewNameProcess,
            AbortedByUser_SaveProcess,
            Error
        }
        /// <summary>
        /// The saver is used as InitFileSaver, then SaveFile for each file in order, then
        /// DoneFileSaver. A user abort breaks out of the loop but still reaches DoneFileSaver. An
        /// exception from SaveFile propagates before DoneFileSaver runs.
        /// </summary>
        private RenameResult renameFileNames_(ICollection<FilesManager.FileInfoData> files, IFileSaver fileSaver, Sync syncObject, ProjectSettings settings, RenamingReport report)
        {
            var retCode = RenameResult.Done;

            try
            {
                fileSaver.InitFileSaver(settings);
            }
            catch
            {
                throw;
            }

            foreach (var fileObj in files)
            {
                try
                {
                    fileSaver.SaveFile(fileObj);
                }
                catch (Exception exception)
                {
                    // The failing file is reported together with its exception before the
                    // exception propagates and stops the loop.
                    RaiseEvent_FileRenamed(fileObj, exception);    //used for testing
                    throw;
                }

                RaiseEvent_FileRenamed(fileObj, null); //used for testing

                //check user action
                if (checkIsProcessAbortedByUser_(syncObject, ref retCode))
                {
                    //abort process by user
                    break;
                }
            }
            try
            {
                fileSaver.DoneFileSaver(settings);
            }
            catch
            {
                throw;
            }
            return retCode;
        }

        /// <summary>
        /// Evaluates new names of the files
        /// </summary>
        /// <param name="collection">collection of rename items (file mask)</param>
        /// <param name="files">collection of attached files objects (file name, location, Ext)</param>
        /// <param name="syncObject">null in preview mode</param>
        /// <returns></returns>
        private RenameResult evaluateNewNames_(ICollection<BaseRenameItem> collection, ICollection<FilesManager.FileInfoData> files, IFileSaver fileSaver, Sync syncObject, ProjectSettings settings, RenamingReport report)
        {
            // Only rename() passes a Sync object, so null means preview, where names are shown but
            // nothing is saved.
            Boolean isPreviewMode = null == syncObject;

            var result = RenameResult.Done;

            startContextItems_(collection, files, isPreviewMode);

            // Maps each full target path to the index of the first file that produced it, so a
            // later clash can report both files.
            Dictionary<string, int> newFilePaths = new Dictionary<string, int>();

            for (int i = 0; i < files.Count; ++i)
            {
                // The result here is the one set by the previous file's finally block; returning
                // at this point skips endContextItems_.
                if (RenameResult.AbortedByUser == result)
                {
                    return result;
                }

                var fileObj = files.ElementAt(i);
                if (null == fileObj)
                {
                    throw new ArgumentException("File is null");
                }

                try
                {
                    // Each item starts from the base name without extension, for example
                    // "photo.jpg" gives "photo". Items may then change NewName and NewExtension.
                    fileObj.NewName = System.IO.Path.GetFileNameWithoutExtension(fileObj.Name);
                    fileObj.NewExtension = fileObj.Extension;

                    //one file
                    foreach (var renameItem in collection)
                    {
                        if (renameItem.IsEnable)
                        {
                            // A null manager leaves remap empty, and the item is processed without
                            // substituted values.
                            Variables.ItemVariablesManager item = VariablesManager.Instance.GetVariablesManagerForItem(renameItem);

                            // try to initialize remap object
                            Variables.Remapping remap = new Variables.Remapping();

                            if (null != item)
                            {
                                // if item variables are not null, initialize remap object
                                foreach (KeyValuePair<PropertyInfo, ItemVariablesManager.ProvidersForProperty> kv in item.propertyDict)
                                {
                                    // Reads the item's property through reflection and casts it to
                                    // string. Every occurrence of each variable key in that text
                                    // is replaced by the variable's value for this file, with null
                                    // counting as "". Example: text "A_K_B" with key "K"
                                    // calculating "7" gives "A_7_B".
                                    string value = (string)kv.Key.GetValue(kv.Value.dataSource, null);
                                    if (null != value)
                                    {
                                        foreach (KeyValuePair<string, Variable> item_kv in kv.Value.variables)
                                        {
                                            // The variable's arguments are parsed from the key
                                            // text itself.
                                            string[] values = Variables.VariableChecker.GetArguments(item_kv.Key);
                                            string replacement = item_kv.Value.calc(fileObj, values);

                                            if (null == replacement)
                                            {
                                                replacement = "";
                                            }

                                            value = value.Replace(item_kv.Key, replacement);
                                        }
                                    }

                                    // Keyed by property name, so the item can look up its
                                    // substituted text by name; a null property value is stored as
                                    // null.
                                    remap.dict.Add(kv.Key.Name, value);
                                }
                            }

                            try
                            {
                                // use remap
                                renameItem.process(fileObj, remap);
                            }
                            catch (Exception)
                            {
                                // The file is marked invalid and the error rethrown to the outer
                                // catch. There, preview marks it again and moves on to the next
                                // file, while rename reports it and stops.
                                invalidateFile_(fileObj);
                                throw;
                            }
                        }
                    }

                    // The extension is appended directly with no separator added here, so
                    // NewExtension must carry its own dot.
                    fileObj.NewName += fileObj.NewExtension;
                }
                catch (Exception ex)
                {
                    if (isPreviewMode)
                    {
                        invalidateFile_(fileObj);
                    }
                    else
                    {
                        // BeginInvoke queues the report without waiting, unlike
                        // RaiseEvent_EvaluateNewName, which blocks until the dispatcher has run
                        // it.
                        GeneralObjects.WindowDispatcher.BeginInvoke(new Action<FilesManager.FileInfoData, Exception>((fileObj_, ex_) =>
                        {
                            PELVAVAN.HelpClasses.InteropServices.RaiseEvent_EvaluateNewName(fileObj_, ex_); //used for testing
                        }), new object[] { fileObj, ex });

                        throw;
                    }
                }
                finally
                {
                    // Runs after every file, even when an exception is thrown; in preview the Sync
                    // object is null and this does nothing.
                    checkIsProcessAbortedByUser_(syncObject, ref result);
                }

                //assign full path
                if (isPreviewMode)
                {
                    fileObj.OnPropertyChanged("NewName");
                }
                else
                {
                    // Example: if files 0 and 3 both resolve to the same target path, index 0 is
                    // stored first. File 3 then throws DuplicateFileNames listing file 3 and file
                    // 0. No file has been saved at this point, because saving only starts after
                    // evaluation.
                    fileObj.NewLocation = fileSaver.GetNewFileLocation(fileObj);
                    var newFilePath = System.IO.Path.Combine(fileObj.NewLocation, fileObj.NewName);
                    // The whole target paths are compared, so only equal paths are reported as
                    // duplicates.
                    if (!newFilePaths.ContainsKey(newFilePath))
                    {
                        newFilePaths.Add(newFilePath, i);
                        RaiseEvent_EvaluateNewName(fileObj, null); //used for testing
                    }
                    else
                    {
                        var exc = new DuplicateFileNames(new List<FilesManager.FileInfoData>() { fileObj, files.ElementAt(newFilePaths[newFilePath]) }, "Find duplicates");
                        RaiseEvent_EvaluateNewName(fileObj, exc); //used for testing

                        throw exc;
                    }
                }
            }

            // An abort detected after the last file also returns without finishing the context
            // items.
            if (RenameResult.AbortedByUser == result)
            {
                return result;
            }

            endContextItems_(collection, files, isPreviewMode);

            return result;
        }



        /// <summary>
        /// Dispatcher.Invoke blocks the calling thread until the handler has run on the window's
        /// dispatcher thread.
        /// </summary>
        void RaiseEvent_EvaluateNewName(FilesManager.FileInfoData fileObj, Exception ex)
        {
            GeneralObjects.WindowDispatcher.Invoke(new Action<FilesManager.FileInfoData, Exception>((fileObj_, ex_) =>
            {
                PELVAVAN.HelpClasses.InteropServices.RaiseEvent_EvaluateNewName(fileObj_, ex_);
            }), new object[] { fileObj, ex });
        }

        void RaiseEvent_FileRenamed(FilesManager.FileInfoData fileObj, Exception ex)
        {
            GeneralObjects.WindowDispatcher.Invoke(new Action<FilesManager.FileInfoData, Exception>((fileObj_, ex_) =>
            {
                PELVAVAN.HelpClasses.InteropServices.RaiseEvent_FileRenamed(fileObj_, ex_);
            }), new object[] { fileObj, ex });
        }

        /// <summary>
        /// check user actions and update internal state machine in according with the state
        /// </summary>
        /// <param name="syncObject"></param>
        /// <param name="currentResult"></param>
        /// <returns></returns>
        private bool checkIsProcessAbortedByUser_(Sync syncObject, ref RenameResult currentResult)
        {
            // Polls without waiting. When the other side sets interopEvent, this side resets it,
            // acknowledges through interopEventAnswer and blocks. Another interopEvent means
            // resume. shutdownEvent (WaitAny index 1) means abort, which sets currentResult to
            // AbortedByUser and returns true. Each branch resets the event it woke on and
            // acknowledges again.
            if (null != syncObject)
            {
                if (true == syncObject.interopEvent.WaitOne(0)) //not wait
                {
                    // process stop button pressed
                    syncObject.interopEvent.Reset();

                    // request read
                    syncObject.interopEventAnswer.Set();

                    // wait new event
                    int which = System.Threading.WaitHandle.WaitAny(
                        new System.Threading.WaitHandle[] {
                                    syncObject.interopEvent,
                                    syncObject.shutdownEvent
                                });

                    if (1 == which)
                    {
                        // shutdown
                        syncObject.shutdownEvent.Reset();
                        syncObject.interopEventAnswer.Set();

                        // set error code
                        currentResult = RenameResult.AbortedByUser;
                        return true;
                    }
                    else
                    {
                        // continue

                        syncObject.interopEvent.Reset();
                        syncObject.interopEventAnswer.Set();
                    }
                }
            }
            return false;
        }
        #endregion

        #region Internal interface
        /// <summary>
        /// Apply renamings without showing the result
        /// </summary>
        /// <param name="task">rename items, files, saver, settings and the object synchronizing the processing thread with the GUI thread</param>
        internal RenameResult rename(RenamingTask task)
        {
            RenameResult retCode = RenameResult.Done;

            // evaluate new file names
            try
            {
                retCode = evaluateNewNames_(task.renameItems, task.files, task.saver, task.syncObject, task.settings, task.report);
                if (RenameResult.AbortedByUser == retCode)
                {
                    return RenameResult.AbortedByUser_EvaluateNewNameProcess;
                }
            }
            catch
            {
                throw;
            }

            // save files
            try
            {
                retCode = renameFileNames_(task.files, task.saver, task.syncObject, task.settings, task.report);
                if (RenameResult.AbortedByUser == retCode)
                {
                    return RenameResult.AbortedByUser_SaveProcess;
                }
            }
            catch
            {
                throw;
            }

            return retCode;
        }

        /// <summary>
        /// Preview result
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="files"></param>
        internal void preview(ICollection<BaseRenameItem> collection, ICollection<FilesManager.FileInfoData> files, Boolean isValidData)
        {
            if (isValidData)
            {
                //start preview
                //encountered no errors
                try
                {
                    evaluateNewNames_(collection, files, null, null, null, null);
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                //there're exceptions in the prepopess.
                //maybe some file names are beeing duplicated, maybe looking-up variables propess brokes
                invalidateFiles_(files);
            }
        }

        /// <summary>
        /// clear preview's results
        /// </summary>
        /// <param name="files"></param>
        internal void clearPreview(ICollection<FilesManager.FileInfoData> files)
        {
            // Clears both the new name and the new extension for each file. A null entry throws
            // after earlier files have already been cleared.
            foreach (var file in files)
            {
                if (null == file)
                {
                    throw new ArgumentException("File is null");
                }

                file.NewName = file.NewExtension = "";
                file.OnPropertyChanged("NewName");
            }
        }
        #endregion
    }
}
