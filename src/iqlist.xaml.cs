/*
 * Lists rows from Sqlite.GetDBIQ in ListAllDB, filtered live to those whose input contains the
 * SearchBox text. From the context menu the user can delete the selected rows or reassign them to
 * an entry picked in the InputList combo box. Each change to the stored rows is followed by
 * SearchSys(true), which reloads the rows with the Top checkbox's current state and reapplies the
 * filter. Plain typing only reapplies the filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GetManySubmits
{
    ///<summary>
    /// Interaction logic for iqlist.xaml
    ///</summary>
    public partial class iqlist : Window
    {
        /// <summary>
        /// Holds the Top checkbox state as of the last reload and is updated only when SearchSys
        /// clears its cache.
        /// </summary>
        bool TopChecked;
        public iqlist()
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Bound before the first load. Its items are KeyValuePair<string, string>: Value is
            // shown and Key is passed to Sqlite.UpdateIdIQ.
            InputList.ItemsSource = Sqlite.Dlistzero;
            // Starts on the header entry, so it is shown and picking it changes nothing; no row is
            // selected yet, so the SelectionChanged this raises writes nothing.
            InputList.SelectedIndex = 0;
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
                TopChecked = top.IsChecked.GetValueOrDefault();
                ListAllDB.ItemsSource = null;
                ListAllDB.ItemsSource = Sqlite.GetDBIQ("", TopChecked);
            }
            var CV = CollectionViewSource.GetDefaultView(ListAllDB.ItemsSource);
            CV.Filter = (e) =>
            {
                return (e as Sqlite.DBIQ).input.Contains(SearchBox.Text, System.StringComparison.CurrentCultureIgnoreCase);
            };
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        public void DelSelectedItems()
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {
                // The default button is No, so pressing Enter on the prompt keeps the data. The
                // ids are gathered before the answer is checked but are used only on Yes.
                MessageBoxResult yesno = MessageBox.Show("Вы уверены, что хотите удалить выбранные данные из базы IQ?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.",
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                List<int> dels = [];
                foreach (Sqlite.DBIQ s in ListAllDB.SelectedItems)
                {
                    dels.Add(s.id);
                }
                if (yesno == MessageBoxResult.Yes)
                {
                    Sqlite.DelIq(dels);
                    SearchSys(true);
                }
            }
            // This runs even when nothing was selected or the prompt was declined, so the counts
            // stay current.
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            DelSelectedItems();
        }

        private void ListAllDB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DelSelectedItems();
            }
        }

        private void ListAllDB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        private void InputList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no rows selected, picking an entry changes nothing and the combo box keeps that
            // entry.
            if (ListAllDB.SelectedItems.Count > 0)
            {
                KeyValuePair<string, string> idinput = (KeyValuePair<string, string>)InputList.SelectedItem;
                List<int> updatelist = [];
                foreach (Sqlite.DBIQ s in ListAllDB.SelectedItems)
                {
                    updatelist.Add(s.id);
                }
                Sqlite.UpdateIdIQ(updatelist, idinput.Key);
                // The reload must come before the combo box reset. It leaves ListAllDB with no
                // selection, so the SelectionChanged raised by SelectedIndex = 0 stops at the
                // count check instead of reassigning again.
                SearchSys(true);
                // Moving back to index 0 lets the same entry be picked again next time, since
                // reselecting the current item raises no SelectionChanged.
                InputList.SelectedIndex = 0;
                // Closes the context menu that hosts the combo box.
                LVMenu.IsOpen = false;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
            }
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            bool? result = new importblacklist().ShowDialog();
            if (result == true)
            {
                // The rows are not reloaded here; only the filter is reapplied to the rows already
                // shown.
                SearchSys();
            }
        }

        private void top_Click(object sender, RoutedEventArgs e)
        {
            // The Top state changes what GetDBIQ returns, so a click needs a full reload rather
            // than a refilter.
            SearchSys(true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises TextChanged, and the refilter then shows every row.
            SearchBox.Text = "";
        }
    }
}
