/*
 * Registers two attached dependency properties, a free-form Tag and a ColumnSortType, each with
 * the static Get/Set pair WPF needs to read and write them on any DependencyObject, including from
 * XAML. FilesSorter reads ColumnSortType from a DataGridColumn to choose which file field it
 * compares.
 */
using System.Windows;

namespace PELVAVAN.HelpClasses
{
    class AttachedProperties : DependencyObject
    {
        public static readonly DependencyProperty TagProperty = DependencyProperty.RegisterAttached
        (
            "Tag",
            typeof(object),
            typeof(AttachedProperties),
            new FrameworkPropertyMetadata(propertyChangedCallback: null)
        );

        public static object GetTag(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(TagProperty);
        }

        public static void SetTag(DependencyObject dependencyObject, object value)
        {
            dependencyObject.SetValue(TagProperty, value);
        }

        /// <summary>
        /// Columns that never set this property report OldName, so a sorter built for such a column
        /// compares file names.
        /// </summary>
        public static readonly DependencyProperty ColumnSortTypeProperty =
            DependencyProperty.RegisterAttached
            (
                "ColumnSortType",
                typeof(ColumnSortTypeInfo),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(defaultValue: ColumnSortTypeInfo.OldName)
            );

        public static object GetColumnSortType(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(ColumnSortTypeProperty);
        }

        public static void SetColumnSortType(DependencyObject dependencyObject, object value)
        {
            dependencyObject.SetValue(ColumnSortTypeProperty, value);
        }
    }
}
