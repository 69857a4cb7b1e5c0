/*
 * A modal dialog for editing a text that contains variable placeholders. RunDialog copies the
 * calling TextBox's text into currentText and shows the dialog. OK writes the edited text back to
 * that control, and Cancel just closes. Selecting a provider raises a change notification for
 * AvailibleVariablesInSelectedProvider, then reapplies sorting and the name filter to the list's
 * default collection view. Inserting a variable puts its DefaultFormat at the caret. Selecting a
 * variable loads its help FlowDocument, or falls back to a default document loaded in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Data;
using System.ComponentModel;
using PELVAVAN.Singletons;
using System.Diagnostics.Contracts;
using PELVAVAN.Variables;
using System.Windows.Markup;
using PELVAVAN.HelpClasses;

namespace PELVAVAN
{
    public partial class MetaVariables : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Read from the VariablesManager singleton on every access, so it reflects whatever
        /// Providers holds at that moment.
        /// </summary>
        public List<BaseVariableProvider> AvailibleProviders
        {
            get
            {
                return VariablesManager.Instance.Providers;
            }
        }
        /// <summary>
        /// Gives null when nothing is selected or the selected item is not a BaseVariableProvider.
        /// Otherwise it asks the provider for its variables on every read, which is why
        /// OnChangedMetaVaqriablesProvider raises a change notification for this name.
        /// </summary>
        public List<Variable> AvailibleVariablesInSelectedProvider
        {
            get
            {
                var selectedProvider = metaVaraibleProviders.SelectedItem as BaseVariableProvider;
                return (null == selectedProvider) ? null : selectedProvider.GetSupportedVariables();
            }
        }
        /// <summary>
        /// With a null control nothing happens and the dialog is never shown. With a TextBox, its
        /// text is copied into currentText before ShowDialog blocks. Any other non-null object
        /// still shows the dialog, but no text is copied.
        /// </summary>
        public void RunDialog(Object originalSourceCtrl)
        {
            OriginalSourceCtrl = originalSourceCtrl;

            if (null != OriginalSourceCtrl)
            {
                if (OriginalSourceCtrl is TextBox)
                {
                    var txtBox = OriginalSourceCtrl as TextBox;
                    currentText.Text = txtBox.Text;

                    txtBox.Focus();
                }
                
                ShowDialog();
            }
        }
        /// <summary>
        /// The control that opened the dialog, kept so OK_Click can write the edited text back into
        /// it when it is a TextBox.
        /// </summary>
        private Object OriginalSourceCtrl = null;

        public MetaVariables()
        {
            InitializeComponent();

            // The window is its own data context, so bindings in its markup resolve against
            // properties such as AvailibleProviders.
            this.DataContext = this;

            try
            {
                // Loaded once and used by updateMetaVariableDescription whenever a variable's own
                // help cannot be loaded; if this load fails, defaultHelpInfo stays null.
                defaultHelpInfo = loadVariableInfo("FlowDocuments/default_var_desc.xaml");
            }
            catch
            {
                //do nothing: it's normal doing..
                //only default build-in documents will be show
            }
        }

        private FlowDocument defaultHelpInfo;

        #region PropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged_(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region helper
        private FlowDocument loadVariableInfo(String pathToFlowDocFile)
        {
            // RelativeOrAbsolute lets a relative path such as
            // "FlowDocuments/default_var_desc.xaml" resolve as an application resource. The cast
            // throws if the loaded root is not a FlowDocument, and both callers catch that.
            return (FlowDocument)System.Windows.Application.LoadComponent(new Uri(pathToFlowDocFile, System.UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region providers, variables
        /// <summary>
        /// when we change a provider, we must update variables
        /// </summary>
        private void OnChangedMetaVaqriablesProvider(object sender, SelectionChangedEventArgs e)
        {
            //we need to update variables
            OnPropertyChanged_("AvailibleVariablesInSelectedProvider");

            //show variable with index - 0, by default
            metaVariablesList.SelectedIndex = 0;

            // A new ItemsSource gets its own default view, so sorting and filtering have to be
            // applied again after the provider changes.
            setSorting();
            setFilter();
        }
        #endregion

        #region buttons

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (null != OriginalSourceCtrl && OriginalSourceCtrl is TextBox)
            {
                var txtBox = OriginalSourceCtrl as TextBox;
                txtBox.Text = currentText.Text;
            }

            this.Close();
        }

        /// <summary>
        /// insert variable to the Text area
        /// </summary>
        private void insertVariable()
        {
            // Nothing is inserted when there is no selection or the selected item is not a
            // Variable.
            if (!(metaVariablesList.SelectedItem is Variable))
            {
                return;
            }

            // Assigning Text resets the caret, so its old position is saved here and restored
            // after the insert. Example: text "abcd" with the caret at 2 and DefaultFormat "{x}"
            // gives "ab{x}cd" with the caret at 2 + 3 = 5. Selected text is not replaced; the
            // variable is inserted at the selection start.
            int oldPosition = currentText.SelectionStart;
            string newVar = (metaVariablesList.SelectedItem as Variable).DefaultFormat;
            currentText.Text = currentText.Text.Insert(currentText.SelectionStart, newVar);
            currentText.SelectionStart = oldPosition + newVar.Length;
        }
        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            insertVariable();
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            insertVariable();
        }

        #endregion

        #region variables description
        /// <summary>
        /// This function tries to load rich text from a file in order to obtain a help documentation
        /// for the selected variable
        /// </summary>
        /// <param name="selectedVariable">currect selected variable</param>
        private void updateMetaVariableDescription(Variable selectedVariable)
        {
            FlowDocument doc = null;
            try
            {
                // Any failure, including a null selection (NullReferenceException) or a help file
                // that cannot be loaded, switches to defaultHelpInfo. The document shown can
                // therefore be null if the default also failed to load.
                doc = loadVariableInfo((metaVariablesList.SelectedItem as Variable).Help);
                if (null != doc)
                {
                    //clear the cache
                    doc.Resources.Clear();
                }
            }
            catch
            {
                doc = defaultHelpInfo;
            }
            richtxtBoxVariableDescription.Document = doc;
        }
        
        /// <summary>
        /// When we change a variable in the list
        /// we here need to update description of this variable
        /// </summary>
        private void OnChanged_MetaVariable(object sender, SelectionChangedEventArgs e)
        {
            updateMetaVariableDescription((sender as ListBox).SelectedItem as Variable);
        }
        #endregion

        #region filter
        private void txtBoxFilterVariable_TextChanged(object sender, TextChangedEventArgs e)
        {
            setFilter();
        }

        /// <summary>
        /// Set filter for the list of variables in dialog
        /// </summary>
        private void setFilter()
        {
            // GetDefaultView returns null for a null ItemsSource, for example when no provider is
            // selected, so there is nothing to filter.
            var view = CollectionViewSource.GetDefaultView(metaVariablesList.ItemsSource);
            if (null == view)
            {
                return;
            }

            var filterText = getFilterString();
            // An empty or whitespace-only filter removes the filter so that every variable is
            // shown.
            if (0 == filterText.Length)
            {
                view.Filter = null;
                return;
            }

            // Keeps variables whose Name contains the filter text, ignoring case; filter "dat"
            // keeps "FileDate". Items are assumed to be Variable, since the cast result is
            // dereferenced directly.
            view.Filter = delegate(object item)
            {
                if (-1 != (item as Variable).Name.IndexOf(filterText,
                    System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return false;
            };
        }

        private string getFilterString()
        {
            // Trimming makes whitespace-only input count as an empty filter.
            var txt = txtBoxFilterVariable.Text.Trim();

            return txt;
        }
        #endregion

        #region sorting

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            setSorting();
        }

        private void Dialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            setSorting();
            setFilter();
        }

        /// <summary>
        /// Set default sorting for the list of variables in dialog
        /// </summary>
        private void setSorting()
        {
            // Adds an ascending sort by the Name property to the current default view; with no
            // ItemsSource there is no view and nothing is done.
            var view = CollectionViewSource.GetDefaultView(metaVariablesList.ItemsSource);
            if (null != view)
            {
                view.SortDescriptions.Add(new SortDescription("Name",
                    ListSortDirection.Ascending));
            }
        }
        #endregion
    }
}
