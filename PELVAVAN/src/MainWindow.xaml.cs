using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using PELVAVAN.HelpClasses;
using PELVAVAN.Singletons;
using PELVAVAN.Variables;

using Microsoft.Win32;
using System.Windows.Data;
using System.Windows.Threading;
using PELVAVAN.MainObjects;

namespace PELVAVAN {
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window, INotifyPropertyChanged {
    /// <summary>
    /// Объект информирующий о ошибках и состоянии приложения
    /// Эти данные отображаются в StatusBar в основном окне
    /// </summary>
    private StatusBarInformer informer_;

    /// <summary>
    /// Доступ к информатору
    /// </summary>
    private StatusBarInformer statusBarInformer {
      get {
        if (informer_ != null)
          return informer_;

        informer_ = this.FindResource("statusBarInformer") as StatusBarInformer;
        return informer_;
      }
    }

    /// <summary>
    /// Панель, которая служит, для посоединения скроллинга и головы лист представления
    /// К нему привязізаюся события смены скроллинга и, соответственно, происходит обновление превью
    /// </summary>
    private VirtualizingStackPanel panel_;

    public static readonly DependencyProperty HalfActualWidthProperty = DependencyProperty.Register(
      "HalfActualWidth",
      typeof(double),
      typeof(MainWindow));

    public MainWindow() {
      this.InitializeComponent();

      // на случай, если забыли, в xaml указать
      this.DataContext = this;
      this.RecentFilesRootMenu.DataContext = RecentFilesManager.Instance;

      // If loading settings fails, the user chooses between going on and closing.
      try {
        loadSettings_();
      } catch {
        MessageBoxResult answer = MessageBox.Show(
          this,
          Properties.Resources.CantLoadSettings,
          Properties.Resources.MessageBoxTitle,
          MessageBoxButton.YesNo);

        if (MessageBoxResult.No == answer) {
          this.Close();
          return;
        }
      }
    }

    /// <summary>
    /// Создает проект с нуля
    /// На экране будет пустохата
    /// </summary>
    private void CreateNew_() {
      // создаем новый проект
      try {
        this.OnNew_();
      } catch (Exception ex) {
        ExceptionsLog.ErrorToMessageBox(string.Format(Properties.Resources.InternalErrorMessage_format, ex.Message));
        this.Close();
      }
    }

    /// <summary>
    /// Половина ширины окна
    /// </summary>
    public double HalfActualWidth {
      // The getter computes half of ActualWidth rather than reading the dependency property; the
      // setter only stores the value.
      get { return this.ActualWidth / 2.0; }
      set { SetValue(HalfActualWidthProperty, value); }
    }

    /// <summary>
    /// Halves the window width bound to HalfActualWidthProperty
    /// </summary>
    private class HalfWidthConverter : IValueConverter {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return (double)value / 2.0;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Текущий открытый скрипт
    /// </summary>
    private string scriptPath {
      get;
      set;
    }

    /// <summary>
    /// Объект, который отображает прогрессбар во время загрузке списка файлов или загрузки/сохранения проекта
    /// </summary>
    private BusyIndicatorDialog BusyIndicator {
      get;
      set;
    }

    /// <summary>
    /// Менеджер файлов
    /// </summary>
    public FilesManager FilesManager {
      get { return GeneralObjects.FilesManager; }
    }

    /// <summary>
    /// Менеджер элементов
    /// </summary>
    public ItemsManager ItemsManager {
      get { return GeneralObjects.ItemsManager; }
    }

    /// <summary>
    /// Менеджер процессов
    /// </summary>
    public ProcessManager ProcessManager {
      get { return ProcessManager.Instance; }
    }

    private void OnLoaded(object sender, RoutedEventArgs e) {
      GeneralObjects.mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
      // Stores the UI thread id and dispatcher for code that must come back to this thread.
      GeneralObjects.WindowDispatcher = this.Dispatcher;

      // Ищем в визуальном дереве нужный объект
      panel_ = Utils.FindVisualChild<VirtualizingStackPanel>(this.filesListView);
      // The previews and scroll tracking depend on this panel; without it the app cannot work, so
      // the window closes.
      if (null == panel_) {
        ExceptionsLog.ErrorToMessageBox(string.Format(Properties.Resources.InternalErrorMessage_format, Properties.Resources.CantInitializeApplication));
        this.Close();
        return;
      }

      //регистрируем событие
      panel_.ScrollOwner.ScrollChanged += this.ScrollOwner_ScrollChanged;

      this.ItemsManager.Items.CollectionChanged += Items_CollectionChanged;
      this.FilesManager.Files.CollectionChanged += Files_CollectionChanged;

      // переносим объекты для работы с переменными в контекстные меню
      var contextMenu = this.FindResource("TextBoxContextMenuWithVariables") as ContextMenu;
      contextMenu.DataContext = VariablesManager.Instance;

      // создаем ссылку на событие, которое будет обновлять половину ширины окна
      var binding = new Binding();
      binding.Source = this;
      binding.Path = new PropertyPath("ActualWidth");
      binding.Mode = BindingMode.OneWay;
      binding.Converter = new HalfWidthConverter();
      // HalfActualWidth follows half of ActualWidth one way; its getter reads ActualWidth directly.
      this.SetBinding(HalfActualWidthProperty, binding);

      // устанавливаем корректные значения для колонок
      this.filesListView_SetSize("Default", filesListView.Columns[0]);
      filesListView.Columns[0].MinWidth = 15;

      this.filesListView_SetSize("Default", filesListView.Columns[1]);
      filesListView.Columns[1].MinWidth = 15;

      // устанавливаем описание в таскбарк
      if (null == this.TaskbarItemInfo) {
        this.TaskbarItemInfo = new System.Windows.Shell.TaskbarItemInfo();
      }
      this.TaskbarItemInfo.Description = string.Format("{0} v.{1}", Properties.Resources.ApplicationName, Utils.AppVersion);

      if (!Application.Current.Properties.Contains("StartupArguments")) {
        CreateNew_();
        return;
      }

      string[] args = (string[])Application.Current.Properties["StartupArguments"];

      // The first startup argument, when present, is opened as a project; otherwise a blank
      // project is made.
      if (null == args || 0 == args.Length) {
        CreateNew_();
        return;
      }

      this.openScript_(args[0]);
    }

    public bool IsUserInputValid {
      get {
        return Utils.IsValidAndEnabled(this);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged_(string propertyName) {
      if (null != this.PropertyChanged)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public string MainWindowTitle {
      get {
        if (null == scriptPath)
          return "Untitled - " + Properties.Resources.ApplicationName;

        return Path.GetFileNameWithoutExtension(scriptPath) + " - " + Properties.Resources.ApplicationName;
      }
    }

    public bool IsEnableRemoveItemButton {
      get {
        return this.IsUserInputValid && this.ItemsManager.Items.Count > 0;
      }
    }

    public bool IsEnableRemoveFilesButton {
      get {
        return this.IsUserInputValid && this.FilesManager.Files.Count > 0;
      }
    }

    /// <summary>
    ///  Loads application settings from user settings file
    /// </summary>
    private void loadSettings_() {
      // Saved sizes are applied only when remembering is on and both values are positive.
      if (Properties.Settings.Default.IsSavePosition && Properties.Settings.Default.Width > 0 && Properties.Settings.Default.Height > 0) {
        this.Width = Properties.Settings.Default.Width;
        this.Height = Properties.Settings.Default.Height;
      }

      // Reading the setting is only a probe; if it throws, the value falls back to 5.
      try {
        int forDebug = Properties.Settings.Default.RecentFilesMaxCount;
      } catch (Exception) {
        Properties.Settings.Default.RecentFilesMaxCount = 5; // set default value that can't be set from settings
      }

      try {
        string recentFiles = Properties.Settings.Default.RecentFiles;
        if ( null == recentFiles ) recentFiles = "";
        RecentFilesManager.Instance.initRecentFilesMenu(recentFiles);
      } catch (Exception) {
        ExceptionsLog.WarningToMessageBox(Properties.Resources.CantLoadRecentFilesSettings);
      }

      if (Properties.Settings.Default.IsSavePosition) {
        try {
          if (null != Properties.Settings.Default.ColumnsOrder && Properties.Settings.Default.ColumnsOrder.Length > 0) {
            var numbersStr = Properties.Settings.Default.ColumnsOrder.Split(',');
            // Any entry that is not a number throws here and the default order is kept.
            var numbers = numbersStr.Select(s => int.Parse(s)).ToArray();

            // The stored order is used only when it has one entry per column.
            if (numbers.Length == this.filesListView.Columns.Count) {
              for (int columnIndex = 0; columnIndex < this.filesListView.Columns.Count; columnIndex++) {
                this.filesListView.Columns[columnIndex].DisplayIndex = numbers[columnIndex];
              }
            }
          }
        } catch (Exception) {
          ExceptionsLog.WarningToMessageBox("Columns order sequence invalid. Will be use default order.");
        }
      }

      // обновляем информацию о папке
      this.statusBarInformer.updateDestinationFolder();
    }

    /// <summary>
    /// Saves application current settings into User settings
    /// </summary>
    private void saveSettings_() {
      if (Properties.Settings.Default.IsSavePosition) {
        Properties.Settings.Default.Width = this.Width;
        Properties.Settings.Default.Height = this.Height;
      }

      string recentFiles = RecentFilesManager.Instance.saveMenuToSettings();
      Properties.Settings.Default.RecentFiles = recentFiles;

      if (Properties.Settings.Default.IsSavePosition) {
        // Saved as comma-separated display indices in column order, for example "1,0" when the
        // columns are swapped.
        var columnsOrder = this.filesListView.Columns.Select(column => column.DisplayIndex).ToArray();
        string columnsOrderSequence = string.Join(",", columnsOrder.Select(order => order.ToString()).ToArray());
        Properties.Settings.Default.ColumnsOrder = columnsOrderSequence;
      }

      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Поведение перед закрытием окна
    /// Нужно сохранить настройки
    /// Спросить пользователя о файла, если такое нужно
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClosingWindow(object sender, CancelEventArgs e) {
      try {
        this.saveSettings_();

        // не нужно спрашивать о сохранении состояния проекта, когда его нет
        if (this.ItemsManager.Items.Count <= 0)
          return;

        if (!GlobalFlags.isClosingApplication && !GlobalFlags.isSessionEnding && Properties.Settings.Default.AskUserToSaveScriptBeforeClose) {
          // Closing is cancelled first and the question is asked later through the dispatcher; a
          // Yes or No answer sets isClosingApplication so the next Close is not stopped again.
          e.Cancel = true;

          Action action = () => {
            try {
              var answer = ExceptionsLog.MessageBox(this.GetSaveChangesQuestion(), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
              
              if (MessageBoxResult.Cancel == answer) {
                return;
              }
              
              if (MessageBoxResult.No == answer) {
                if ( null != scriptPath ) {
                  RecentFilesManager.Instance.addNewRecentFile(scriptPath);
                }
                GlobalFlags.isClosingApplication = true;
                this.Close();
              } else {
                GlobalFlags.isClosingApplication = true;
                if (null == scriptPath) {
                  // After Save or SaveAs finishes, processAdditionalTask_ sees
                  // isClosingApplication and closes the window.
                  this.SaveAs(null, null);
                } else {
                  this.Save(null, null);
                }
              }
            } catch {
              // If the dialog or saving fails, the flag is set so the window still closes instead
              // of looping on the question.
              GlobalFlags.isClosingApplication = true;
              this.Close();
            }
          };

          this.Dispatcher.BeginInvoke(action, null);
        }
      } catch {
        // Any failure while saving settings lets the window close rather than leaving it stuck
        // open.
        e.Cancel = false;
      }

    }

    /// <summary>
    /// Создает проект с нуля
    /// </summary>
    private void OnNew_() {
      GeneralObjects.ItemsManager.removeAllItems();
      this.scriptPath = null;
      this.OnPropertyChanged_("MainWindowTitle");
    }

    /// <summary>
    /// Очищение списка файлов для переименования
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void RemoveAllFiles_Executed(object sender, ExecutedRoutedEventArgs e) {
      GeneralObjects.FilesManager.Clear();
      this.resetSorting_();
    }

    private void resetSorting_() {
      // сбрасываем предыдущую сортировку
      foreach (var column in this.filesListView.Columns) {
        if (column.SortDirection.HasValue) {
          column.SortDirection = null;
          this.filesListView_SortColumn(this.filesListView, column);
        }
      }
    }

    /// <summary>
    /// Можно ли очистить список
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveAllItems_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = this.IsEnableRemoveItemButton;
    }
    
    /// <summary>
    /// Удаление выбранного файла
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void RemoveSelectedFiles_Executed(object sender, ExecutedRoutedEventArgs e) {
      this.removeSelectedFiles_();
    }

    /// <summary>
    /// Можно ли очистить список
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveAllFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = this.IsEnableRemoveFilesButton;
    }

    /// <summary>
    /// Выполняется ли команда удаления выбранных файлов
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveSelectedFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = this.IsEnableRemoveFilesButton;
    }

    /// <summary>
    /// Выполняется ли команда удаления обработчика
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveSelectedItems_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      if (null != this.itemsListView.SelectedItems && this.itemsListView.SelectedItems.Count > 0) {
        e.CanExecute = this.IsEnableRemoveItemButton;
      } else {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Выполняется в том случае, если удалось выполнить команду дублироания
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloneSelectedItems_Executed(object sender, ExecutedRoutedEventArgs e) {
      if (null != itemsListView.SelectedItems && itemsListView.SelectedItems.Count > 0) {
        // Keyed by list index, so clones follow list order rather than selection order. An item
        // selected twice would throw on a duplicate key.
        var sortedList = new SortedList<int, BaseRenameItem>();
        foreach (BaseRenameItem item in this.itemsListView.SelectedItems) {
          sortedList.Add(GeneralObjects.ItemsManager.Items.IndexOf(item), item);
        }
        GeneralObjects.ItemsManager.cloneItems(sortedList.Values);
        this.updateVariablesInItems_();
      }
    }

    /// <summary>
    /// Может ли быть выполнена команда клонирования
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloneSelectedItems_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
      if (null != itemsListView.SelectedItems && itemsListView.SelectedItems.Count > 0) {
        e.CanExecute = this.IsUserInputValid;
      } else {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Удаляем всю не нужную информацию
    /// Сбрасываем сортировку
    /// </summary>
    private void removeSelectedFiles_() {
      var objects = this.filesListView.SelectedItems;

      this.FilesManager.RemoveFiles(objects);

      if (0 == this.FilesManager.Files.Count) {
        this.resetSorting_();
      }
    }

    #region МЕТОДЫ: Создания и запуска потоков - сохранение, загрузка; действия, связнанные с ними
    /// <summary>
    /// Запускает процесс сохранения сценария
    /// </summary>
    /// <param name="path">Путь сохранения скрипта</param>
    private void saveScript_(string path) {
      this.CreateBusyIndicator();
      this.BusyIndicator.ShowBusyIndicator(
        (owner) => { 
          try {
            new Thread(this.savingProject_).Start(this.createStructToSaveProject_(path));
          } catch (Exception ex) {
            this.OnNotSavedScript_(path, ex);
          }
        },
        null,
        string.Format(Properties.Resources.SavingProject, System.IO.Path.GetFileName(path)));
    }

    /// <summary>
    /// Создает объект для сохранения состояния проекта
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private LoadScriptStruct createStructToSaveProject_(string path) {
      return new LoadScriptStruct(
        path, 
        new List<object>() { this.ItemsManager, GeneralObjects.SettingsManager.ProjectSettings }
      );
    }
    
    /// <summary>
    /// Создает объект для загрузки проекта
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private LoadScriptStruct createStructToLoadProject_(string path) {
      return new LoadScriptStruct(path);
    }

    // методы, выполняемые после сохранения/загрузки
    private void OnNotSavedScript_(string sFilePath, Exception ex) {
      this.cancelAdditionalTask_();
      this.DestroyBusyIndicator();
      ExceptionsLog.ErrorToMessageBox(Properties.Resources.CantSaveProject + ex.Message);
    }

    private void OnSavedScript_(string sFilePath) {
      this.changeTitle_(sFilePath);
      this.DestroyBusyIndicator();

      // дополнительные события
      this.processAdditionalTask_();
    }

    /// <summary>
    /// Runs the action that was waiting for a successful save. The flags are checked in this order,
    /// so only one follow-up happens. isClosingApplication is not reset because the window closes
    /// right after.
    /// </summary>
    private void processAdditionalTask_() {
      if (GlobalFlags.isOpeningScript) {
        GlobalFlags.isOpeningScript = false;

        RecentFilesManager.Instance.addNewRecentFile(scriptPath);

        this.Open_();
      } else if (GlobalFlags.isCreatingNewScript) {
        GlobalFlags.isCreatingNewScript = false;

        RecentFilesManager.Instance.addNewRecentFile(scriptPath);

        this.OnNew_();
      } else if (GlobalFlags.isClosingApplication) {
        RecentFilesManager.Instance.addNewRecentFile(scriptPath);

        this.Close();
      }
    }

    /// <summary>
    /// Drops the action that was waiting for a save that was cancelled or failed, so that a later
    /// ordinary save does not run it.
    /// </summary>
    private void cancelAdditionalTask_() {
      GlobalFlags.isOpeningScript = false;
      GlobalFlags.isCreatingNewScript = false;
      GlobalFlags.isClosingApplication = false;
    }

    private void OnLoadedScript_(string sFilePath, List<object> objectToDeSerialize) {
      var itemsManager = objectToDeSerialize[0] as ItemsManager;

      if (null == itemsManager) {
        throw new Exception(string.Format(Properties.Resources.InternalErrorMessage_format, Properties.Resources.InternalError_itemsManager));
      }

      // The loaded rules are copied into the existing collection so that bindings and the
      // CollectionChanged handler on ItemsManager.Items keep working. Clear gives the handler no
      // removed rules, so their variables are released first.
      VariablesManager.Instance.GarbageVariables(this.ItemsManager.Items.GetEnumerator());
      this.ItemsManager.Items.Clear();
      foreach (BaseRenameItem item in itemsManager.Items) {
        this.ItemsManager.Items.Add(item);
      }

      var projectSettings = objectToDeSerialize[1] as ProjectSettings;
      // Takes whatever object sits at index 1; loadingProject_ has already checked that its type
      // is exactly ProjectSettings.
      GeneralObjects.SettingsManager.ProjectSettings = projectSettings;

      // submethod
      this.updateVariablesInItems_();
      
      this.itemsListView.SelectedIndex = 0;
      this.changeTitle_(sFilePath);
      this.DestroyBusyIndicator();
      this.Preview_(this.IsUserInputValid);

      // обновляем информацию о папке
      this.statusBarInformer.updateDestinationFolder();
    }

    private void updateVariablesInItems_() {
      var foundedVariables = RuntimeVariableSearcher.FindVariables(this.ItemsManager.Items.ToArray());
      foreach (var item in foundedVariables) {
        var stringProperties = item.Value;
        foreach (var sp in stringProperties.owner_propertyInfo_List) {
          var val = sp.Key;
          var runtimeVariables = sp.Value;
          VariablesManager.Instance.LocateVariable(item.Key, val, runtimeVariables);
        }
      }
    }
    #endregion

    #region МЕТОДЫ: метода запуска потока для Save/Load/Open
    /// <summary>
    /// Функция запускаемая в новом потоке - сохранение состояния проекта в файл
    /// </summary>
    /// <param name="obj">Обязательно должен быть объектом типа LoadScriptStruct - параметры для этой функции</param>
    private void savingProject_(object obj) {
      LoadScriptStruct sCurrentStruct = null;
      try {
        sCurrentStruct = obj as LoadScriptStruct;
        this.saveProjectToFile_(sCurrentStruct);
      } catch (Exception ex) {
        this.Dispatcher.Invoke(
          (Action<Exception>)delegate(Exception exception) {
            OnNotSavedScript_(null, exception);
          },
          DispatcherPriority.Normal,
          ex
        );

        return;
      }

      // Reached only after a successful save; sCurrentStruct was set before saving began.
      this.Dispatcher.Invoke(
        (Action<string>)delegate(string sFilePath) {
          OnSavedScript_(sFilePath);
        },
        DispatcherPriority.Normal,
        sCurrentStruct.path
      );
    }

    /// <summary>
    /// Действия по сохранению состояния проекта
    /// </summary>
    /// <param name="data"></param>
    private void saveProjectToFile_(LoadScriptStruct data) {
      ProjectWriterReader.saveProjectAtFile(data.path, data.objects.ToArray());
    }

    /// <summary>
    /// Функция запускаемая в новом потоке для загрузки состояния проекта из файла
    /// </summary>
    /// <param name="obj">Обязательно должен быть объектом типа LoadScriptStruct - параметры для этой функции</param>
    private void loadingProject_(object obj) {
      LoadScriptStruct data = null;

      try {
        data = obj as LoadScriptStruct;

        // формирование потоков
        ProjectWriterReader.loadProjectFromFile(
          data.path,
          data.types,
          ref data.objects
        );

        // Both a count check and an exact type check are made, so a file holding subclasses or
        // objects in another order is rejected.
        if (data.objects.Count != data.types.Length) {
          throw new Exception(Properties.Resources.InvalidFile_1);
        }

        for (int typeIndex = 0; typeIndex < data.types.Length; typeIndex++) {
          // GetType().Equals requires the exact type; a derived type fails this check.
          if (!data.objects[typeIndex].GetType().Equals(data.types[typeIndex])) {
            throw new Exception(
              String.Format( 
                Properties.Resources.InvalidFile_2_format,
                data.types[typeIndex].ToString(),
                data.objects[typeIndex].GetType().ToString()
              )
            );
          }
        }
      } catch (Exception ex) {
        // вывод сообщения об ошибке
        this.Dispatcher.Invoke(
          (Action<Exception>)delegate(Exception exception) {
            this.DestroyBusyIndicator();
            ExceptionsLog.ErrorToMessageBox(Properties.Resources.CantOpenProject + exception.Message);
          },
          DispatcherPriority.Normal,
          ex
        );

        return;
      }

      // вывод результатов парсинга
      this.Dispatcher.Invoke(
        (Action<string, List<object>>)delegate(string path, List<object> objects) {
          this.OnLoadedScript_(path, objects);
        },
        DispatcherPriority.Normal,
        data.path,
        data.objects
      );
    }

    /// <summary>
    /// Запускает процесс загрузки сценария в новом потоке
    /// </summary>
    /// <param name="path">Путь к файлу сценария</param>
    private void openScript_(string path) {
      this.CreateBusyIndicator();
      this.BusyIndicator.ShowBusyIndicator(
        (owner) => {
          try {
            new Thread(this.loadingProject_).Start(createStructToLoadProject_(path));
          } catch (Exception ex) {
            this.DestroyBusyIndicator();
            ExceptionsLog.ErrorToMessageBox(Properties.Resources.CantOpenProject + ex.Message);
          }
        },
        null,
        string.Format(Properties.Resources.LoadingProject, System.IO.Path.GetFileName(path)));
    }
    #endregion

    #region ОБРАБОТЧИКИ СОБЫТИЙ: добавление файлов и элементов, смена отображаемых параметров, дополнительные открытие (новый проект и др.)
    #region ДОБАВЛЕНИЕ ФАЙЛОВ
    // обработчик события, при выполнении команды - заглушка
    private void OnEmptyClick(object sender, RoutedEventArgs e) {
      // The click event is not an ExecutedRoutedEventArgs, so e becomes null; AddFile_Executed
      // does not use it.
      this.AddFile_Executed(sender, e as ExecutedRoutedEventArgs);
    }

    /// <summary>
    /// ОБработчик команды добавления файла
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"> </param>
    private void AddFile_Executed(object sender, ExecutedRoutedEventArgs e) {
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

      dlg.Multiselect = true;

      var result = dlg.ShowDialog(this);

      // GetValueOrDefault already returns false for null, so the HasValue test adds nothing.
      if (result.GetValueOrDefault() && result.HasValue) {
        this.addFilesAsync_(dlg.FileNames);
      }
    }

    /// <summary>
    /// Вывод информации во время добавления файлов
    /// </summary>
    private string OnProgressBarTick_FileAdding_(object owner, int min, int max, double current) {
      return String.Format(Properties.Resources.FilesAddingLabel_format, ((int)current).ToString(), (max - min).ToString());
    }

    private void addFilesAsync_(string[] FileNames) {
      // The whole drop or selection is rejected if validation fails; no file is added in part.
      if (!FilesManager.Instance.ValidateFiles(FileNames.ToList())) {
        ExceptionsLog.WarningToMessageBox(Properties.Resources.CantAddFiles_1);
        return;
      }

      this.CreateBusyIndicator();

      var MaxLength = FileNames.Length;
      var ParseCount = 50;

      this.BusyIndicator.ShowBusyIndicator(
        0, 
        MaxLength, 
        ParseCount,
        (owner) => {
          var indicator = owner as TalnoVan.ProgressBarOwner;
          new Thread(
            () => {
              int count = MaxLength / ParseCount;
              List<FilesManager.FileInfoData> data = new List<FilesManager.FileInfoData>();

              // Uses <= so the final partial batch is processed: 120 files with batches of 50 give
              // count 2 and ranges 0-50, 50-100, 100-120. When the length is an exact multiple,
              // the last pass has i1 == i2 and adds nothing.
              for (int index = 0; index <= count; index++) {
                int i1 = index * ParseCount;
                // The upper bound is clamped to the array length so the last batch stops at the
                // final file.
                int i2 = i1 + ParseCount < MaxLength ? i1 + ParseCount : MaxLength;

                data.Clear();
                for (int i = i1; i < i2; i++) {
                  if (null != FileNames[i]) {
                    try {
                      FilesManager.FileInfoData f1 = new FilesManager.FileInfoData(FileNames[i]);
                      data.Add(f1);
                    } catch (Exception) {
                    }
                  }
                }

                // An empty batch is not sent to the UI thread, so the progress bar is not ticked
                // for it.
                if (null != data && data.Count > 0) {
                  // Invoke blocks this worker until the batch is added on the UI thread, so the
                  // shared data list is not cleared while the UI still reads it.
                  this.Dispatcher.Invoke(
                    (Action<List<FilesManager.FileInfoData>>)delegate(List<FilesManager.FileInfoData> files) {
                      // регистрация файлов в FilesManager
                      FilesManager.Instance.AddFiles(files.ToArray());

                      // смена прогрессбара
                      indicator.tick();
                    },
                    DispatcherPriority.Normal,
                    data
                  );
                }
              }
            }
          ).Start();
        },
        (owner) => {
          // ContextIdle lets the queued batch additions and layout finish before the indicator is
          // removed.
          this.Dispatcher.BeginInvoke(
            (Action)delegate() {
              this.DestroyBusyIndicator();
            },
            System.Windows.Threading.DispatcherPriority.ContextIdle,
            null
          );
        },
        "files added."
      );
    }
    #endregion

    #region ДРУГОЕ
    /// <summary>
    /// Добавляет новый обработчик. Выполняется, при нажатии на кнопку "Добавить обработчик"
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"> </param>
    private void AddItem(object sender, ExecutedRoutedEventArgs e) {
      // The command parameter is a type name; only subclasses of BaseRenameItem are added, and
      // unknown names are ignored.
      Type t = Type.GetType(e.Parameter as string);
      if (null != t && t.IsSubclassOf(typeof(BaseRenameItem))) {
        GeneralObjects.ItemsManager.addNewItem(t);
        // Selects the new rule, which is expected to have been added at the end.
        this.itemsListView.SelectedIndex = this.itemsListView.Items.Count - 1;
      }
    }

    private void OpenRecentFile_(object sender, ExecutedRoutedEventArgs e) {
      string path = e.Parameter as string;

      this.openScript_(path);
    }

    /// <summary>
    /// Переименование файлов
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void Run_(object sender, ExecutedRoutedEventArgs e) {
      if (!GeneralObjects.ItemsManager.IsHaveEnableItems() || GeneralObjects.FilesManager.Files.Count <= 0) {
        return; // начинать нет смысла
      }

      ShowExecutionWindow();
    }

    private void ShowExecutionWindow() {
      // The event is signalled before the execution window starts running.
      GlobalFlags.runningRenamingProcessEvent.Set();

      ExecutionWindow exec = new ExecutionWindow();
      exec.Owner = this;
      exec.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      exec.Closed += OnClosedExecutionWindow;

      exec.Run();
    }

    /// <summary>
    /// Обработчик события - срабатывает, когда закрыто окно переименования
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void OnClosedExecutionWindow(object sender, EventArgs e) {
    }

    private void OnChangeCurrentItem(object sender, SelectionChangedEventArgs e) {
      var item = (sender as ListView).SelectedItem;

      if (null == item as BaseRenameItem)
        return;

      this.ItemsManager.setCurrentItem((sender as ListView).SelectedItem as BaseRenameItem);
    }

    /// <summary>
    /// Удаление текущего обработчика
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void RemoveSelectedItems_Executed(object sender, ExecutedRoutedEventArgs e) {
      this.removeSelectedItems_();
    }

    private void removeSelectedItems_() {
      if (null != itemsListView.SelectedItems) {
        int newIndex = GeneralObjects.ItemsManager.removeItems(itemsListView.SelectedItems);
        itemsListView.SelectedIndex = newIndex;
        itemsListView.Focus();
      }
    }
    
    private void RemoveAllItems_Executed(object sender, ExecutedRoutedEventArgs e) {
      GeneralObjects.ItemsManager.removeAllItems();
    }

    /// <summary>
    /// Перемещение текущего обработчика переименования на одну позицию вверх в списке (используется в XAML коде)
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void UpSelectedItem_Executed(object sender, ExecutedRoutedEventArgs e) {
      // Moving up is skipped when the first rule is selected, so the selected block keeps its
      // relative order.
      BaseRenameItem firstItem = GeneralObjects.ItemsManager.Items[0];

      if (!this.itemsListView.SelectedItems.Contains(firstItem)) {
        List<BaseRenameItem> sortedList = new List<BaseRenameItem>(itemsListView.SelectedItems.Cast<BaseRenameItem>());

        // Items are moved in ascending index order, so each lands in a slot its predecessor
        // already left. For example, selected indices 2 and 3 become 1 and 2.
        sortedList.Sort((first, second) => {
          int i1 = GeneralObjects.ItemsManager.Items.IndexOf(first);
          int i2 = GeneralObjects.ItemsManager.Items.IndexOf(second);
          return i1.CompareTo(i2);
        });

        foreach (BaseRenameItem item in sortedList) {
          GeneralObjects.ItemsManager.moveItem(item, true);
        }
        itemsListView.ScrollIntoView(sortedList[0]);
      }
    }

    /// <summary>
    /// Перемещение текущего обработчика переименования на одну позицию вниз в списке (используется в XAML коде)
    /// </summary>
    /// <param name="sender"> </param>
    /// <param name="e"> </param>
    private void DownSelectedItem_Executed(object sender, ExecutedRoutedEventArgs e) {
      // Throws when the list is empty, but the CanExecute handler requires a selection first.
      BaseRenameItem lastItem = GeneralObjects.ItemsManager.Items[GeneralObjects.ItemsManager.Items.Count - 1];

      if (!this.itemsListView.SelectedItems.Contains(lastItem)) {
        List<BaseRenameItem> sortedList = new List<BaseRenameItem>(itemsListView.SelectedItems.Cast<BaseRenameItem>());

        sortedList.Sort((first, second) => {
          int i1 = GeneralObjects.ItemsManager.Items.IndexOf(first);
          int i2 = GeneralObjects.ItemsManager.Items.IndexOf(second);
          // Descending order is used for moving down, so the lowest item does not hit the one
          // above it.
          return -i1.CompareTo(i2);
        });

        foreach (BaseRenameItem item in sortedList) {
          GeneralObjects.ItemsManager.moveItem(item, false);
        }
        itemsListView.ScrollIntoView(sortedList[0]);
      }
    }

    /// <summary>
    /// ОБработчик выполения выхода из программы
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Exit(object sender, ExecutedRoutedEventArgs e) {
      this.Close();
    }

    /// <summary>
    /// Обрабочик события выполнения сохранения файла
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Save(object sender, ExecutedRoutedEventArgs e) {
      // File.Exists returns false for a null path, so an unsaved project goes to SaveAs.
      if (File.Exists(scriptPath)) {
        this.saveScript_(scriptPath);
      } else {
        this.SaveAs(sender, e);
      }
    }

    /// <summary>
    /// Обработчик сохранения файла в новый файл (или сохранение, если файл новый)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SaveAs(object sender, ExecutedRoutedEventArgs e) {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
      dlg.Filter = Properties.Resources.OpenSaveDlg_ProjectString;
      dlg.Title = Properties.Resources.SaveProjectAs;
      dlg.ShowDialog(this);

      // The dialog result is not checked; a cancelled dialog leaves FileName empty, which skips
      // the save and the action waiting for it.
      if (!string.IsNullOrEmpty(dlg.FileName)) {
        this.saveScript_(dlg.FileName);
      } else {
        this.cancelAdditionalTask_();
      }
    }

    /// <summary>
    /// Обработчик сохранения открытия файла
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Open(object sender, ExecutedRoutedEventArgs e) {
      // нет смысла спрашивать о сохранении, если проект не создан
      if (null == scriptPath && this.ItemsManager.Items.Count <= 0) {
        this.Open_();
        return;
      }

      // вызов диалога
      MessageBoxResult result = ExceptionsLog.MessageBox(GetSaveChangesQuestion(), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

      // действия в зависимости от ответа
      if (MessageBoxResult.Cancel == result)
        return;

      if (MessageBoxResult.No == result) {
        if ( null != scriptPath ) {
          RecentFilesManager.Instance.addNewRecentFile(scriptPath);
        }
        this.Open_();
      } else {
        // The flag makes the open dialog appear after the save completes. If SaveAs is cancelled
        // or the save fails, the flag is cleared again.
        GlobalFlags.isOpeningScript = true;
        if (null == scriptPath) {
          this.SaveAs(null, null);
        } else {
          this.Save(null, null);
        }
      }
    }

    private void Open_() {
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
      dlg.Filter = Properties.Resources.OpenSaveDlg_ProjectString;
      dlg.Title = Properties.Resources.OpenProject;
      dlg.Multiselect = false;

      var result = dlg.ShowDialog();
      if (result.GetValueOrDefault() && result.HasValue && !string.IsNullOrEmpty(dlg.FileName)) {
         // формирование потоков
        this.openScript_(dlg.FileName);
      }
    }

    private void changeTitle_(string fileName) {
      this.scriptPath = fileName;
      this.OnPropertyChanged_("MainWindowTitle");
    }

    private string GetSaveChangesQuestion() {
      return String.Format(Properties.Resources.SaveChangesQuestion_format, scriptPath == null ? "Untitled" : Path.GetFileName(scriptPath));
    }

    /// <summary>
    /// Создание нового проекта
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void New(object sender, ExecutedRoutedEventArgs e) {
      if (this.ItemsManager.Items.Count <= 0)
        return;

      MessageBoxResult result = ExceptionsLog.MessageBox(GetSaveChangesQuestion(), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

      // выход в случае нажатия на отмену
      if (MessageBoxResult.Cancel == result)
        return;

      if (MessageBoxResult.No == result) {
        if ( null != scriptPath ) {
          RecentFilesManager.Instance.addNewRecentFile(scriptPath);
        }
        this.OnNew_();
      } else {   // создание нового сценария
        // The flag makes the project reset after the save completes.
        GlobalFlags.isCreatingNewScript = true;
        if (null == scriptPath) {
          this.SaveAs(null, null);
        } else {
          this.Save(null, null);
        }
      }
    }
    #endregion

    #region ОКНО ИЗМЕНЕНИЯ ОБРАБОТЧИКОВ
    private void Click_OnEnableRenameItem(object sender, RoutedEventArgs e) {
    }

    private void OnBindingSourceUpdatedEnableDisableRenameItem(object sender, DataTransferEventArgs e) {
      //обновление Preview
      this.Preview_(this.IsUserInputValid);
    }
    #endregion

    /// <summary>
    /// Обрабочик события, которое срабатывает, когда обработочное окно изменяет настройки переименования
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBindingSourceUpdatedInRenameItem(object sender, DataTransferEventArgs e) {
      if (null == sender || null == e || null == e.TargetObject || null == e.Property)
        return;

      object context = this.findVariables_(sender, e);

      this.Preview_(this.IsUserInputValid);
    }

    /// <summary>
    /// Обрабатывает события от элемента представления
    /// Заменяет переменные на объекты класса переменных
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns>Возвращает контекст, для которого выполняется событие</returns>
    private object findVariables_(object sender, DataTransferEventArgs e) {
      System.Windows.Data.Binding b = System.Windows.Data.BindingOperations.GetBinding(e.TargetObject, e.Property);

      if (null == b) {
        return null;
      }

      // Assumes the sender is a ContentControl holding a UserControl whose DataContext is the
      // current rule.
      var context = ((sender as ContentControl).Content as UserControl).DataContext;

      if (!(context is BaseRenameItem)) {
        throw new Exception(string.Format(Properties.Resources.InternalErrorMessage_format, Properties.Resources.InternalError_contextIsNotBaseRenameItem));
      }

      object instance;
      PropertyInfo val;
      // Resolves a nested binding path to the object that holds the final property and to its
      // PropertyInfo.
      Utils.GetPropertyAndObject(b.Path.Path, context, out instance, out val);

      // Only string properties can hold variables, so only those are registered.
      if (typeof(string).Equals(val.PropertyType)) {
        VariablesManager.Instance.LocateVariable(context as BaseRenameItem, instance, val);
      }

      return context;
    }

    #region ОКНО ИЗМЕНЕНИЯ ВЫБОРА ОБРАБОТЧИОКВ
    /// <summary>
    /// обрабочик события, которое вызывается, когда в окне конструирования ошибки проверки входных данных
    /// Необходимо обновить прогресс бар и возможность или запрет на добавления/удаления обработчиков и файлов
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void itemViewOwner_Error(object sender, ValidationErrorEventArgs e) {
      this.OnPropertyChanged_("IsUserInputValid");
      this.OnPropertyChanged_("IsEnableRemoveFilesButton");
      this.OnPropertyChanged_("IsEnableRemoveItemButton");
      var b = this.IsUserInputValid;

      // генерация событий и отображения ошибок
      InteropServices.RaiseEvent_ErrorInGUIOccur(Utils.FindFirstError(this));

      Preview_(b);
    }
    #endregion

    #region НАСТРОЙКИ
    /// <summary>
    /// Обработчик показа окна параметров
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Click_ShowOptions(object sender, RoutedEventArgs e) {
      Settings sw = new Settings();
      sw.Owner = this;
      sw.WindowStartupLocation = WindowStartupLocation.CenterOwner;

      sw.ShowDialog();
    }

    /// <summary>
    /// Обработчик показа окна с информацией
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Click_AboutWindow(object sender, RoutedEventArgs e) {
      About ai = new About();
      ai.Owner = this;
      ai.WindowStartupLocation = WindowStartupLocation.CenterOwner;

      ai.ShowDialog();
    }

    /// <summary>
    /// Обработчик показа окна отправки отчета об ошибке
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Click_SendBug(object sender, RoutedEventArgs e) {
      BugReport ai = new BugReport();
      ai.Owner = this;
      ai.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      ai.ShowDialog();
    }

    /// <summary>
    /// Обработчик нажатия на кнопку "Настройки запуска", отображения окна с настройками запуска
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Click_RunSettings(object sender, RoutedEventArgs e) {
      AdvancedSettings sw = new AdvancedSettings();
      sw.Owner = this;
      sw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      // The dialog edits a clone; settings are replaced only when the user accepts.
      sw.DataContext = SettingsManager.Instance.ProjectSettings.Clone();

      var result = sw.ShowDialog();
      if (result.GetValueOrDefault() && result.HasValue) {
        SettingsManager.Instance.ProjectSettings = sw.DataContext as ProjectSettings;
      }

      // обновляем информацию о папке
      this.statusBarInformer.updateDestinationFolder();
    }
    #endregion

    #region ДРУГОЕ
    private void InsertFileVariable_Executed( object sender, ExecutedRoutedEventArgs e ) {

      TextBox textBox = e.OriginalSource as TextBox;
      string varSimpleName = e.Parameter as string;
      Variable var = VariablesManager.Instance.GetMetaVariableBySimpleName( varSimpleName, typeof( Variables.MiscFileInfo.MiscFileInfoProvider ) );

      // Replaces the selection when there is one; otherwise inserts at the caret.
      if ( textBox.SelectionLength > 0 ) {
        textBox.SelectedText = var.DefaultFormat;
        return;
      }

      textBox.Text = textBox.Text.Insert( textBox.CaretIndex, var.DefaultFormat );

    }

    private void OnKeyDown_ListViewItems(object sender, KeyEventArgs e) {
      if (Key.Delete == e.Key) {
        this.removeSelectedItems_();
      }
    }

    private void OnKeyDown_ListViewFiles(object sender, KeyEventArgs e) {
      if (Key.Delete == e.Key) {
        this.removeSelectedFiles_();
      }
    }
    #endregion

    private void OnHelp(object sender, RoutedEventArgs e) {
      System.Diagnostics.Process.Start( Properties.Resources.HelpURL );
    }
    #endregion

    #region ОБРАБОТЧИКИ СОБЫТИЙ: технические - обработки событий так или иначе, связанных с переименованием файлов
    #region ПРИ ИЗМЕНЕНИИ СПИСКА ЭЛЕМЕНТОВ
    /// <summary>
    /// Обработчик события dropа файлов в список файлов
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDrop_filesListView(object sender, DragEventArgs e) {
      try {
        //проверяем коллекцию перетаскиваемых данных
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
          // получение списка файлов
          string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

          // преобразование в IEnumerable<string>
          if (files.Length > 0) {
            bool b = true;
            foreach (string s in files) {
              // A single missing path (for example a dropped folder) rejects the whole drop.
              if (!File.Exists(s)) {
                b = false;
                break;
              }
            }

            if (b) {
              addFilesAsync_(files);
            } else {
              ExceptionsLog.WarningToMessageBox(Properties.Resources.FilesAddedError_1);
            }
          }
        }
      } catch (Exception ex) {
        ExceptionsLog.ErrorToMessageBox(string.Format(Properties.Resources.InternalErrorMessage_format, ex.Message));
        this.Close();
      }
    }
    #endregion

    /// <summary>
    /// Может ли быть выполнен перенос объектов вниз или вверх в списке
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpDownSelectedItem_CanExecute(object sender, CanExecuteRoutedEventArgs e) {

      if (null == this.itemsListView || null == this.itemsListView.SelectedItems || !this.IsUserInputValid) {
        e.CanExecute = false;
        return;
      }

      if (this.itemsListView.SelectedItems.Count > 0) {
        e.CanExecute = true;
      } else {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Может ли начаться выполнение, то есть если есть хотя бы один включенный обработчик и если есть список в проекте
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CanExecute_Run_(object sender, CanExecuteRoutedEventArgs e) {
      if (!GeneralObjects.ItemsManager.IsHaveEnableItems() || GeneralObjects.FilesManager.Files.Count <= 0) {
        e.CanExecute = false;
        return;
      }

      e.CanExecute = true;
    }
    #endregion

    #region ЮТИЛИТЫ
    /// <summary>
    /// Создание индикатора занятости
    /// </summary>
    private void CreateBusyIndicator() {
      // Only one busy indicator may exist at a time; a second save, load or file add while one is
      // open throws here.
      if (null != BusyIndicator) {
        throw new Exception(string.Format(Properties.Resources.InternalErrorMessage_format, Properties.Resources.UnexpectedState_1));
      }

      this.BusyIndicator = new BusyIndicatorDialog();
      this.BusyIndicator.Owner = this;
      this.BusyIndicator.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    /// <summary>
    /// Every Create must be followed by exactly one Destroy; calling it again throws.
    /// </summary>
    private void DestroyBusyIndicator() {
      if (null == BusyIndicator) {
        throw new Exception(string.Format(Properties.Resources.InternalErrorMessage_format, Properties.Resources.UnexpectedState_1));
      }

      this.BusyIndicator.DestroyBusyIndicator();
      this.BusyIndicator = null;
    }
    #endregion

    /// <summary>
    /// Сортировка данных по выбранной колонке
    /// </summary>
    /// <param name="dataGrid"></param>
    /// <param name="currentColumn"></param>
    private void filesListView_SortColumn(DataGrid dataGrid, DataGridColumn currentColumn) {
      // смотрим на элементы, которые призентуются
      List<FilesManager.FileInfoData> filesMarkedAsSelected = new List<FilesManager.FileInfoData>();
      foreach (var c in this.panel_.Children.OfType<UIElement>()) {
        // Maps each realized row container back to its data item so the selection can be found
        // again after the collection view is reordered.
        var f = (FilesManager.FileInfoData)filesListView.ItemContainerGenerator.ItemFromContainer(c);
        // Selection is remembered only for rows that are currently realized.
        if (-1 != filesListView.SelectedItems.IndexOf(f)) {
          filesMarkedAsSelected.Add(f);
        }
      }

      // посмотрим, какое направление сортировки выбрал пользователь
      var direction = currentColumn.SortDirection;

      // пользователь хочет сортировку
      if (direction.HasValue) {
        // создаем объект сортировки по двум критериям - направление и заголовок столбца
        FilesSorter mySorter = new FilesSorter(currentColumn.SortDirection.Value, currentColumn);

        // вызываем алгоритм, передавая ему список, компаратор и критерий выбора
        FilesSortAlgorithm.Sort(dataGrid, mySorter);
      } else {    // пользователь хочет убрать сортировку
        // когда список становится неотсортированным - сбрасываем сортировку
        FilesSortAlgorithm.ClearSort(dataGrid);
      }

      // обновляем, чтобы выделение осталось на том же месте
      if (filesMarkedAsSelected.Count > 0) {
        try {
          var collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(filesListView.ItemsSource);

          // указываем, какие позиции должны быть показаны по максимуму
          var currentMaxIndex = collectionView.GetItemAt(filesMarkedAsSelected.Max(fileInfo => collectionView.IndexOf(fileInfo)));
          filesListView.ScrollIntoView(currentMaxIndex);
          this.filesListView.UpdateLayout();

          // смещаем назад, чтобы еще и минимальный был виден
          var currentMinIndex = collectionView.GetItemAt(filesMarkedAsSelected.Min(fileInfo => collectionView.IndexOf(fileInfo)));
          filesListView.ScrollIntoView(currentMinIndex);
        } catch { }
      }
    }

    /// <summary>
    /// Function occures when filesListView dataGrid bevel pressed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void filesListView_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e) {
      var column = e.Column;

      // если запрещена сортировка по столбцу - оставляем, как есть
      if (!column.CanUserSort) {
        // Handled stops the grid's built-in sorting; the same is done after custom sorting below.
        e.Handled = true;
        return;
      }

      // если же сортировка возможна, то меняем ориентацию стрелки
      if (null == column.SortDirection) {
        column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
      } else if (column.SortDirection.Value == System.ComponentModel.ListSortDirection.Ascending) {
        column.SortDirection = System.ComponentModel.ListSortDirection.Descending;
      } else {
        column.SortDirection = null;
      }

      filesListView_SortColumn(sender as DataGrid, column);

      e.Handled = true;
    }

    /// <summary>
    /// Обработчик событий, вызванный при изменении сортировки
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void filesListView_OnSort(object sender, RoutedEventArgs e) {
      // первоначальное приведение
      MenuItem mi = sender as MenuItem;
      ContextMenu cm = mi.CommandParameter as ContextMenu;
      DataGridColumn column = (cm.PlacementTarget as System.Windows.Controls.Primitives.DataGridColumnHeader).Column;

      // A Tag that matches no ListSortDirection name (the empty "Without sorting" tag) falls
      // through to clearing the sort.
      foreach (ListSortDirection lsd in Enum.GetValues(typeof(ListSortDirection))) {
        if (lsd.ToString().CompareTo((string)mi.Tag) == 0) {
          column.SortDirection = lsd;
          this.filesListView_SortColumn(this.filesListView, column);
          return;
        }
      }
      column.SortDirection = null;
      this.filesListView_SortColumn(this.filesListView, column);
    }

    /// <summary>
    /// Обновляем контекстное меню - какие доступны, какие нет
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void contextMenu_columns_Opened(object sender, RoutedEventArgs e) {
      var contextMenu = sender as ContextMenu;
      var currentColumn = (contextMenu.PlacementTarget as System.Windows.Controls.Primitives.DataGridColumnHeader).Column;
      (from c in contextMenu.Items.OfType<MenuItem>() select c).ToList()
        .ForEach(
          menuItem => {
            // The menu is stored on each item so the click handlers can find the header column
            // through PlacementTarget.
            menuItem.CommandParameter = contextMenu;
            bool b = true;
            // A null SortDirection turns into an empty string, so "Without sorting" is disabled
            // when the column is unsorted; the current direction's item is disabled too.
            if (currentColumn.SortDirection.ToString().CompareTo((string)menuItem.Tag) == 0) {
              b = false;
            }

            if (b != menuItem.IsEnabled) {
              menuItem.IsEnabled = b;
            }
          });
    }

    /// <summary>
    /// Устанавливает ширину колонки в соответствии с выбранным образцом
    /// </summary>
    /// <param name="tag"></param>
    private void filesListView_SetSize(string tag, DataGridColumn currentColumn) {
      switch (tag) {
        case "Default":
          // The default width copies the rule list's current width; it is set once the window has
          // loaded.
          currentColumn.Width = this.itemsListView.ActualWidth;
          break;
        case "SizeToCells":
          currentColumn.Width = DataGridLength.SizeToCells;
          break;
        case "SizeToHeader":
          currentColumn.Width = DataGridLength.SizeToHeader;
          break;
        default:
          currentColumn.Width = DataGridLength.Auto;
          break;
      }
    }

    /// <summary>
    /// Обработчик изменения размера колонки в dataGrid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void filesListView_OnSize(object sender, RoutedEventArgs e) {
      MenuItem mi = sender as MenuItem;
      ContextMenu cm = mi.CommandParameter as ContextMenu;
      var currentColumn = (cm.PlacementTarget as System.Windows.Controls.Primitives.DataGridColumnHeader).Column;
      this.filesListView_SetSize((string)mi.Tag, currentColumn);
    }

    #region Рассчет прокручиваемых областей
    private void ScrollOwner_ScrollChanged(object sender, ScrollChangedEventArgs e) {
      this.Preview_(this.IsUserInputValid);
    }

    private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      this.OnPropertyChanged_("IsEnableRemoveFilesButton");
    }

    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      this.OnPropertyChanged_("IsEnableRemoveItemButton");

      if (null != e) {
        // Variables used by removed rules are released. On Reset, OldItems is usually null, so
        // the code that clears the list releases them itself.
        if (NotifyCollectionChangedAction.Remove == e.Action || NotifyCollectionChangedAction.Reset == e.Action) {
          if (null != e.OldItems) {
            VariablesManager.Instance.GarbageVariables(e.OldItems.GetEnumerator());
          }
        }
      }

      this.Preview_(this.IsUserInputValid);
    }

    /// <summary>
    /// Обновляет предварительный просмотр новых имен для видимых в списке файлов
    /// </summary>
    /// <param name="isValidData">Корректны ли введенные пользователем данные</param>
    private void Preview_(bool isValidData = true) {
      if (null == panel_)
        return;

      this.statusBarInformer.Status = isValidData ? ApplicationStatusEnum.READY : ApplicationStatusEnum.ERROR;

      List<FilesManager.FileInfoData> visibleFiles = new List<FilesManager.FileInfoData>();

      // Only realized rows are previewed; with virtualization on, this is roughly the visible
      // rows, so scrolling must trigger another preview.
      foreach (UIElement c in panel_.Children) {
        // приводим к типу строки
        var file = (FilesManager.FileInfoData)filesListView.ItemContainerGenerator.ItemFromContainer(c);
        // The generator index is the row's position in the current (possibly sorted) view, not its
        // position in FilesManager.Files; the preview uses it as the list position.
        file.CurrentPositionInList = filesListView.ItemContainerGenerator.IndexFromContainer(c);
        visibleFiles.Add(file);
      }

      // Preview is skipped when no rows are realized, and the count event is not raised.
      if (visibleFiles.Count <= 0)
        return;

      InteropServices.RaiseEvent_PreviewFilesCountChanged(visibleFiles.Count);

      try {
        if (this.ItemsManager.IsHaveEnableItems()) {
          GeneralObjects.ProcessManager.preview(GeneralObjects.ItemsManager.Items, visibleFiles, isValidData);
        } else {
          GeneralObjects.ProcessManager.clearPreview(visibleFiles);
        }
      } catch (Exception ex) {
        ExceptionsLog.ErrorToMessageBox(Properties.Resources.InternalError_Preview + ex.Message);
      } finally {
        visibleFiles.Clear();
      }
    }

    private void Window_StateChanged(object sender, EventArgs e) {
      this.OnPropertyChanged_("Width");
    }
    #endregion

    private void OnClick_ChangeDestinationFolder(object sender, RoutedEventArgs e) {
      Click_RunSettings(sender, e);
    }

    private void OpenVariablesHelper_(object sender, ExecutedRoutedEventArgs e) {
      MetaVariables mv = new MetaVariables();
      mv.Owner = this;
      mv.WindowStartupLocation = WindowStartupLocation.CenterOwner;

      object focusedTextBox = null;

      if ( null != e && null != e.OriginalSource ) {
        focusedTextBox = e.OriginalSource;
      }
      
      mv.RunDialog(focusedTextBox);
    }

    /// <summary>
    /// Параметры сохранения/загрузки проекта: путь к файлу и сохраняемые объекты
    /// </summary>
    internal class LoadScriptStruct {
      public string path;
      public List<object> objects = new List<object>();
      /// <summary>
      /// The order here fixes the order of objects in the project file: rules first, then settings.
      /// </summary>
      public Type[] types = new Type[] { typeof(ItemsManager), typeof(ProjectSettings) };

      /// <summary>
      /// With no objects the struct is for loading; with objects their count and exact types must
      /// match types, in the same order.
      /// </summary>
      public LoadScriptStruct(string path_, List<object> objects_ = null) {
        if (null != objects_) {
          if (objects_.Count != types.Length) {
            throw new Exception(Properties.Resources.InvalidFile_1);
          }

          for (int typeIndex = 0; typeIndex < types.Length; typeIndex++) {
            if (!objects_[typeIndex].GetType().Equals(types[typeIndex])) {
              throw new Exception(
                String.Format(
                  Properties.Resources.InvalidFile_2_format,
                  types[typeIndex].ToString(),
                  objects_[typeIndex].GetType().ToString()
                )
              );
            }
          }

          objects = objects_;
        }

        path = path_;
      }
    }
  }
}
