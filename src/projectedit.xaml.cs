/*
 * Backs the project settings window, with every tab loaded from the static Sqlite helpers when the
 * window is built. Text entries, site status, category and mode changes are written to the
 * database at once and only raise needreload. Tag edits, report renames and deletions, attached
 * files and the text-list names are held in window fields and id sets until Button_Click_1 writes
 * them in one pass. The five site lists share one loader, Refreshe_Table, and one drag path: the
 * source list is recorded in dragname when a drag starts and the target is resolved on drop. On
 * every close the dialog result is taken from needreload.
 */
using MultiSelectionDragger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static GetManySubmits.Sqlite;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Media;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для projectedit.xaml
    /// </summary>
    public partial class Projectedit : Window
    {
        /// <summary>
        /// Stays false until the constructor has chosen both filter combos, so Refreshe_Table
        /// ignores the SelectionChanged events raised while those combos get their first index.
        /// </summary>
        bool select_system = false;
        /// <summary>
        /// Set by any add or remove on the project tag list; Button_Click_1 writes tags_list to the
        /// database only when this is true.
        /// </summary>
        bool need_update_tags = false;
        /// <summary>
        /// Tags attached to the project, each with its СОДЕРЖИТ or НЕ СОДЕРЖИТ logic. Edited in
        /// memory here and also passed to GetDBAll as the tag filter for the site lists.
        /// </summary>
        private ObservableCollection<DBtags> tags_list = new ObservableCollection<DBtags>(Sqlite.GetProjectTags());
        /// <summary>
        /// Pool of tags the user can still add: all known tags minus those in tags_list. Tags move
        /// between this pool and tags_list as they are added or removed.
        /// </summary>
        private List<string> VGlobalTagsList = new List<string>(Sqlite.GlobalTagsList);
        /// <summary>
        /// Header and direction of the last text-list sort, kept so a repeat click on the same
        /// header flips direction and the arrow can be cleared from the previous header.
        /// </summary>
        private System.Windows.Controls.GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        /// <summary>
        /// Set after any change written straight to the database; Window_Closing assigns it to
        /// DialogResult, so the owner learns whether anything changed.
        /// </summary>
        private bool needreload = false;
        /// <summary>
        /// Set when tags change while tags_global is 1; Button_Click_1 then raises needreload even
        /// though tags_global itself was not changed.
        /// </summary>
        private bool needreload_onlysave = false;
        /// <summary>
        /// Working copy of ProjectData keyed by text-list key. Each entry holds a display name in
        /// value and a view flag that UpdateView sets to 1 when the list has rows; SaveDataP writes
        /// it back.
        /// </summary>
        private Dictionary<string, Qproject> VProjectData = new(ProjectData);
        /// <summary>
        /// Pending report renames, report id to new url. A second rename of the same id replaces
        /// the first, so the last one wins when Button_Click_1 applies them.
        /// </summary>
        private Dictionary<int, string> report_list_rename = new Dictionary<int, string>();
        /// <summary>
        /// One dictionary shared by the five mode combos in the site context menus; the chosen key
        /// goes to UrlToSmart.
        /// </summary>
        private Dictionary<int, string> smartlist = Sqlite.GetSmartAll(true);
        /// <summary>
        /// x:Name of the site list a drag started from. Drop handlers compare it with the target so
        /// a drop back onto the source list does nothing.
        /// </summary>
        private string dragname = "";
        /// <summary>
        /// Rows shown on the report tab. Replaced when ReportDate changes and edited in memory by
        /// rename and delete until Save.
        /// </summary>
        private ObservableCollection<DBReport> report_list = new ObservableCollection<DBReport>(Sqlite.GetProjectReport(""));
        /// <summary>
        /// Files attached to the project. Files added in this window get a Random.Next id and reach
        /// the database only through InsertDropFile2 on Save.
        /// </summary>
        private ObservableCollection<DBdropfiles2> dropfiles_list = new ObservableCollection<DBdropfiles2>(Sqlite.GetAllDropFiles2());
        /// <summary>
        /// Ids removed from the report and file lists. Sets keep an id once even if it is deleted
        /// twice; the rows are deleted from the database only on Save.
        /// </summary>
        private HashSet<int> report_id_to_del = [];
        private HashSet<int> dropfiles_id_to_del = [];
        public string laset_sortby = "id";
        public string laset_sortby_desc = "ASC";
        /// <summary>
        /// Field initializers have already queried the database when this runs. Order matters:
        /// settings and item sources first, then the tag lists, then the category and tag-filter
        /// combos get their first index, and only then is select_system raised so that
        /// Refreshe_Table(true) performs the first site load.
        /// </summary>
        public Projectedit()
        {
            InitializeComponent();
            this.Owner = App.Current.MainWindow;
            // These three keys, and report below, are read with the indexer, so ProjectSettings
            // must already hold them; the pop3 keys fall back to defaults instead.
            this.catlist.Text = Sqlite.ProjectSettings["catlist"];
            this.catlist2.Text = Sqlite.ProjectSettings["catlist2"];
            this.stopwords.Text = Sqlite.ProjectSettings["stopwords"];
            this.UpdateTextListCol();
            this.DList.ItemsSource = Sqlite.Dlisteasy;
            this.DList.SelectedIndex = 0;
            this.ListAllCat.ItemsSource = Sqlite.GetAllDesc("url");
            this.CategoryList.ItemsSource = Sqlite.GetCategors(true, true);
            this.ListLastUrlsCMenu.ItemsSource = Sqlite.GetCategors(true, true);
            this.UrlsMenuOKCMenu.ItemsSource = Sqlite.GetCategors(true, true);
            this.UrlsMenuSkipCMenu.ItemsSource = Sqlite.GetCategors(true, true);
            this.UrlsMenuBadCMenu.ItemsSource = Sqlite.GetCategors(true, true);
            this.UrlsMenuOtherCMenu.ItemsSource = Sqlite.GetCategors(true, true);
            // All five mode combos are bound to the same smartlist instance.
            this.RegModeLastCMenu.ItemsSource = smartlist;
            this.RegModeOKCMenu.ItemsSource = smartlist;
            this.RegModeSkipCMenu.ItemsSource = smartlist;
            this.RegModeBadCMenu.ItemsSource = smartlist; 
            this.RegModeOtherCMenu.ItemsSource = smartlist;
            // Each combo starts on its header entry (all categories, the mode list), so picking
            // the header changes nothing; no site is selected yet, so the handlers write nothing.
            foreach (ComboBox menu in new[] { ListLastUrlsCMenu, UrlsMenuOKCMenu, UrlsMenuSkipCMenu, UrlsMenuBadCMenu, UrlsMenuOtherCMenu, RegModeLastCMenu, RegModeOKCMenu, RegModeSkipCMenu, RegModeBadCMenu, RegModeOtherCMenu }) menu.SelectedIndex = 0;
            // A missing POP3 key gives empty text, while the SSL and mailbox-clearing combos fall
            // back to the item tagged 1.
            this.pop3_server.Text = Sqlite.ProjectSettings.TryGetValue("pop3_server", out string? val) ? val : "";
            this.pop3_port.Text = Sqlite.ProjectSettings.TryGetValue("pop3_port", out val) ? val : "";
            this.pop3_login.Text = Sqlite.ProjectSettings.TryGetValue("pop3_login", out val) ? val : "";
            this.pop3_password.Text = Sqlite.ProjectSettings.TryGetValue("pop3_password", out val) ? val : "";
            this.pop3_ssl.SelectedValue = Sqlite.ProjectSettings.TryGetValue("pop3_ssl", out val) ? val : "1";
            this.pop3_clear.SelectedValue = Sqlite.ProjectSettings.TryGetValue("pop3_clear", out val) ? val : "1";
            // A project without tags_global gets 0 both in ProjectSettings and in the combo, so
            // Button_Click_1 can later compare against it.
            if (Sqlite.ProjectSettings.TryGetValue("tags_global", out val))
            {
                this.tags_global.SelectedValue = val;
            }
            else
            {
                Sqlite.ProjectSettings.Add("tags_global", "0");
                this.tags_global.SelectedValue = "0";
            }
            this.report_global.SelectedValue = Sqlite.ProjectSettings["report"];
            // Removes project tags from the pool and binds both tag lists before the site lists
            // are queried.
            this.Refreshe_Table_Tags(true);
            //Category
            this.CategoryList.SelectedIndex = 0;
            this.tags_filter.SelectedIndex = 0;
            // Raised only now: the two SelectedIndex assignments above raise
            // CategoryList_SelectionChanged, which returns at once while this is false.
            this.select_system = true;
            this.Refreshe_Table(true);
            //Auto-reg
            this.Refreshe_Table_Report(true);
            //Drop files
            this.Refreshe_Table_DropFiles(true);
            // The filter button is coloured while a global quick filter is active; Button_Click_3
            // repeats this check after the filter dialog closes.
            if (Sqlite.GlobalQFilter)
            {
                QFilterButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7fba00"));
                QFilterButton.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7fba00"));
            }
        }
        /// <summary>
        /// Replaces any earlier sort on the default view of the current ListAllCat source with a
        /// single sort on sortBy. The view belongs to the source collection, so a list reloaded
        /// with a new ItemsSource starts with no sort.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            var dataView = CollectionViewSource.GetDefaultView(ListAllCat.ItemsSource);
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
        /// <summary>
        /// Header clicks on the text list. A different header sorts ascending and a repeat click on
        /// the same header flips direction, so three clicks on the text header give ascending,
        /// descending, ascending. The arrow template moves to the clicked header and is removed
        /// from the previous one.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader? headerClicked = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection direction;
            if (headerClicked != null)
            {
                // The Padding header is the filler to the right of the last column and has no
                // column to sort.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    var header = headerClicked.Column.DisplayMemberBinding as Binding;
                    // Sorts by the column's binding path, text for the only column here; a column
                    // without DisplayMemberBinding falls back to its header string.
                    string? sortBy = header?.Path.Path ?? headerClicked.Column.Header as string;

                    Sort(sortBy, direction);

                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header 
                    if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                    {
                        _lastHeaderClicked.Column.HeaderTemplate = null;
                    }


                    _lastHeaderClicked = headerClicked;
                    _lastDirection = direction;
                }
            }
        }
        /// <summary>
        /// Cancel still writes VProjectData through SaveDataP, so text-list names and view flags
        /// edited here are kept, while staged tags, report changes and files are discarded.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //Cancel
            SaveDataP();
            // Window_Closing runs after this and assigns needreload to DialogResult, so the
            // owner's result follows that flag.
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Builds a new dictionary of new Qproject objects holding each entry's value and view, and
        /// passes it to SetDataProject.
        /// </summary>
        private void SaveDataP()
        {
            Dictionary<string, Qproject> NQD = [];
            foreach (KeyValuePair<string, Qproject> temp in VProjectData)
            {
                NQD.Add(temp.Key, new Qproject
                {
                    value = VProjectData[temp.Key].value,
                    view = VProjectData[temp.Key].view,
                });
            }
            Sqlite.SetDataProject(NQD);
        }

        /// <summary>
        /// Save. Text fields go into NS as typed and combo choices as their item Tag strings, so
        /// choosing SSL stores 1. Staged work is then applied in order: tags, settings, report
        /// renames, report deletions, files to insert, file removals, and last VProjectData.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            //Save
            Dictionary<string, string> NS = [];
            NS.Add("catlist", catlist.Text);
            NS.Add("catlist2", catlist2.Text);
            NS.Add("stopwords", stopwords.Text);
            NS.Add("pop3_server", pop3_server.Text);
            NS.Add("pop3_port", pop3_port.Text);
            NS.Add("pop3_login", pop3_login.Text);
            NS.Add("pop3_password", pop3_password.Text);
            // Each of these combos must have a selected item here, or the ComboBoxItem cast fails.
            NS.Add("pop3_ssl", ((ComboBoxItem)this.pop3_ssl.SelectedItem).Tag!.ToString()!);
            NS.Add("pop3_clear", ((ComboBoxItem)this.pop3_clear.SelectedItem).Tag!.ToString()!);
            NS.Add("tags_global", ((ComboBoxItem)this.tags_global.SelectedItem).Tag!.ToString()!);
            NS.Add("report", ((ComboBoxItem)this.report_global.SelectedItem).Tag!.ToString()!);
            if (need_update_tags)
            {
                Sqlite.SetProjectTags(tags_list);
            }
            Sqlite.SetSettingsProject(NS);
            // A changed tags_global, or a tag edit while it was 1, makes the owner reload.
            if (Sqlite.ProjectSettings["tags_global"] != ((ComboBoxItem)this.tags_global.SelectedItem).Tag!.ToString()! || needreload_onlysave)
            {
                needreload = true;
            }
            //Report renamer
            Sqlite.ReportRename(report_list_rename);
            //Report Delete
            Sqlite.DeleteProjectReport(report_id_to_del);
            //Drop files
            VProjectData["dropfiles"].view = 0;
            if (ListDropFiles.Items.Count > 0)
            {
                // The whole list is passed, including rows that came from the database.
                Sqlite.InsertDropFile2(dropfiles_list);
                VProjectData["dropfiles"].view = 1;
            }
            // Removal runs after insertion and uses the ids collected by DropFilesListDelete.
            Sqlite.RemoveDropFile2(dropfiles_id_to_del);
            //Save
            SaveDataP();
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Switches the text list. Keys starting with fields have a name the user may edit, taken
        /// from VProjectData; other keys show their fixed display value read-only. The rows are
        /// then reloaded for the key, the status bar and view flag updated, and the first row
        /// scrolled into view.
        /// </summary>
        private void DList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // DList items are key and display-name pairs; the key is what every text call below
            // receives.
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            if (temp.Key.StartsWith("fields"))
            {
                NameDesc.IsReadOnly = false;
                NameDesc.IsEnabled = true;
                NameDesc.Text = VProjectData[temp.Key].value;
            }
            else
            {
                NameDesc.IsReadOnly = true;
                NameDesc.IsEnabled = false;
                NameDesc.Text = temp.Value;
            }
            ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp.Key);
            UpdateTextListCol();
            UpdateView();
            OneDescTextBox.Focus();
            ListAllCat.Items.MoveCurrentToFirst();
            ListAllCat.ScrollIntoView(ListAllCat.Items.CurrentItem);
        }
        /// <summary>
        /// Shows total and selected row counts of the text list in its status bar.
        /// </summary>
        private void UpdateTextListCol()
        {
            StatuBarText.Text = Sqlite.UpdateStatusBar(ListAllCat.Items.Count.ToString(), ListAllCat.SelectedItems.Count.ToString());
        }
        /// <summary>
        /// Writes the typed text to the database at once as one entry of the selected list, then
        /// reloads the rows and clears the box for the next entry. Empty text is refused with a
        /// message; text of only spaces is not.
        /// </summary>
        private void AddText()
        {
            if (OneDescTextBox.Text == "")
            {
                MessageBox.Show("Строка для добавления пуста");
                return;
            }
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            Sqlite.InsertTextData(new List<string> { OneDescTextBox.Text }, temp.Key);
            ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp.Key);
            OneDescTextBox.Text = "";
            OneDescTextBox.Focus();
            UpdateTextListCol();
            UpdateView();
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            AddText();
        }
        /// <summary>
        /// Bulk import from a text file: every line, blank ones included, becomes one entry of the
        /// selected list. A file with no lines gets a message and nothing is written.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Текстовый файл UTF-8 (*.txt)|*.txt";
            if (openFileDialog.ShowDialog() == true)
            {
                var temp = new List<string>(File.ReadAllLines(openFileDialog.FileName));
                if (temp.Count > 0)
                {
                    var Sspace = (KeyValuePair<string, string>)DList.SelectedItem;
                    Sqlite.InsertTextData(temp, Sspace.Key);
                    ListAllCat.ItemsSource = Sqlite.GetAllDesc(Sspace.Key);
                    MessageBox.Show($"Успешно загружено {temp.Count.ToString()} шт.");
                    UpdateTextListCol();
                    UpdateView();
                }
                else
                {
                    MessageBox.Show("Для загрузки выбран пустой файл");
                }
            }
        }
        /// <summary>
        /// Deletes the selected text entries by id after an OK/Cancel prompt that defaults to
        /// Cancel; the deletion goes straight to the database, then the rows and view flag are
        /// refreshed.
        /// </summary>
        public void DelSelectedItems()
        {
            if (ListAllCat.SelectedItems.Count > 0)
            {
                var Res = MessageBox.Show("Удалить выбранные описания?", "Выбрано: " + ListAllCat.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (Res != MessageBoxResult.OK)
                {
                    return;
                }
                List<int> ids = new();
                var temp = (KeyValuePair<string, string>)DList.SelectedItem;
                foreach (DBdesc item in ListAllCat.SelectedItems)
                {
                    ids.Add(item.id);
                }
                Sqlite.DelDesc(ids, temp.Key);
                ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp.Key);
                UpdateTextListCol();
                UpdateView();
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            DelSelectedItems();
        }
        /// <summary>
        /// Copies the selected texts joined by CRLF to the clipboard, or with tofile passes them to
        /// WriteFile named after the list's display name.
        /// </summary>
        public void DescToClipboard(bool tofile = false)
        {
            List<string> resoult = new List<string>();
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            foreach (DBdesc item in ListAllCat.SelectedItems)
            {
                resoult.Add(item.text);
            }
            if (tofile)
            {
                Sqlite.WriteFile(resoult, temp.Value);
            }
            else
            {
                Clipboard.SetText(string.Join("\r\n", resoult));
            }
        }

        /// <summary>
        /// Ctrl+C copies and Delete opens the delete prompt, both for the current selection.
        /// </summary>
        private void ListAllCat_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                DescToClipboard();
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedItems();
            }
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            DescToClipboard();
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            DescToClipboard(true);
        }

        /// <summary>
        /// Removes duplicate texts of the selected list through DistinctDesc, which returns how
        /// many rows were removed, and reports that count or that none were found.
        /// </summary>
        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            if (ListAllCat.Items.Count == 0)
            {
                MessageBox.Show("Список пуст");
                return;
            }
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            int del_list = Sqlite.DistinctDesc(temp.Key);
            ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp.Key);
            UpdateTextListCol();
            UpdateView();
            if (del_list > 0)
            {
                MessageBox.Show("Удалено дубликаторов: " + del_list.ToString(), "Система удаления дубликатов");
            }
            else
            {
                MessageBox.Show("Дубликатов не найдено!", "Система удаления дубликатов");
            }
        }
        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            EditTextWin();
        }
        /// <summary>
        /// Returns the keys that status calls need for the selected rows of the named list: the
        /// host when the queue setting is host, otherwise the full urlreg. This setting therefore
        /// decides what InsertHostStatus and DelHost receive.
        /// </summary>
        public List<string> GetIdList(string GrindViewName)
        {
            List<string> resoult = new List<string>();
            // FindName looks the list up by x:Name, so callers pass one of the five site list
            // names exactly.
            ListView? ListName = (ListView)this.FindName(GrindViewName);
            if (ListName != null)
            {
                foreach (DBData item in ListName.SelectedItems)
                {
                    if (Sqlite.GlobalSettings["queue"] == "host")
                    {
                        resoult.Add(item.host);
                    }
                    else
                    {
                        resoult.Add(item.urlreg);
                    }
                }
            }
            return resoult;
        }
        /// <summary>
        /// Loads or refilters all five site lists. With clear_cache it calls GetDBAll once per
        /// status, 4 for the latest list and 0 to 3 for the OK, Skip, Bad and Other tabs, using the
        /// chosen category, tag filter mode and tags_list. Without it only the search filter is
        /// reapplied, which is what typing in the search box uses. Counts then go to the status
        /// bars and tab headers.
        /// </summary>
        public void Refreshe_Table(bool clear_cache = false)
        {
            if (!select_system)
            {
                return;
            }
            var cat = (KeyValuePair<int, string>)CategoryList.SelectedItem;
            if (clear_cache)
            {
                string tags_filter = ((ComboBoxItem)this.tags_filter.SelectedItem).Tag!.ToString()!;
                ListLastUrls.ItemsSource = null;
                ListLastUrls.ItemsSource = Sqlite.GetDBAll("", cat.Key, true, 4, false, tags_filter, tags_list);// Последние
                ListOK.ItemsSource = Sqlite.GetDBAll("", cat.Key, true, 0, false, tags_filter, tags_list);// Успешные
                ListSkip.ItemsSource = Sqlite.GetDBAll("", cat.Key, true, 1, false, tags_filter, tags_list);// Пропущенные
                ListBad.ItemsSource = Sqlite.GetDBAll("", cat.Key, true, 2, false, tags_filter, tags_list);// Плохие
                ListOther.ItemsSource = Sqlite.GetDBAll("", cat.Key, true, 3, false, tags_filter, tags_list);// Другое
            }
            //Filter
            CollectionViewSource.GetDefaultView(ListLastUrls.ItemsSource)
                .Filter = e => ((DBData)e).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            // Each list gets a new case-insensitive substring filter on urlreg; assigning Filter
            // refreshes the view, so the counts below already leave out hidden rows.
            CollectionViewSource.GetDefaultView(ListOK.ItemsSource)
                .Filter = e => ((DBData)e).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            CollectionViewSource.GetDefaultView(ListSkip.ItemsSource)
                .Filter = e => ((DBData)e).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            CollectionViewSource.GetDefaultView(ListBad.ItemsSource)
                .Filter = e => ((DBData)e).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            CollectionViewSource.GetDefaultView(ListOther.ItemsSource)
                .Filter = e => ((DBData)e).urlreg.Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            //StatusBar
            StatuBarListLastUrls.Text = Sqlite.UpdateStatusBar(ListLastUrls.Items.Count.ToString(), ListLastUrls.SelectedItems.Count.ToString());
            StatuBarListOK.Text = Sqlite.UpdateStatusBar(ListOK.Items.Count.ToString(), ListOK.SelectedItems.Count.ToString());
            StatuBarListSkip.Text = Sqlite.UpdateStatusBar(ListSkip.Items.Count.ToString(), ListSkip.SelectedItems.Count.ToString());
            StatuBarListBad.Text = Sqlite.UpdateStatusBar(ListBad.Items.Count.ToString(), ListBad.SelectedItems.Count.ToString());
            StatuBarListOther.Text = Sqlite.UpdateStatusBar(ListOther.Items.Count.ToString(), ListOther.SelectedItems.Count.ToString());
            //Tabs
            TabHeaderListOK.Text = $"Успешные ({ListOK.Items.Count.ToString()})";
            // Tab headers show the filtered row count of each result list.
            TabHeaderListSkip.Text = $"Пропущены ({ListSkip.Items.Count.ToString()})";
            TabHeaderListBad.Text = $"Плохие ({ListBad.Items.Count.ToString()})";
            TabHeaderListOther.Text = $"Другие ({ListOther.Items.Count.ToString()})";
            // May switch the result tab when only one list has rows.
            ListTabSelected();
        }
        /// <summary>
        /// Selects a result tab only when its list is the only one with rows. For example OK 3 with
        /// the others at 0 selects the OK tab, while OK 3 and Bad 1 leaves the current tab as it
        /// is.
        /// </summary>
        private void ListTabSelected()
        {
            if (ListOK.Items.Count > 0 && ListSkip.Items.Count == 0 && ListBad.Items.Count == 0 && ListOther.Items.Count == 0)
            {
                TabListOK.IsSelected = true;
                return;
            }
            if (ListSkip.Items.Count > 0 && ListOK.Items.Count == 0 && ListBad.Items.Count == 0 && ListOther.Items.Count == 0)
            {
                TabListSkip.IsSelected = true;
                return;
            }
            if (ListBad.Items.Count > 0 && ListOK.Items.Count == 0 && ListSkip.Items.Count == 0 && ListOther.Items.Count == 0)
            {
                TabListBad.IsSelected = true;
                return;
            }
            if (ListOther.Items.Count > 0 && ListOK.Items.Count == 0 && ListSkip.Items.Count == 0 && ListBad.Items.Count == 0)
            {
                TabListOther.IsSelected = true;
                return;
            }
        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            UrlProcessed();
        }
        /// <summary>
        /// Moves the selected latest sites to the open result tab by inserting a status for their
        /// keys: 0 for OK, 1 for Skip, 2 for Bad, 3 for Other. These are the codes Refreshe_Table
        /// passes to GetDBAll for each tab. With nothing selected nothing is written.
        /// </summary>
        private void UrlProcessed()
        {
            if (ListLastUrls.SelectedItems.Count > 0)
            {
                if (TabListOK.IsSelected)
                { 
                    Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 0);
                }
                if (TabListSkip.IsSelected)
                {
                    Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 1);
                }
                if (TabListBad.IsSelected)
                {
                    Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 2);
                }
                if(TabListOther.IsSelected)
                {
                    Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 3);
                }
                needreload = true;
                Refreshe_Table(true);
            }
        }
        /// <summary>
        /// Gives the selected latest sites status 1, the code the Skip list is loaded with,
        /// whatever tab is open.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            if (ListLastUrls.SelectedItems.Count > 0)
            {
                Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 1);
                needreload = true;
                Refreshe_Table(true);
            }
        }

        /// <summary>
        /// Gives the selected latest sites status 2, the code the Bad list is loaded with, whatever
        /// tab is open.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            if (ListLastUrls.SelectedItems.Count > 0)
            {
                Sqlite.InsertHostStatus(GetIdList("ListLastUrls"), 2);
                needreload = true;
                Refreshe_Table(true);
            }
        }
        /// <summary>
        /// Returns selected sites of the open result tab to the latest list by removing their
        /// status with DelHost; only the selected tab's list is touched. dragname is cleared
        /// because this also ends a drag onto the latest list.
        /// </summary>
        private void UrlToLast()
        {
            if(TabListOK.IsSelected && ListOK.SelectedItems.Count > 0)
            {
                Sqlite.DelHost(GetIdList("ListOK"));
            }
            if (TabListSkip.IsSelected && ListSkip.SelectedItems.Count > 0)
            {
                Sqlite.DelHost(GetIdList("ListSkip"));
            }
            if (TabListBad.IsSelected && ListBad.SelectedItems.Count > 0)
            {
                Sqlite.DelHost(GetIdList("ListBad"));
            }
            if (TabListOther.IsSelected && ListOther.SelectedItems.Count > 0)
            {
                Sqlite.DelHost(GetIdList("ListOther"));
            }
            dragname = "";
            needreload = true;
            Refreshe_Table(true);
        }
        /// <summary>
        /// Ends a drag onto a result tab. The keys of the selected rows in the source list named by
        /// dragname lose their status and get the one of the target list, whose name such as ListOK
        /// comes from UrlProcessed_Drop. With no selected rows nothing changes and dragname keeps
        /// its value.
        /// </summary>
        private void UrlNoLast(string to)
        {
            List<string> ids = GetIdList(dragname);
            if (ids.Count > 0) 
            {
                // The old status is removed before the new one is inserted.
                Sqlite.DelHost(ids);
                switch (to)
                {
                    case "ListOK":
                        Sqlite.InsertHostStatus(ids, 0);
                        break;
                    case "ListSkip":
                        Sqlite.InsertHostStatus(ids, 1);
                        break;
                    case "ListBad":
                        Sqlite.InsertHostStatus(ids, 2);
                        break;
                    case "ListOther":
                        Sqlite.InsertHostStatus(ids, 3);
                        break;
                }
                needreload = true;
                Refreshe_Table(true);
                dragname = "";
            }            
        }
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            UrlToLast();
        }

        /// <summary>
        /// Also wired to the tag filter combo; either change needs a new query, not just a
        /// refilter.
        /// </summary>
        private void CategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Refreshe_Table(true);
        }

        /// <summary>
        /// Key presses and text changes only refilter the loaded rows; no query is made.
        /// </summary>
        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            Refreshe_Table();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Refreshe_Table();
        }
        /// <summary>
        /// Collects the full urlreg of the selected rows, whatever the queue setting, and copies
        /// them CRLF-joined or writes them to a file with a fixed name.
        /// </summary>
        public void UrlsListTo(string GrindViewName, bool tofile = false)
        {
            List<string> resoult = new List<string>();
            ListView? ListName = (ListView)this.FindName(GrindViewName);
            if (ListName != null)
            {
                foreach (DBData item in ListName.SelectedItems)
                {
                    resoult.Add(item.urlreg);
                }

            }
            if (tofile)
            {
                Sqlite.WriteFile(resoult, "Список сайтов");
            }
            else
            {
                Clipboard.SetText(string.Join("\r\n", resoult));
            }
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListLastUrls");
        }

        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListOK");
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListSkip");
        }

        private void MenuItem_Click_9(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListBad");
        }

        private void MenuItem_Click_51(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListOther");
        }

        private void MenuItem_Click_10(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListLastUrls", true);
        }

        private void MenuItem_Click_11(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListOK", true);
        }

        private void MenuItem_Click_12(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListSkip", true);
        }

        private void MenuItem_Click_13(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListBad", true);
        }

        private void MenuItem_Click_52(object sender, RoutedEventArgs e)
        {
            UrlsListTo("ListOther", true);
        }
        /// <summary>
        /// Deletes the selected sites through a three-way prompt asking about the black list. Yes
        /// passes the ids together with their hosts to DelUrl, No passes the ids with an empty host
        /// list, and Cancel, also the default, does nothing. Either deletion reloads the lists and
        /// sets needreload.
        /// </summary>
        public void DelSelectedHosts(string GrindViewName)
        {
            ListView? ListName = (ListView)this.FindName(GrindViewName);
            if (ListName.SelectedItems.Count > 0)
            {
                var Res = MessageBox.Show("Добавить в чёрный список?", "Выбрано: " + ListName.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                // Hosts and ids are collected before the answer is checked; on Cancel they are
                // dropped.
                List<string> urls = new();
                List<int> Ids = new();
                foreach (DBData item in ListName.SelectedItems)
                {
                    urls.Add(item.host);
                    Ids.Add(item.id);
                }
                if (Res == MessageBoxResult.Cancel)
                {
                    return;
                }
                if (Res == MessageBoxResult.Yes)
                {
                    Sqlite.DelUrl(Ids, urls);
                    Refreshe_Table(true);
                    needreload = true;
                }
                if (Res == MessageBoxResult.No)
                {
                    urls.Clear();
                    Sqlite.DelUrl(Ids, urls);
                    Refreshe_Table(true);
                    needreload = true;
                }
            }

        }
        /// <summary>
        /// Runs on every close, Save and Cancel included, so the result seen by the owner follows
        /// needreload.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.DialogResult = needreload;
        }

        /// <summary>
        /// All five site lists use the same keys: Ctrl+C copies urls and Delete opens the delete
        /// prompt.
        /// </summary>
        private void ListLastUrls_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlsListTo("ListLastUrls");
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedHosts("ListLastUrls");
            }
        }

        private void ListOK_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlsListTo("ListOK");
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedHosts("ListOK");
            }
        }

        private void ListSkip_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlsListTo("ListSkip");
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedHosts("ListSkip");
            }
        }

        private void ListBad_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlsListTo("ListBad");
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedHosts("ListBad");
            }
        }
        private void ListOther_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlsListTo("ListOther");
            }
            if (e.Key == Key.Delete)
            {
                DelSelectedHosts("ListOther");
            }
        }

        private void MenuItem_Click_14(object sender, RoutedEventArgs e)
        {
            DelSelectedHosts("ListLastUrls");
        }

        private void MenuItem_Click_15(object sender, RoutedEventArgs e)
        {
            DelSelectedHosts("ListOK");
        }

        private void MenuItem_Click_16(object sender, RoutedEventArgs e)
        {
            DelSelectedHosts("ListSkip");
        }

        private void MenuItem_Click_17(object sender, RoutedEventArgs e)
        {
            DelSelectedHosts("ListBad");
        }

        private void MenuItem_Click_53(object sender, RoutedEventArgs e)
        {
            DelSelectedHosts("ListOther");
        }

        /// <summary>
        /// Opens dbediturl for the id of the first selected row. A double click passes its event,
        /// and a click that IsListViewItem does not place on a row is ignored; menu calls pass null
        /// and skip that check. A true dialog result reloads all site lists and sets needreload.
        /// </summary>
        public void EditUrl(string GrindViewName, MouseButtonEventArgs? e = null)
        {
            bool check_selected = Sqlite.IsListViewItem(e);
            if (e != null && !check_selected)
            {
                return;
            }
            ListView ListName = (ListView)this.FindName(GrindViewName);
            if (ListName.SelectedItems.Count > 0)
            {
                var CreateEditUrl = new dbediturl(((DBData)ListName.SelectedItems[0]).id).ShowDialog();
                if (CreateEditUrl == true)
                {
                    Refreshe_Table(true);
                    needreload = true;
                }
            }
        }

        private void ListLastUrls_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUrl("ListLastUrls", e);
        }

        private void ListOK_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUrl("ListOK", e);
        }


        private void ListSkip_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUrl("ListSkip", e);
        }


        private void ListBad_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUrl("ListBad", e);
        }

        private void ListOther_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUrl("ListOther", e);
        }

        private void MenuItem_Click_18(object sender, RoutedEventArgs e)
        {
            EditUrl("ListLastUrls");
        }

        private void MenuItem_Click_19(object sender, RoutedEventArgs e)
        {
            EditUrl("ListOK");
        }

        private void MenuItem_Click_20(object sender, RoutedEventArgs e)
        {
            EditUrl("ListSkip");
        }

        private void MenuItem_Click_21(object sender, RoutedEventArgs e)
        {
            EditUrl("ListBad");
        }

        private void MenuItem_Click_50(object sender, RoutedEventArgs e)
        {
            EditUrl("ListOther");
        }

        /// <summary>
        /// Imports HTML lines as text entries after converting markup: &lt;a
        /// href="p"&gt;q&lt;/a&gt; becomes [URL=p]q[/URL], an image tag becomes its src inside
        /// [IMG] tags, &lt;br&gt; becomes CRLF, and double spaces are halved in one pass, so four
        /// spaces end as two.
        /// </summary>
        private void MenuItem_Click_22(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Текстовый файл UTF-8 (*.txt)|*.txt";
            if (openFileDialog.ShowDialog() == true)
            {
                var temp = new List<string>(File.ReadAllLines(openFileDialog.FileName));
                if (temp.Count > 0)
                {
                    List<string> resoult = [];
                    foreach (var line in temp)
                    {
                        string t = line;
                        t = rgxhref.Replace(t, "[URL=$1]$2[/URL]");
                        t = rgximg.Replace(t, "[IMG]$1[/IMG]");
                        t = t.Replace("<br>", "\r\n");
                        t = t.Replace("  ", " ");
                        resoult.Add(t);
                    }
                    var Sspace = (KeyValuePair<string, string>)DList.SelectedItem;
                    Sqlite.InsertTextData(resoult, Sspace.Key);
                    ListAllCat.ItemsSource = Sqlite.GetAllDesc(Sspace.Key);
                    UpdateTextListCol();
                    UpdateView();
                    MessageBox.Show($"Успешно загружено {resoult.Count.ToString()} шт.");

                }
                else
                {
                    MessageBox.Show("Для загрузки выбран пустой файл");
                }
            }
        }

        /// <summary>
        /// Performs the same conversion and import as MenuItem_Click_22.
        /// </summary>
        private void MenuItem_Click_23(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Текстовый файл UTF-8 (*.txt)|*.txt";
            if (openFileDialog.ShowDialog() == true)
            {
                var temp = new List<string>(File.ReadAllLines(openFileDialog.FileName));
                if (temp.Count > 0)
                {
                    List<string> resoult = new List<string>();
                    foreach (var line in temp)
                    {
                        string t = line;
                        t = rgxhref.Replace(t, "[URL=$1]$2[/URL]");
                        t = rgximg.Replace(t, "[IMG]$1[/IMG]");
                        t = t.Replace("<br>", "\r\n");
                        t = t.Replace("  ", " ");
                        resoult.Add(t);
                    }
                    var Sspace = (KeyValuePair<string, string>)DList.SelectedItem;
                    Sqlite.InsertTextData(resoult, Sspace.Key);
                    ListAllCat.ItemsSource = Sqlite.GetAllDesc(Sspace.Key);
                    UpdateTextListCol();
                    UpdateView();
                    MessageBox.Show($"Успешно загружено {resoult.Count.ToString()} шт.");

                }
                else
                {
                    MessageBox.Show("Для загрузки выбран пустой файл");
                }
            }
        }

        /// <summary>
        /// Assigns the selected sites to catalog catid in the database, with -1 stored as 0. With
        /// no selected rows nothing is written and the lists are not reloaded.
        /// </summary>
        public void UrlToCategory(string GrindViewName, int catid)
        {
            if (catid == -1)
            {
                catid = 0;
            }
            List<int> sites = new();
            ListView? ListName = (ListView)this.FindName(GrindViewName);
            foreach (DBData item in ListName.SelectedItems)
            {
                sites.Add(item.id);
            }
            if (sites.Count > 0)
            {
                Sqlite.UpdateIdCatalog(sites, catid);
                Refreshe_Table(true);
                needreload = true;
            }
        }
        /// <summary>
        /// Assigns the selected sites the mode id picked from smartlist, in the same way as
        /// UrlToCategory but with no remapping of the id.
        /// </summary>
        public void UrlToSmart(string GrindViewName, int smartid)
        {
            List<int> sites = new();
            ListView? ListName = (ListView)this.FindName(GrindViewName);
            foreach (DBData item in ListName.SelectedItems)
            {
                sites.Add(item.id);
            }
            if (sites.Count > 0)
            {
                Sqlite.UpdateIdSmart(sites, smartid);
                Refreshe_Table(true);
                needreload = true;
            }
        }

        /// <summary>
        /// A category pick in the latest list's menu is applied, then the combo goes back to its
        /// first entry and the menu closes; the four handlers below do the same for the result
        /// lists.
        /// </summary>
        private void ListLastUrlsCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)ListLastUrlsCMenu.SelectedItem;
            UrlToCategory("ListLastUrls", k.Key);
            ListLastUrlsCMenu.SelectedIndex = 0;
            UrlsMenu.IsOpen = false;
        }

        private void UrlsMenuOK_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)UrlsMenuOKCMenu.SelectedItem;
            UrlToCategory("ListOK", k.Key);
            UrlsMenuOKCMenu.SelectedIndex = 0;
            UrlsMenuOK.IsOpen = false;
        }

        private void UrlsMenuSkip_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)UrlsMenuSkipCMenu.SelectedItem;
            UrlToCategory("ListSkip", k.Key);
            UrlsMenuSkipCMenu.SelectedIndex = 0;
            UrlsMenuSkip.IsOpen = false;
        }

        private void UrlsMenuBad_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)UrlsMenuBadCMenu.SelectedItem;
            UrlToCategory("ListBad", k.Key);
            UrlsMenuBadCMenu.SelectedIndex = 0;
            UrlsMenuBad.IsOpen = false;
        }

        private void UrlsMenuOther_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)UrlsMenuOtherCMenu.SelectedItem;
            UrlToCategory("ListOther", k.Key);
            UrlsMenuOtherCMenu.SelectedIndex = 0;
            UrlsMenuOther.IsOpen = false;
        }
        /// <summary>
        /// Removes the selected project tags after an OK/Cancel prompt and puts each one back in
        /// the pool. Sets needreload_onlysave when tags_global is 1 and marks the tags for saving;
        /// nothing reaches the database before Save.
        /// </summary>
        public void DelTagsSelectedItems()
        {
            if (ListUrlTags.SelectedItems.Count > 0)
            {
                var Res = MessageBox.Show("Удалить выбранные метки?", "Выбрано: " + ListUrlTags.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (Res != MessageBoxResult.OK)
                {
                    return;
                }
                // Works on a copy and swaps it in afterwards, because ListUrlTags is bound to
                // tags_list and removing from it would change the selection being looped over.
                ObservableCollection<DBtags> tags_list_temp = new(tags_list);
                foreach (DBtags item in ListUrlTags.SelectedItems)
                {
                    string item_tag = item.tag;
                    if (tags_list_temp.Any(p => p.tag == item_tag))
                    {
                        tags_list_temp.Remove(tags_list_temp.Where(i => i.tag == item_tag).Single());
                        VGlobalTagsList.Add(item_tag);
                    }                 
                }
                tags_list = new(tags_list_temp);
                if(((ComboBoxItem)this.tags_global.SelectedItem).Tag!.ToString()! == "1")
                {
                    needreload_onlysave = true;
                }
                Refreshe_Table_Tags(true);
                need_update_tags = true;
            }
        }
        /// <summary>
        /// Binds the pool and project tag lists and filters the pool by the tag search box. With
        /// ClearCache the pool is first trimmed of tags already in tags_list, so a tag never shows
        /// in both lists.
        /// </summary>
        public void Refreshe_Table_Tags(bool ClearCache = false)
        {
            if (ClearCache)
            {
                List<string> temp2 = [];
                foreach (var item in tags_list)
                {
                    temp2.Add(item.tag);
                }
                // Except also drops duplicates, so a pool of a, b, a with project tag b becomes
                // just a.
                VGlobalTagsList = VGlobalTagsList.Except(temp2).ToList();
                // Reset to null first: a List<string> raises no change events, so rebinding is how
                // the view sees its new contents.
                ListAllTags.ItemsSource = null;
                ListAllTags.ItemsSource = VGlobalTagsList;
                ListUrlTags.ItemsSource = null;
                ListUrlTags.ItemsSource = tags_list;
            }
            CollectionViewSource.GetDefaultView(ListAllTags.ItemsSource)
                .Filter = e => ((string)e).Contains(SearchBoxTags.Text, StringComparison.CurrentCultureIgnoreCase);
            StatuBarAllTags.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());
            StatuBarProjectTags.Text = Sqlite.UpdateStatusBar(ListUrlTags.Items.Count.ToString(), ListUrlTags.SelectedItems.Count.ToString());
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            DelTagsSelectedItems();
        }

        /// <summary>
        /// Moves the selected pool tags into the project list, each with the СОДЕРЖИТ or НЕ
        /// СОДЕРЖИТ logic chosen at the time of the click; the pool is trimmed by the refresh that
        /// follows.
        /// </summary>
        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            if (ListAllTags.SelectedItems.Count > 0)
            {
                foreach (string item in ListAllTags.SelectedItems)
                {
                    tags_list.Add(new DBtags
                    {
                        tag = item,
                        logic = ((ContentControl)this.tags_logic.SelectedItem).Content.ToString()!
                    });
                }
                if (((ComboBoxItem)this.tags_global.SelectedItem).Tag!.ToString()! == "1")
                {
                    needreload_onlysave = true;
                }
                Refreshe_Table_Tags(true);
                need_update_tags = true;
            }
        }

        private void SearchBoxTags_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Refreshe_Table_Tags();
        }
        /// <summary>
        /// Binds report_list when ClearCache is set, applies the url filter from the report search
        /// box and updates the counts.
        /// </summary>
        public void Refreshe_Table_Report(bool ClearCache = false)
        {
            if (ClearCache)
            {
                List_Report.ItemsSource = null;
                List_Report.ItemsSource = report_list;
            }
            CollectionViewSource.GetDefaultView(List_Report.ItemsSource)
                .Filter = e => ((DBReport)e).url.Contains(SearchBoxReport.Text, StringComparison.CurrentCultureIgnoreCase);

            StatuBarList_Report.Text = Sqlite.UpdateStatusBar(List_Report.Items.Count.ToString(), List_Report.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click_24(object sender, RoutedEventArgs e)
        {
            ReportListDelete();
        }

        /// <summary>
        /// With tofile each selected row is written as url;date, otherwise only the urls are
        /// copied, joined by CRLF.
        /// </summary>
        public void ReportListTo(bool tofile = false)
        {
            List<string> resoult = new List<string>();
            if (tofile)
            {
                foreach (DBReport item in List_Report.SelectedItems)
                {
                    resoult.Add(item.url + ";" + item.date);
                }
                Sqlite.WriteFile(resoult, "Отчёт сайтов");
            }
            else
            {
                foreach (DBReport item in List_Report.SelectedItems)
                {
                    resoult.Add(item.url);
                }
                Clipboard.SetText(string.Join("\r\n", resoult));
            }
        }
        /// <summary>
        /// Removes the selected report rows from the view and queues their ids for deletion on
        /// Save, after an OK/Cancel prompt.
        /// </summary>
        public void ReportListDelete()
        {
            if (List_Report.SelectedItems.Count > 0)
            {
                var Res = MessageBox.Show("Удалить из отчёта?", "Выбрано: " + List_Report.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (Res != MessageBoxResult.OK)
                {
                    return;
                }
                // All ids are gathered before any row is removed, so the selection is not changed
                // while it is being read.
                foreach (DBReport item in List_Report.SelectedItems)
                {
                    report_id_to_del.Add(item.id);
                }
                // Runs over the whole set, so ids queued by earlier deletes are searched again;
                // SingleOrDefault gives null for those and removing null leaves the list as it is.
                foreach (var itemx in report_id_to_del)
                {
                    report_list.Remove(report_list.Where(i => i.id == itemx).SingleOrDefault());
                }
                Refreshe_Table_Report(true);
            }
        }
        private void MenuItem_Click_25(object sender, RoutedEventArgs e)
        {
            ReportListTo(false);
        }

        private void MenuItem_Click_26(object sender, RoutedEventArgs e)
        {
            ReportListTo(true);
        }

        private void SearchBoxReport_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Refreshe_Table_Report();
        }

        /// <summary>
        /// Reorders the three parts of the picker text into the form passed to GetProjectReport:
        /// a.b.c, or a/b/c, becomes c/b/a. Text that does not split into three parts leaves the
        /// date empty. The report rows are then reloaded from the database.
        /// </summary>
        private void ReportDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            string[] buff = ReportDate.Text.Replace("/", ".").Split(".");
            string date = "";
            if (buff.Length == 3)
            {
                date = buff[2] + "/" + buff[1] + "/" + buff[0];
            }
            report_list = new ObservableCollection<DBReport>(Sqlite.GetProjectReport(date));
            Refreshe_Table_Report(true);
        }
        private void List_Report_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                ReportListTo();
            }
            if (e.Key == Key.Delete)
            {
                ReportListDelete();
            }
        }
        private void ListUrlTags_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DelTagsSelectedItems();
            }
        }

        private void ListAllCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateTextListCol();
        }

        private void ListAllTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarAllTags.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());
        }

        private void ListUrlTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarProjectTags.Text = Sqlite.UpdateStatusBar(ListUrlTags.Items.Count.ToString(), ListUrlTags.SelectedItems.Count.ToString());
        }

        private void ListLastUrls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListLastUrls.Text = Sqlite.UpdateStatusBar(ListLastUrls.Items.Count.ToString(), ListLastUrls.SelectedItems.Count.ToString());
        }

        private void ListOK_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListOK.Text = Sqlite.UpdateStatusBar(ListOK.Items.Count.ToString(), ListOK.SelectedItems.Count.ToString());
        }

        private void ListSkip_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListSkip.Text = Sqlite.UpdateStatusBar(ListSkip.Items.Count.ToString(), ListSkip.SelectedItems.Count.ToString());
        }

        private void ListBad_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListBad.Text = Sqlite.UpdateStatusBar(ListBad.Items.Count.ToString(), ListBad.SelectedItems.Count.ToString());
        }

        private void ListOther_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListOther.Text = Sqlite.UpdateStatusBar(ListOther.Items.Count.ToString(), ListOther.SelectedItems.Count.ToString());
        }

        private void List_Report_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarList_Report.Text = Sqlite.UpdateStatusBar(List_Report.Items.Count.ToString(), List_Report.SelectedItems.Count.ToString());
        }
        /// <summary>
        /// This box does not accept returns, so Enter is taken as the add command.
        /// </summary>
        private void OneDescTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                AddText();
            }
        }
        /// <summary>
        /// Records in VProjectData whether the selected text list has rows: 0 rows gives view 0,
        /// any rows give 1. With uname the name is taken from NameDesc, but only for keys starting
        /// with fields; otherwise the stored name is kept.
        /// </summary>
        private void UpdateView(bool uname = false)
        {
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            string name = VProjectData[temp.Key].value;
            int view = 0;
            if (uname)
            {
                if (!temp.Key.StartsWith("fields"))
                {
                    return;
                }
                name = NameDesc.Text;
            }
            if (ListAllCat.Items.Count > 0)
            {
                view = 1;
            }
            VProjectData[temp.Key] = new Qproject
            {
                value = name,
                view = view
            };
        }

        private void NameDesc_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateView(true);
        }

        private void MenuItem_Click_27(object sender, RoutedEventArgs e)
        {
            ReportEdit();
        }
        /// <summary>
        /// Renames the first selected report row through a prompt preset with the current url. A
        /// null result leaves everything as it was, and a name empty after trimming is refused. The
        /// list is rebuilt with a new row for the renamed id and the name is queued in
        /// report_list_rename.
        /// </summary>
        private void ReportEdit()
        {
            if (List_Report.SelectedItems.Count > 0)
            {
                string tit = "Переименование";
                DBReport cu = (DBReport)List_Report.SelectedItems[0];
                string old_val = cu.url;
                int old_id = cu.id;
                var res = Dialog.Prompt("Введите новое название", tit, old_val);
                if (res != null)
                {
                    string new_val = res.ToString().Trim();
                    if (new_val.Length == 0)
                    {
                        MessageBox.Show("Новое название не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    ObservableCollection<DBReport> buffer_list = new ObservableCollection<DBReport>();
                    foreach (DBReport kd in report_list)
                    {
                        if (kd.id == old_id)
                        {
                            buffer_list.Add(new DBReport
                            {
                                id = kd.id,
                                url = new_val,
                                date = kd.date,
                            });
                            // TryAdd fails when the id was already renamed in this session, and
                            // the new name then replaces the older one.
                            if (!report_list_rename.TryAdd(kd.id, new_val))
                            {
                                report_list_rename[kd.id] = new_val;
                            }
                        }
                        else
                        {
                            buffer_list.Add(kd);
                        }
                    }
                    report_list = new(buffer_list);
                    Refreshe_Table_Report(true);
                }
            }
        }

        private void List_Report_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!Sqlite.IsListViewItem(e))
            {
                return;
            }
            ReportEdit();
        }

        /// <summary>
        /// The header shows the length of the typed text, for example twelve characters give (12);
        /// an empty box shows the bare title.
        /// </summary>
        private void OneDescTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            HeaderNewText.Header = "Добавление нового текста";
            int len = OneDescTextBox.Text.Length;
            if (len > 0)
            {
                HeaderNewText.Header = "Добавление нового текста (" + len.ToString() + ")";
            }
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            SearchBoxTags.Text = "";
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            SearchBox.Text = "";
        }

        /// <summary>
        /// Passes the list key and display name to importarticles; a true result reloads the rows
        /// and the view flag.
        /// </summary>
        private void MenuItem_Click_28(object sender, RoutedEventArgs e)
        {
            var temp = (KeyValuePair<string, string>)DList.SelectedItem;
            var res = new importarticles(temp.Key, temp.Value).ShowDialog();
            if (res == true)
            {
                ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp.Key);
                UpdateTextListCol();
                UpdateView();
            }
        }
        /// <summary>
        /// Opens TextEditorHTML on the id and text of the first selected entry of the current list;
        /// a true result reloads the rows.
        /// </summary>
        private void EditTextWin()
        {
            if (ListAllCat.SelectedItems.Count > 0)
            {
                var temp2 = (KeyValuePair<string, string>)DList.SelectedItem;
                var temp = (DBdesc)ListAllCat.SelectedItems[0];
                var res = new TextEditorHTML(temp.id, temp.text, temp2.Key).ShowDialog();
                if (res == true)
                {
                    ListAllCat.ItemsSource = Sqlite.GetAllDesc(temp2.Key);
                    UpdateTextListCol();
                    UpdateView();
                }
            }
        }
        /// <summary>
        /// Ignores double clicks that IsListViewItem does not place on a row.
        /// </summary>
        private void ListAllCat_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!Sqlite.IsListViewItem(e))
            {
                return;
            }
            EditTextWin();
        }

        private void RegModeLastCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)RegModeLastCMenu.SelectedItem;
            UrlToSmart("ListLastUrls", k.Key);
            RegModeLastCMenu.SelectedIndex = 0;
            UrlsMenu.IsOpen = false;
        }

        private void RegModeOKCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)RegModeOKCMenu.SelectedItem;
            UrlToSmart("ListOK", k.Key);
            RegModeOKCMenu.SelectedIndex = 0;
            UrlsMenuOK.IsOpen = false;
        }

        private void RegModeSkipCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)RegModeSkipCMenu.SelectedItem;
            UrlToSmart("ListSkip", k.Key);
            RegModeSkipCMenu.SelectedIndex = 0;
            UrlsMenuSkip.IsOpen = false;
        }

        private void RegModeBadCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)RegModeBadCMenu.SelectedItem;
            UrlToSmart("ListBad", k.Key);
            RegModeBadCMenu.SelectedIndex = 0;
            UrlsMenuBad.IsOpen = false;
        }

        private void RegModeOtherCMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var k = (KeyValuePair<int, string>)RegModeOtherCMenu.SelectedItem;
            UrlToSmart("ListOther", k.Key);
            RegModeOtherCMenu.SelectedIndex = 0;
            UrlsMenuOther.IsOpen = false;
        }

        /// <summary>
        /// Jumps from a report row to the site lists: the host of the first selected url is
        /// lowercased, passed through rgxwww and put in the search box, which refilters the lists.
        /// An empty selection or an unparsable url makes the Uri constructor throw, and the catch
        /// leaves the window as it was.
        /// </summary>
        private void MenuItem_Click_29(object sender, RoutedEventArgs e)
        {
            string url = "";
            string host = "";
            foreach (var item in List_Report.SelectedItems)
            {
                url = ((DBReport)item).url;
                break;
            }
            try
            {
                host = new Uri(url).Host.ToLower();
                host = rgxwww.Replace(host, "");
                urls.IsSelected = true;
                SearchBox.Text = host;
                ListTabSelected();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the quick filter dialog. The button colour is reset first and set again if a
        /// global filter is active afterwards; a true result reloads the site lists and sets
        /// needreload.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var temp = new QFilter().ShowDialog();
            QFilterButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            QFilterButton.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            if (temp == true)
            {
                Refreshe_Table(true);
                needreload = true;
            }
            if (Sqlite.GlobalQFilter)
            {
                QFilterButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7fba00"));
                QFilterButton.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7fba00"));
            }
        }
        /// <summary>
        /// Binds dropfiles_list when ClearCache is set, filters by file name and updates the
        /// counts.
        /// </summary>
        public void Refreshe_Table_DropFiles(bool ClearCache = false)
        {
            if (ClearCache)
            {
                ListDropFiles.ItemsSource = null;
                ListDropFiles.ItemsSource = dropfiles_list;
            }
            CollectionViewSource.GetDefaultView(ListDropFiles.ItemsSource)
                .Filter = e => ((DBdropfiles2)e).filename.Contains(SearchBoxDropFiles.Text, StringComparison.CurrentCultureIgnoreCase);
            
            StatuBarListDropFiles.Text = Sqlite.UpdateStatusBar(ListDropFiles.Items.Count.ToString(), ListDropFiles.SelectedItems.Count.ToString());

            // Setting the width to 0 and back to NaN makes the column size itself again to the
            // current file names.
            ListDropFilesCol.Width = 0;
            ListDropFilesCol.Width = Double.NaN;
        }

        /// <summary>
        /// Adds the picked files to the list only; ids come from Random.Next and count starts at 0.
        /// Nothing is stored until Save calls InsertDropFile2.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == true)
            {
                var rnd = new Random();
                foreach (string file in openFileDialog.FileNames)
                {
                    dropfiles_list.Add(new DBdropfiles2
                    {
                        id = rnd.Next(),
                        path = file,
                        filename = System.IO.Path.GetFileName(file),
                        count = 0,
                    });
                }
                Refreshe_Table_DropFiles(true);
            }
        }
        private void MenuItem_Click_30(object sender, RoutedEventArgs e)
        {
            DropFilesListDelete();
        }
        /// <summary>
        /// Removes the selected files from the list after an OK/Cancel prompt and queues their ids
        /// for RemoveDropFile2 on Save, in the same way as ReportListDelete.
        /// </summary>
        public void DropFilesListDelete()
        {
            if (ListDropFiles.SelectedItems.Count > 0)
            {
                var Res = MessageBox.Show("Удалить файлы?", "Выбрано: " + ListDropFiles.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (Res != MessageBoxResult.OK)
                {
                    return;
                }
                foreach (var item in ListDropFiles.SelectedItems)
                {
                    dropfiles_id_to_del.Add(((DBdropfiles2)item).id);
                }
                foreach (var itemx in dropfiles_id_to_del)
                {
                    dropfiles_list.Remove(dropfiles_list.Where(i => i.id == itemx).SingleOrDefault());
                }
                Refreshe_Table_DropFiles(true);
            }
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            SearchBoxDropFiles.Text = "";
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            SearchBoxReport.Text = "";
        }

        private void ListDropFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DropFilesListDelete();
            }
        }

        private void SearchBoxDropFiles_SelectionChanged(object sender, RoutedEventArgs e)
        {
            Refreshe_Table_DropFiles();
        }

        private void ListDropFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarListDropFiles.Text = Sqlite.UpdateStatusBar(ListDropFiles.Items.Count.ToString(), ListDropFiles.SelectedItems.Count.ToString());
        }

        /// <summary>
        /// Saves the selected files' stored contents into a folder picked by the user.
        /// </summary>
        private void MenuItem_Click_31(object sender, RoutedEventArgs e)
        {
            if (ListDropFiles.SelectedItems.Count > 0)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // With name and file checks off the dialog accepts the placeholder name as is, and
                // only the folder part of the returned path is used.
                openFileDialog.ValidateNames = false;
                openFileDialog.CheckFileExists = false;
                openFileDialog.CheckPathExists = true;
                openFileDialog.InitialDirectory = Sqlite.CurrentDirector;
                openFileDialog.FileName = "Выбрать папку";
                if (openFileDialog.ShowDialog() == true)
                {
                    var dir_name = Path.GetDirectoryName(openFileDialog.FileName);
                    List<DBdropfiles2> drop;
                    string fname;
                    foreach (var item in ListDropFiles.SelectedItems)
                    {
                        // Reads the stored record for the id; rows that return nothing are
                        // skipped.
                        drop = new List<DBdropfiles2>(GetOneDropFiles2(((DBdropfiles2)item).id));
                        if (drop.Count > 0)
                        {
                            // A file with the same name in the folder is overwritten, because
                            // File.Create truncates an existing file.
                            fname = dir_name + "/" + drop.First().filename;
                            var _FileStream = File.Create(fname);
                            // The stored body is Base64 text and is decoded back to the file's
                            // bytes.
                            var _Byte = Convert.FromBase64String(drop.First().body);
                            _FileStream.Write(_Byte, 0, _Byte.Length);
                            _FileStream.Close();
                        }
                    }
                    MessageBox.Show("Выбранные файлы успешно сохранены", "Система сохранения файлов", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void pop3_port_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that CheckNumber rejects is marked handled and never reaches the port
            // box.
            e.Handled = Sqlite.CheckNumber(e.Text) == false;
        }

        /// <summary>
        /// Drop on the result tabs. The target list name comes from the selected tab's name with
        /// Tab removed, for example TabListOK gives ListOK, which matches the list names that
        /// dragname holds. A drop onto the list the drag began in is ignored.
        /// </summary>
        private void UrlProcessed_Drop(object sender, DragEventArgs e)
        {
            if (sender is TabControl tabControl)
            {
                if (tabControl.SelectedItem is TabItem selectedTab)
                {
                    string newname = selectedTab.Name.Replace("Tab", "");
                    if (newname != dragname)
                    {
                        UrlNoLast(newname);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all five site lists. Records the source list in dragname and starts a move
        /// drag; the drop handlers read dragname and the selection, not the dragged data.
        /// DoDragDrop returns only after the drop ends.
        /// </summary>
        private void ListLastUrls_MouseMove(object sender, MouseEventArgs e)
        {
            if (((ListView)sender).SelectedItem != null && e.LeftButton == MouseButtonState.Pressed && Sqlite.IsListViewItem(e))
            {
                dragname = ((ListView)sender).Name;
                DragDrop.DoDragDrop(ListLastUrls, SearchBox.Text, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// A drop on the latest list from a result list sends the open tab's selected sites back; a
        /// drag that began in the latest list is ignored.
        /// </summary>
        private void ListLastUrls_Drop(object sender, DragEventArgs e)
        {
            if (((ListView)sender).Name != dragname)
            {
                UrlToLast();
            }
        }

        /// <summary>
        /// Selecting the tab the drag enters makes it the TabControl's SelectedItem, which
        /// UrlProcessed_Drop reads as the target.
        /// </summary>
        private void SelectTabForDrop(object sender, DragEventArgs e)
        {
            ((TabItem)sender).IsSelected = true;
        }

        /// <summary>
        /// Adds dropped files to the list in the same way as Button_Click_10; drops without file
        /// data, or with an empty file list, are ignored.
        /// </summary>
        private void ListDropFiles_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[]? files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files == null || files.Length == 0)
                {
                    return;
                }
                var rnd = new Random();
                foreach (string file in files)
                {
                    dropfiles_list.Add(new DBdropfiles2
                    {
                        id = rnd.Next(),
                        path = file,
                        filename = System.IO.Path.GetFileName(file),
                        count = 0,
                    });
                }
                Refreshe_Table_DropFiles(true);
            }
        }
        /// <summary>
        /// Lazy groups capture the first double-quoted href value and the link text up to the
        /// nearest closing tag.
        /// </summary>
        private static readonly Regex rgxhref = new Regex(@"<a.*?href=""(.*?)"">(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Captures the first double-quoted src value of an image tag; the rest of the tag up to
        /// the next &gt; is dropped.
        /// </summary>
        private static readonly Regex rgximg = new Regex(@"<img.*?src=""(.*?)"".*?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }    
}
