/*
 * Shows the domain blocklist in a searchable list and lets the user copy, save, import and delete
 * the selected entries. The full list is read into the list field, and each keystroke in the
 * search box filters that cached copy and rebinds the ListView. Only the initial load, import and
 * deletion reread the database. Copy, save and delete all act on the current selection. After every change
 * the status bar shows the total and selected counts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;

using System.Security.Authentication;
using MailKit;
using MailKit.Security;
using System.Windows.Interop;
using System.Text.Json;
using System;
using System.Windows.Controls.Primitives;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Web;


namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для blacklist.xaml
    /// </summary>
    public partial class blacklist : Window
    {
        /// <summary>
        /// The field initializer reads the whole blocklist using an empty filter at construction,
        /// and the constructor then reads it again through SearchSys(true).
        /// </summary>
        public List<string> list = new List<string>(Sqlite.GetDBBlack("").ToList());

        public blacklist()
        {
            InitializeComponent();

            // The Owner is set before the window shows so that WindowStartupLocation="CenterOwner"
            // centers it over the main window.
            this.Owner = Application.Current.MainWindow;

            SearchSys(true);

            //Перекидываем фокус на TextBox
            SearchBox.Focus();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            SearchSys();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchSys();
        }

        public void SearchSys(bool clear_cache = false)
        {
            
            // Only a true argument rereads the database; otherwise the search runs on the list
            // cached in the field.
            if (clear_cache)
            {
                list = new List<string>(Sqlite.GetDBBlack("").ToList());
            }

            var filtered = new List<string>(Sqlite.AsParSearch(list, SearchBox.Text));

            ListAllDB.ItemsSource = null;
            ListAllDB.ItemsSource = filtered;

            // Both counts are passed as text: the number of shown rows and the number of selected
            // rows.
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        public bool FilterResult(object obj)
        {
            if (obj is List<string> lines)
            {
                    if (lines.AsParallel().Any(t => t.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase)))
                    return true;
            }
            return false;
        }

        public void DelSelectedItems()
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {
                // The count of selected items goes in the caption, and the default button is No,
                // so pressing Enter does not delete anything.
                MessageBoxResult result = MessageBox.Show("Удалить выбранные домены?",
                                                          "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.",
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Warning,
                                                          MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    // The selected items are collected into a set first, which drops any
                    // duplicates before they are handed to DelUrlBlack.
                    var domains = new HashSet<string>();
                    foreach (var item in ListAllDB.SelectedItems)
                    {
                        domains.Add(item.ToString());
                    }
                    Sqlite.DelUrlBlack(domains);
                    // The list is reread from the database so the removed domains disappear, with
                    // the current search text still applied.
                    SearchSys(true);
                }
            }
            // This also runs when nothing is selected or the user answers No, so the counts are
            // always refreshed.
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            DelSelectedItems();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            UrlregToClipboard();
        }

        public void UrlregToClipboard()
        {
            var lines = new List<string>();
            foreach (var item in ListAllDB.SelectedItems)
            {
                lines.Add(item.ToString());
            }
            // Selected entries are joined one per line with CRLF, in selection order rather than
            // list order.
            Clipboard.SetText(String.Join("\r\n", lines));
        }

        private void ListAllDB_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
            if ((e.Key == Key.C) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                UrlregToClipboard();
            }

            if (e.Key == Key.Delete)
            {
                DelSelectedItems();
            }
        }

        private void ListAllDB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            var lines = new List<string>();
            foreach (var item in ListAllDB.SelectedItems)
            {
                lines.Add(item.ToString());
            }
            // Only the selected rows are saved, not the whole filtered list.
            Sqlite.WriteFile(lines, "Список сайтов");
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is caught in the window's preview event, before the focused control sees
                // it, and marking it handled stops it from routing further.
                Close();
                e.Handled = true;
            }
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, so only an explicit true counts as a completed
            // import; false and null are both treated as cancel.
            var add = new importblacklist().ShowDialog();
            if (add == true)
            {
                // The list is reread from the database so the imported domains appear.
                SearchSys(true);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text fires TextChanged, which reruns the search and shows the full
            // cached list again.
            SearchBox.Text = "";
        }
    }
}
