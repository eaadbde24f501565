/*
 * Shows only the content of the selected tab. The main window keeps one BrowserTabItemUC, with its
 * own WebView2, per tab for the tab's whole life, stacked in one cell; this converter makes the one
 * whose item is the tab control's SelectedItem visible and collapses the others.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GetManySubmits
{
    public class TabVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the tab's item, values[1] the SelectedItem; the items are compared as
        /// references.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values[0] == values[1] ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
