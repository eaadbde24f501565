/*
 * Lets the user browse and edit the site database in two tabs, one for sites and one for tags.
 * Site rows are loaded through Sqlite.GetDBAll, filtered by the selected category and the selected
 * tags, and sorted by a column key and a direction stored in Sqlite.GlobalSettings. A text filter
 * on the in-memory view is then applied on top of that query. Every action that writes to the
 * database sets needreload, and closing the window turns that flag into the DialogResult seen by
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;
using GetManySubmits;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для dbedit.xaml
    /// </summary>
    public partial class dbedit : Window
    {
        /// <summary>
        /// Set by any action that changes the site database, then read on close so the owner knows
        /// whether to reload.
        /// </summary>
        private bool needreload = false;
        public dbedit()
        {
            InitializeComponent();
            // The filter combo gets an extra empty entry that the context-menu combo lacks; both
            // rely on SelectedIndex 0 being their first entry.
            CategoryList.ItemsSource = Sqlite.GetCategors(all: true, nocat: true);
            CategoryListCMenu.ItemsSource = Sqlite.GetCategors(all: true);
            RegModeListCMenu.ItemsSource = Sqlite.GetSmartAll(true);

            this.Owner = Application.Current.MainWindow;
            this.Title = "Редактирование базы сайтов " + Sqlite.GlobalSettings["db"];


            // Binds the tag list before any site query runs, because SearchSys reads
            // ListAllTags.SelectedItems when it rebuilds the site list.
            Refreshe_Table_Tags(true);
     
            SearchBox.Focus();


            // Restores the sort arrow from the saved settings: the up arrow by default, or the
            // down arrow when dbsortdesc is "1". It goes only on the column whose binding path
            // equals the saved dbsort key.
            DataTemplate arrow = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            if (Sqlite.GlobalSettings["dbsortdesc"] == "1")
            {
                arrow = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }
            foreach (var column in (ListAllDB.View as GridView).Columns)
            {
                if ((column.DisplayMemberBinding as Binding).Path.Path == Sqlite.GlobalSettings["dbsort"])
                {
                    column.HeaderTemplate = arrow;
                    // Leaves the constructor as soon as the arrow is placed, so nothing may be
                    // added after this loop.
                    return;
                }
            }

        }


        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            SearchSys();

        }

        /// <summary>
        /// Only re-filters the rows already loaded; the database is not queried again.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchSys();
        }
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // Clicks on the header padding area have no Column, so they are ignored.
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null && headerClicked.Column != null)
            {
                foreach (var column in (ListAllDB.View as GridView).Columns)
                {
                    column.HeaderTemplate = null;
                }
                // The sort key is the column's binding path, or its header text when there is no
                // binding. The displayed catalog column is stored under the key idcatalog.
                string header = (headerClicked.Column.DisplayMemberBinding as Binding)?.Path.Path ?? headerClicked.Column.Header as string;
                if (header == "catalog")
                {
                    header = "idcatalog";
                }
                // Toggling rule: the same key while it is ascending switches to descending; any
                // other click sets the new key ascending. Clicking host three times gives host/1,
                // host/0 if it was already host ascending, otherwise host/0, host/1, host/0.
                if (Sqlite.GlobalSettings["dbsort"] == header && Sqlite.GlobalSettings["dbsortdesc"] == "0")
                {
                    Sqlite.SetSetting("dbsortdesc", "1");
                    headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }
                else
                {
                    Sqlite.SetSetting("dbsortdesc", "0");
                    headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }

                Sqlite.SetSetting("dbsort", header);


                // The new ordering only takes effect after a fresh query, so the cache is cleared
                // here.
                SearchSys(true);
                needreload = true;
            }
        }

        public void SearchSys(bool clear_cache = false)
        {
            
            // With clear_cache the rows are fetched again for the selected category key. The tags
            // selected on the other tab each become a contains filter, and isTags is "1" only when
            // at least one tag is selected.
            if (clear_cache)
            {
                KeyValuePair<int, string> selectedKeyValue = (KeyValuePair<int, string>)CategoryList.SelectedItem;
                ObservableCollection<Sqlite.DBtags> tagsfilter = new ObservableCollection<Sqlite.DBtags> { };
                string isfiltertags = "0";
                if (ListAllTags.SelectedItems.Count > 0)
                {
                    isfiltertags = "1";
                    foreach (string item in ListAllTags.SelectedItems)
                    {
                        tagsfilter.Add(new Sqlite.DBtags { tag = item, logic = "СОДЕРЖИТ" });
                    }
                }
                // Setting the source to null first makes the ListView drop its old view, which
                // also clears the current row selection.
                ListAllDB.ItemsSource = null;
                ListAllDB.ItemsSource = Sqlite.GetDBAll(catid: selectedKeyValue.Key, need_tag: isfiltertags, tags_list: tagsfilter);


            }


            // Always re-attached, because a new ItemsSource gets a new default view without the
            // filter. It does a case-insensitive substring match on urlreg, so an empty search box
            // shows every row.
            CollectionViewSource.GetDefaultView(ListAllDB.ItemsSource).Filter = delegate (object e) { return (e as Sqlite.DBData).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase); };


            // Items.Count counts the filtered rows, not the whole query result.
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }
        private void CategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A rebind can leave the combo with no selection; there is no category to query then.
            if (CategoryList.SelectedItem == null)
                return;
            SearchSys(true);

        }
        /// <summary>
        /// Yes deletes and passes the hosts along with the ids. No deletes with an emptied host
        /// list, so only ids are sent. Cancel or the close box changes nothing.
        /// </summary>
        public void DelSelectedItems()
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("После удаления добавить в чёрный список?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);


                List<string> hosts = new List<string> { };
                List<int> ids = new List<int> { };
                foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
                {
                    hosts.Add(item.host);
                    ids.Add(item.id);
                }
                if (result == MessageBoxResult.Yes)
                {
                    Sqlite.DelUrl(ids, hosts);
                    SearchSys(true);
                    needreload = true;
                }
                else
                if (result == MessageBoxResult.No)
                {
                    hosts.Clear();
                    Sqlite.DelUrl(ids, hosts);
                    SearchSys(true);
                    needreload = true;
                }

            }
            // Runs even when nothing was selected, so the status bar is always refreshed.
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            DelSelectedItems();


        }

        /// <summary>
        /// Moves every selected site to the chosen category as soon as an entry is picked in the
        /// context menu.
        /// </summary>
        private void CategoryListCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (ListAllDB.SelectedItems.Count > 0)
            {

                KeyValuePair<int, string> selectedKeyValue = (KeyValuePair<int, string>)CategoryListCMenu.SelectedItem;
                List<int> ids = new List<int> { };
                foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
                {
                    ids.Add(item.id);
                }
                Sqlite.UpdateIdCatalog(ids, selectedKeyValue.Key);
                // The requery clears the site selection before the combo is reset. The
                // SelectionChanged fired by that reset then finds no selected sites and only
                // updates the status bar.
                SearchSys(true);
                CategoryListCMenu.SelectedIndex = 0;
                LVMenu.IsOpen = false;
               needreload = true;
            }
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            UrlregToClipboard();
        }
        /// <summary>
        /// Copies the registration URLs of the selected rows, one per line with CRLF separators, in
        /// selection order.
        /// </summary>
        public void UrlregToClipboard()
        {

            List<string> urls = new List<string> { };
            foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
            {
                urls.Add(item.urlreg);
            }

            Clipboard.SetText(String.Join("\r\n", urls));
        }

        private void ListAllDB_KeyDown(object sender, KeyEventArgs e)
        {

            // Needs Control alone; Ctrl+Shift+C does not match.
            if (e.Key == Key.C & Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlregToClipboard();
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedItems();
            }
        }

        private void ListAllDB_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!Sqlite.IsListViewItem(e))
                return;
            EditUrl();
        }
        /// <summary>
        /// Opens the editor for the first item in SelectedItems, which is not necessarily the top
        /// row. Only a true result reloads the sites and the tags.
        /// </summary>
        private void EditUrl()
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {

                dbediturl dbediturl = new dbediturl(((Sqlite.DBData)ListAllDB.SelectedItems[0]).id);
                bool? result = dbediturl.ShowDialog();
                if (result == true)
                {
                    SearchSys(true);
                    Refreshe_Table_Tags(true);
                    needreload = true;

                }
            }
        }

        private void ListAllDB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

       

        /// <summary>
        /// After the category editor reports changes, the filter is reset to its first entry and
        /// Sqlite.GetUrls is called. The site list is then queried again, both category combos
        /// are rebound, and the filter is set to its first entry again.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            dbeditcat dbeditcat = new dbeditcat();
            bool? result = dbeditcat.ShowDialog();
            if (result == true)
            {
                CategoryList.SelectedIndex = 0;
                Sqlite.GetUrls();
                SearchSys(true);
                needreload = true;
                CategoryList.ItemsSource = Sqlite.GetCategors(all: true, nocat: true);
                CategoryListCMenu.ItemsSource = Sqlite.GetCategors(false, true);
                CategoryList.SelectedIndex = 0;
            }
        }




      



        /// <summary>
        /// Yes saves host names only, No saves the full registration URLs, and Cancel writes
        /// nothing. Both lists are built before the question is asked.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            List<string> urls = new List<string> { };
            List<string> hosts = new List<string> { };
            foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
            {
                urls.Add(item.urlreg);
                hosts.Add(item.host);

            }
            MessageBoxResult result = MessageBox.Show("Сохранять только домены?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    Sqlite.WriteFile(hosts, "Список сайтов");
                    break;
                case MessageBoxResult.No:
                    Sqlite.WriteFile(urls, "Список сайтов");
                    break;

            }
        }

        /// <summary>
        /// Runs however the window closes, including through Escape, so the caller's ShowDialog
        /// returns needreload.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
           this.DialogResult = needreload;
            
        }

        /// <summary>
        /// Handled in the preview phase so Escape closes the window even when a child control has
        /// focus.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The ids are collected before the confirmation. If the user declines, nothing is sent to
        /// ClearSmart.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            List<int> ids = new List<int> { };
            foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
            {
                ids.Add(item.id);
            }

            MessageBoxResult result = MessageBox.Show("В выбранных сайтах будут удалены данные о сохраненных формах для автоматической регистрации. Вы уверены?"
                , "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            Sqlite.ClearSmart(ids);
            needreload = true;
            // Called without clearing the cache, so only the filter and the status bar are
            // refreshed from the rows already loaded.
            SearchSys();
        }

        /// <summary>
        /// With cache_clear the list is rebound to Sqlite.GlobalTagsList and the column is forced
        /// to auto-size again. Setting the width to 0 and then to NaN makes it fit the new longest
        /// tag.
        /// </summary>
        public void Refreshe_Table_Tags(bool cache_clear = false)
        {
            if (cache_clear)
            {
                ListAllTags.ItemsSource = null;
                ListAllTags.ItemsSource = Sqlite.GlobalTagsList;
                ListAllTagsCol.Width = 0d;
                ListAllTagsCol.Width = Double.NaN;


            }

            // Case-insensitive substring match on the tag text; the filter is re-attached on every
            // call because a rebind creates a new view.
            CollectionViewSource.GetDefaultView(ListAllTags.ItemsSource).Filter = delegate (object s) { return ((string)s).Contains(SearchBoxTags.Text, StringComparison.CurrentCultureIgnoreCase); };
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());

        }

        /// <summary>
        /// Re-filters whenever the search box's caret or selection changes, not only when its text
        /// changes.
        /// </summary>
        private void SearchBoxTags_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Refreshe_Table_Tags();
        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            ListAllTags.SelectedItem = null;
        }

        private void ListAllTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());
            // The ListAllTagsMenuRename item, shown as the merge entry, appears only when two or
            // more tags are selected. Both menu entries call the same handler.
            ListAllTagsMenuRename.Visibility = Visibility.Collapsed;
            if (ListAllTags.SelectedItems.Count > 1)
            {
                ListAllTagsMenuRename.Visibility = Visibility.Visible;
            }
        }

        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            TagEdit();


        }
        /// <summary>
        /// One selected tag is renamed; several are merged into one name. The prompt starts with
        /// the first selected tag. The answer is trimmed and lower-cased, so selecting "news" and
        /// "News2" and typing " Blog " merges both into "blog". A blank answer is rejected, and
        /// cancel (null) does nothing.
        /// </summary>
        private void TagEdit()
        {
            int count = ListAllTags.SelectedItems.Count;
            if (count > 0)
            {
                string title = "Объединение: " + count.ToString() + " шт.";
                if (count == 1)
                {
                    title = "Переименование";
                }
                var result = Dialog.Prompt("Введите новое название", title, ListAllTags.SelectedItem.ToString());
                if (result != null)
                {
                    if (result.ToString().Trim().ToLower().Length == 0)
                    {
                        MessageBox.Show("Новое название не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The set drops duplicates before the selected tags are sent to MergeTags.
                    HashSet<string> tags = new HashSet<string>();
                    foreach (string item in ListAllTags.SelectedItems)
                    {
                        tags.Add(item);
                    }
                    Sqlite.MergeTags(tags, result.ToString().Trim().ToLower());
                    Refreshe_Table_Tags(true);
                    needreload = true;

                }
            }
        }

        /// <summary>
        /// After confirmation, the removal reuses the merge routine, passing it an empty target
        /// name instead of a new tag.
        /// </summary>
        private void TagRemove()
        {
            if (ListAllTags.SelectedItems.Count > 0)
            {
                var result = MessageBox.Show("Выбранные метки будут удалены из всех сайтов в базе, Вы уверены?",
                "Выбрано: " + ListAllTags.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
                {
                    HashSet<string> tags = new HashSet<string>();
                    foreach (string item in ListAllTags.SelectedItems)
                    {
                        tags.Add(item);
                    }
                    Sqlite.MergeTags(tags, "");
                    Refreshe_Table_Tags(true);
                    needreload = true;

                }
            }
        }


        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            EditUrl();
        }

        private void ListAllTags_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignores double clicks that do not land on a list item, such as clicks on headers or
            // empty space.
            if (!Sqlite.IsListViewItem(e))
                return;
            TagEdit();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            SearchBoxTags.Text = "";
        }

        /// <summary>
        /// Works like the category change above, but assigns the chosen registration mode to every
        /// selected site.
        /// </summary>
        private void RegModeListCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListAllDB.SelectedItems.Count > 0)
            {

                KeyValuePair<int, string> selectedKeyValue = (KeyValuePair<int, string>)RegModeListCMenu.SelectedItem;
                List<int> ids = new List<int> { };
                foreach (Sqlite.DBData item in ListAllDB.SelectedItems)
                {
                    ids.Add(item.id);
                }
                Sqlite.UpdateIdSmart(ids, selectedKeyValue.Key);
                // As with categories, the requery empties the selection, so the SelectionChanged
                // fired by the reset below does not apply the first mode.
                SearchSys(true);
                RegModeListCMenu.SelectedIndex = 0;
                LVMenu.IsOpen = false;
                needreload = true;
            }
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());

        }

        /// <summary>
        /// Clearing the text raises TextChanged, which re-filters the site list to show all loaded
        /// rows.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            SearchBox.Text = "";
        }

        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            TagRemove();
        }
    }
}
