/*
 * Sorts the file list shown in a DataGrid by one column. FilesSorter reads the column's
 * ColumnSortType attached property once, at construction, and compares two FileInfoData items by
 * that field in the chosen direction. FilesSortAlgorithm installs such a comparer as the
 * CustomSort of the grid's default collection view, or removes it again.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace PELVAVAN.HelpClasses
{
    class FilesSortAlgorithm
    {
        internal static void Sort(DataGrid dataGrid, System.Collections.IComparer comparer)
        {
            // The cast expects the grid's default view to be a ListCollectionView, which WPF
            // creates for IList sources; any other view type makes the cast throw
            // InvalidCastException.
            var dataView = (System.Windows.Data.ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            dataView.CustomSort = comparer;
        }

        internal static void ClearSort(DataGrid dataGrid)
        {
            var dataView = (System.Windows.Data.ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            dataView.CustomSort = null;
            // Also drops column SortDescriptions and refreshes, so the rows return to source order
            // instead of keeping an earlier sort.
            dataGrid.Items.SortDescriptions.Clear();
            dataGrid.Items.Refresh();
        }
    }

    public class FilesSorter : System.Collections.IComparer
    {
        public FilesSorter(ListSortDirection direction, DataGridColumn column)
        {
            Direction   = direction;
            Column      = column;
            TypeOfColumn = (ColumnSortTypeInfo)AttachedProperties.GetColumnSortType(Column);
        }

        ColumnSortTypeInfo TypeOfColumn
        {
            get;
            set;
        }

        ListSortDirection Direction
        {
            get;
            set;
        }

        DataGridColumn Column
        {
            get;
            set;
        }

        /// <summary>
        /// Each compare helper gets descending order by swapping its arguments rather than negating
        /// the result.
        /// </summary>
        private int StringCompare(string s1, string s2)
        {
            if (ListSortDirection.Ascending == Direction)
            {
                return s1.CompareTo(s2);
            }
            else
            {
                return s2.CompareTo(s1);
            }
        }

        private int IntegerCompare(long i1, long i2)
        {
            if (ListSortDirection.Ascending == Direction)
            {
                return i1.CompareTo(i2);
            }
            else
            {
                return i2.CompareTo(i1);
            }
        }

        private int IntegerCompare(int i1, int i2)
        {
            if (ListSortDirection.Ascending == Direction)
            {
                return i1.CompareTo(i2);
            }
            else
            {
                return i2.CompareTo(i1);
            }
        }

        private int DoubleCompare(double d1, int d2)
        {
            if (ListSortDirection.Ascending == Direction)
            {
                return d1.CompareTo(d2);
            }
            else
            {
                return d2.CompareTo(d1);
            }
        }

        private int DateCompare(DateTime date1, DateTime date2)
        {
            if (ListSortDirection.Ascending == Direction)
            {
                return date1.CompareTo(date2);
            }
            else
            {
                return date2.CompareTo(date1);
            }
        }

        /// <summary>
        /// Both items must be FileInfoData, or the casts throw. For Size, ascending order puts a
        /// 10-byte file before a 20-byte one and returns -1, while descending swaps them and
        /// returns 1. Any column type not listed returns 0, so every pair is treated as equal.
        /// </summary>
        int System.Collections.IComparer.Compare(object X, object Y)
        {
            FilesManager.FileInfoData fileInfo1 = (FilesManager.FileInfoData)X;
            FilesManager.FileInfoData fileInfo2 = (FilesManager.FileInfoData)Y;

            switch(TypeOfColumn)
            {
                case ColumnSortTypeInfo.OldName: return StringCompare(fileInfo1.Name, fileInfo2.Name);
                case ColumnSortTypeInfo.Location: return StringCompare(fileInfo1.Location, fileInfo2.Location);
                case ColumnSortTypeInfo.Size: return IntegerCompare(fileInfo1.SystemInfo.Length, fileInfo2.SystemInfo.Length);
                case ColumnSortTypeInfo.FileCreationDate: return DateCompare(fileInfo1.SystemInfo.CreationTime, fileInfo2.SystemInfo.CreationTime);
                default: return 0;
            }
        }
    }
}
