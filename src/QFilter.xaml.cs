/*
 * Edits the quick URL filter held in Sqlite.GlobalQFilter (on or off) and Sqlite.GlobalQFilterList
 * (URL fragments, one per line), which GetDBAll and GetUrls turn into urlreg LIKE conditions. The
 * filter lives only while the program runs. OK applies the box and the trimmed, distinct non-empty
 * lines and closes with DialogResult true when either differs from what was set; otherwise, and on
 * Cancel or Escape, it closes with no result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для QFilter.xaml
    /// </summary>
    public partial class QFilter : Window
    {
        public QFilter()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            enable.IsChecked = Sqlite.GlobalQFilter;
            list.Text = string.Join("\r\n", Sqlite.GlobalQFilterList);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool on = enable.IsChecked == true;
            List<string> rules = list.Text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct().ToList();
            if (on == Sqlite.GlobalQFilter && rules.SequenceEqual(Sqlite.GlobalQFilterList))
            {
                Close();
                return;
            }
            Sqlite.GlobalQFilter = on;
            Sqlite.GlobalQFilterList.Clear();
            Sqlite.GlobalQFilterList.AddRange(rules);
            this.DialogResult = true;
        }
    }
}
