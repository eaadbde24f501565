/*
 * Shows a searchable list copied from Sqlite.GlobalHelpOk and acts on whichever rows are selected.
 * SearchSys(true) rebuilds the list source, and every SearchSys call reattaches a case-insensitive
 * substring filter to that source's default view. Copy, save and delete all read
 * ListAllDB.SelectedItems as strings. After searching, deleting or changing the selection, the
 * status line is rebuilt from the visible and selected counts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GetManySubmits
{
    public partial class helpok : Window
    {
        public helpok()
        {
            InitializeComponent();
            // Setting the owner before the window is shown lets
            // WindowStartupLocation="CenterOwner" center it on the main window.
            this.Owner = Application.Current.MainWindow;
            SearchSys(true);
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
            if (clear_cache)
            {
                // Clearing the source first and then assigning a fresh copy gives a new default
                // view, so rows removed from the shared collection disappear from the list.
                ListAllDB.ItemsSource = null;
                ListAllDB.ItemsSource = new List<string>(Sqlite.GlobalHelpOk);
            }

            // An empty search box matches every row because Contains("") is true, and "ab" matches
            // "xABy" because case is ignored.
            CollectionViewSource.GetDefaultView(ListAllDB.ItemsSource).Filter = s => ((string)s).Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);

            // Items.Count counts only the rows that pass the filter, not every stored entry.
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        public void DelSelectedItems()
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {
                // No is the default button, so pressing Enter on the dialog keeps the entries.
                MessageBoxResult result = MessageBox.Show("Удалить выбранные тексты?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Warning, System.Windows.MessageBoxResult.No);
                // The HashSet collapses identical texts, so each text is passed to DelHelpOk once.
                HashSet<string> selectedItems = new HashSet<string>();

                foreach (var item in ListAllDB.SelectedItems)
                {
                    selectedItems.Add(item.ToString());
                }

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        Sqlite.DelHelpOk(selectedItems);
                        SearchSys(true);
                        break;
                    case MessageBoxResult.No:
                        break;
                }
            }

            // This also runs when nothing was selected or the user chose No.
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
            List<string> list = new List<string>();

            foreach (var i in ListAllDB.SelectedItems)
            {
                list.Add(i.ToString());
            }

            // Rows are joined with CRLF in SelectedItems order, and an empty selection puts an
            // empty string on the clipboard.
            Clipboard.SetText(string.Join("\r\n", list));
        }

        private void ListAllDB_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl must be the only modifier held, so Ctrl+Shift+C does not copy.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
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
            List<string> list = new List<string>();

            foreach (var i in ListAllDB.SelectedItems)
            {
                list.Add(i.ToString());
            }

            Sqlite.WriteFile(list, "Список сайтов", false);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The window-level preview handler catches Escape before any child control,
                // whichever control has focus.
                Close();
                e.Handled = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises TextChanged, which reruns SearchSys and shows every row
            // again.
            SearchBox.Text = "";
        }
    }
}
