/*
 * Computes a margin that centres a box of progressBarSize inside an element whose actual width and
 * height arrive as the first two bound values. The size defaults to 100 by 20 and can be replaced
 * by the control that uses this converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalnoVan
{
  class MarginConverter: IMultiValueConverter
  {
    public MarginConverter()
    {
      progressBarSize = new Size(100,20);
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // A null or unset value among the bound inputs yields a fixed margin of 50 on every side
      // instead of a computed one.
      if (!ValuesPopulated(values))
        return new Thickness(50,50,50,50);

      double actualWidth = (double)values[0]; 
      double actualHeight = (double)values[1];
      Thickness margin = new Thickness();
      // Example: width 300 and a bar width of 100 give 100 on the left and right, leaving exactly
      // 100 in the middle.
      margin.Left = (actualWidth - progressBarSize.Width) / 2;
      margin.Right = margin.Left;
      margin.Top = (actualHeight - progressBarSize.Height) / 2;
      margin.Bottom = margin.Top;
      return margin;
    }

    private bool ValuesPopulated(object[] values)
    {
      foreach (var value in values)
      {
        // WPF passes DependencyProperty.UnsetValue when a binding source cannot supply a value.
        if (value == null || value.Equals(DependencyProperty.UnsetValue))
          return false;
      }
      return true;
    }

    public Size progressBarSize { get; set; }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
