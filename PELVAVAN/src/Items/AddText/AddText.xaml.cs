/*
 * Code-behind for the add-text editor keeps customPositionGrid enabled only while custom
 * positioning is on. It syncs the grid when the checkbox is clicked and again when an AddTextItem
 * becomes the DataContext. InsertTextCustomPosition holds those position settings, which the XML
 * serializer writes as attributes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace PELVAVAN.Items.AddText
{
    /// <summary>
    /// Interaction logic for AddText.xaml
    /// </summary>
    public partial class AddText : BaseRenameUserControl
    {
        
        public AddText()
        {
            InitializeComponent();
        }

		void TextBox_Error(object sender, ValidationErrorEventArgs e) { 
		}

        private void Click_CustomPositionGroup(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            // IsChecked.Value is read directly, so this handler expects a two-state checkbox whose
            // IsChecked is never null.
            showCustomPositionGroupBox_(checkBox.IsChecked.Value);
        }

        void showCustomPositionGroupBox_(bool IsEnableCustomPosition)
        {
            customPositionGrid.IsEnabled = IsEnableCustomPosition;
        }

        private void OnContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Switching to another item re-syncs the grid from that item's stored IsEnable flag. A
            // context that is not an AddTextItem leaves the grid as it was.
            var addTextItem = this.DataContext as AddTextItem;
            if (addTextItem != null)
            {
                showCustomPositionGroupBox_(addTextItem.CustomPosition.IsEnable);
            }
        }
    }

    public class InsertTextCustomPosition {
    
        /// <summary>
        /// New instances start with custom positioning and end-append off. Position and Text stay
        /// null until set.
        /// </summary>
        public InsertTextCustomPosition() {
            IsEnable = false;
            IsAddTextToEnd = false;
        }

        [XmlAttribute]
        public bool IsEnable
        {
            get;
            set;
        }

        /// <summary>
        /// "one-based" value
        /// </summary>
        [XmlAttribute]
        public string Position
        {
            get;
            set;
        }

        /// <summary>
        /// Numeric value of 'Position'
        /// </summary>
        [XmlIgnore]
        internal int PositionInt { 
            get { 
                int res;
                // TryParse fails on null, empty or non-numeric text, so for example "3" gives 3
                // while "abc" throws FormatException. No range check is made here.
                bool b = Int32.TryParse(Position, out res);
                if (!b)
                    throw new FormatException();
                return res;
            }
        }

        [XmlAttribute]
        public string Text
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool IsAddTextToEnd
        {
            get;
            set;
        }
    }
}
