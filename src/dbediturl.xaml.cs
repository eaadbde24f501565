/*
 * Loads one site record by id, fills the form and the two tag lists, and writes everything back
 * through Sqlite.UpdateOneUrl when the user saves. Saving runs URL checks only when the address
 * differs from the one loaded, then packs the fields into a single DBData row. The status buttons
 * first record a status for the host or the full URL and then go through the same save path. Tags
 * live in two in-memory lists: the site's own tags and a working copy of the global tag list. A
 * tag moves between the two lists, and the global list is merged back into Sqlite.GlobalTagsList
 * only on a successful save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для dbediturl.xaml
    /// </summary>
    public partial class dbediturl : Window
    {
        /// <summary>
        /// Record id from the constructor; it identifies the row for updating, for the duplicate
        /// check and for deletion.
        /// </summary>
        readonly int id;
        readonly string host;
        /// <summary>
        /// Address as loaded; SaveAll skips all URL validation while the text box still equals it.
        /// </summary>
        readonly string OldUrl;
        /// <summary>
        /// Same loaded address, kept so the "Б" button can restore it after edits.
        /// </summary>
        readonly string BaseUrl;
        /// <summary>
        /// Stays null unless a non-empty NowUrl is passed, and only then is its button enabled.
        /// </summary>
        readonly string NowUrlLocal;
        readonly string BackUrlLocal;
        /// <summary>
        /// Success marker as loaded, trimmed and lowercased; SaveAll compares the edited marker
        /// with it to decide whether to register a new one.
        /// </summary>
        readonly string Vsmartdataresult;
        /// <summary>
        /// Tags of this site, in the order they are shown and saved.
        /// </summary>
        List<string> tags_list = new List<string> { };
        /// <summary>
        /// Working copy of the global tags minus this site's tags, so each tag shows in exactly one
        /// of the two lists.
        /// </summary>
        List<string> VGlobalTagsList = new List<string>(Sqlite.GlobalTagsList);
        public dbediturl(int id = 0, bool submitter = false, string NowUrl = "", string BackUrl = "", string newhelpok = "")
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            var dbdata = Sqlite.GetOneUrl(id);
            if (dbdata[0].tags.Length > 0)
            {
                // Stored tags are wrapped in CRLF, so Trim drops the outer breaks before the
                // split; e.g. "\r\nnews\r\nblog\r\n" becomes ["news","blog"], with repeats
                // removed, and an empty list stored as "\r\n\r\n" gives no tags.
                tags_list.AddRange((dbdata[0].tags).Trim().ToLower().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray());
            }
            BaseUrl = dbdata[0].urlreg;
            urlreg.Text = BaseUrl;
            OldUrl = dbdata[0].urlreg;
            CategoryList.ItemsSource = Sqlite.GetCategors(false,true,false);
            CategoryList.SelectedValue = dbdata[0].intidcatalog;
            title.Text = dbdata[0].title;
            login.Text = dbdata[0].login;
            form_pause.Text = dbdata[0].form_pause.ToString();
            Vsmartdataresult = dbdata[0].smartdataresult.Trim().ToLower();
            // A stored pause of 0 is shown as an empty box; SaveAll turns an empty box back into
            // 0.
            if (form_pause.Text == "0")
            {
                form_pause.Text = "";
            }
            UrlRotationBase.ToolTip = "Вставить URL из базы:\r\n" + BaseUrl;
            if (NowUrl != "")
            {
                NowUrlLocal = NowUrl;
                UrlRotationNow.IsEnabled = true;
                UrlRotationNow.ToolTip = "Вставить текущий URL:\r\n" + NowUrl;
            }
            if (BackUrl != "")
            {
                BackUrlLocal = BackUrl;
                UrlRotationBack.IsEnabled = true;
                UrlRotationBack.ToolTip = "Вставить предыдущий URL:\r\n" + BackUrl;
            }
            password.Text = dbdata[0].password;
            email.Text = dbdata[0].email;
            smartdataresult.Text = dbdata[0].smartdataresult;
            // The suggested marker is used only when the record has none, and the label is bolded
            // so the user sees it was not typed by hand.
            if (String.IsNullOrEmpty(smartdataresult.Text) && !String.IsNullOrEmpty(newhelpok))
            {
                smartdataresult_text.Text += " (Сгенерирована автоматически)";
                smartdataresult_text.FontWeight = FontWeights.Bold;
                smartdataresult.Text = newhelpok;
            }
            RegMode.ItemsSource = Sqlite.GetSmartAll(false);
            RegMode.SelectedValue = dbdata[0].intneedsmart;
            this.id = id;
            this.host = dbdata[0].host;
            // Submitter mode shows the status buttons and hides the plain save button; otherwise
            // the reverse.
            if (submitter)
            {
                Submitter.Visibility = Visibility.Visible;
                EasySave.Visibility = Visibility.Collapsed;
            }
            else
            {
                Submitter.Visibility = Visibility.Collapsed;
                EasySave.Visibility = Visibility.Visible;
            }
            // With the URL preselected, the first keystroke after the deferred focus in
            // Window_IsVisibleChanged replaces the whole address.
            urlreg.SelectAll();
            // ClearCache is needed here to strip the site's tags out of the global copy and bind
            // both lists.
            Refreshe_Table_Tags(true);
            //Жёстко убираем вставку в поле паузы
            form_pause.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,(sender, e) =>
            {
                e.Handled = true;
            }));
            if (dbdata[0].freemouse == 1)
            {
                FreeMouseCheckBox.IsChecked = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveAll();
        }

        private void StatusHost(int status)
        {
            string urlGetHostname = urlreg.Text;
            urlGetHostname = Sqlite.CheckHaveHttp(urlGetHostname);
            string urlAddHostname = "";
            if (Sqlite.GlobalSettings["queue"] == "host")
            {
                // A malformed address gets the same message SaveAll gives instead of a crash.
                try
                {
                    urlAddHostname = new Uri(urlGetHostname).Host.ToLower();
                }
                catch
                {
                    MessageBox.Show("Домен в URL пустой", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                urlAddHostname = urlGetHostname;
            }
            Sqlite.InsertHostStatus(new List<string>() { urlAddHostname }, status);
            if (status == 0)
            {
                Sqlite.InsertReport(NowUrlLocal);
            }
            SaveAll();
        }

        /// <summary>
        /// Order matters: the empty check, then the URL checks only for a changed address, then
        /// building the row, registering a new marker, updating and finally merging tags into the
        /// global list.
        /// </summary>
        private void SaveAll()
        {
            var urlreg_text = urlreg.Text;
            if (urlreg_text == "")
            {
                MessageBox.Show("URL не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // An unchanged address is saved without validation, so records already in the base are
            // not re-checked on every edit.
            if (urlreg_text != OldUrl)
            {
                string oldHost = "";
                urlreg_text = Sqlite.CheckHaveHttp(urlreg_text);
                try
                {
                    // new Uri throws on malformed text; the catch leaves oldHost empty, which the
                    // next check reports as an empty domain.
                    oldHost = new Uri(urlreg_text).Host;
                    oldHost = Sqlite.rgxwww.Replace(oldHost, "");
                }
                catch { }
                if (oldHost == "")
                {
                    MessageBox.Show("Домен в URL пустой", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // CheckUrl is given the id, and its result 1 means a duplicate that the user may
                // override, 2 means an invalid format that always blocks saving.
                int urlsuccess = Sqlite.CheckUrl(urlreg_text, id);
                if (urlsuccess == 1)
                {
                    string msgboxtext = "URL с таким доменом уже существует в базе.";
                    if (Sqlite.GlobalSettings["queue"] == "urlreg")
                    {
                        msgboxtext = "URL уже существует в базе.";
                    }
                    msgboxtext += " Всё равно записать текущий URL?";
                    // No is the default button, so pressing Enter on the duplicate prompt cancels
                    // the save.
                    var check = MessageBox.Show(msgboxtext, "Дублирование информации", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (check == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                if (urlsuccess == 2)
                {
                    MessageBox.Show("URL имеет невалидный формат", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            var bd = new ObservableCollection<Sqlite.DBData>();
            var idcatalog = (KeyValuePair<int, string>)CategoryList.SelectedItem;
            var intneedsmart = (KeyValuePair<int, string>)RegMode.SelectedItem;

            // Every non-digit is removed, e.g. "1 500" becomes "1500"; an empty result is stored
            // as 0.
            string form_pause_text = Regex.Replace(form_pause.Text, "[^0-9]", "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (form_pause_text.Length == 0)
            {
                form_pause_text = "0";
            }
            string smartdataresult_text = smartdataresult.Text.Trim().ToLower();
            string host_text = new Uri(urlreg_text).Host;
            host_text = Sqlite.rgxwww.Replace(host_text, "");
            bd.Add(new Sqlite.DBData
            {
                id = id,
                urlreg = urlreg_text,
                title = title.Text,
                intneedsmart = intneedsmart.Key,
                intidcatalog = idcatalog.Key,
                host = host_text,
                smartdataresult = smartdataresult_text,
                login = login.Text,
                password = password.Text,
                email = email.Text,
                form_pause = Convert.ToInt32(form_pause_text),
                tags = $"\r\n{string.Join("\r\n", tags_list)}\r\n",
                freemouse = FreeMouseCheckBox.IsChecked.Value ? 1 : 0
            });
            // A marker is registered only when it is non-empty, differs from the loaded one and is
            // not already in Sqlite.GlobalHelpOk, so unchanged or known markers are not inserted
            // again.
            if (!String.IsNullOrEmpty(smartdataresult_text) && Vsmartdataresult != smartdataresult_text && !Sqlite.GlobalHelpOk.Contains(smartdataresult_text))
            {
                Sqlite.InsertHelpOk(smartdataresult_text);
            }
            Sqlite.UpdateOneUrl(bd);
            //Обновляем глобальные метки
            VGlobalTagsList.AddRange(tags_list);
            Sqlite.GlobalTagsList = new List<string>(VGlobalTagsList);
            DialogResult = true;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            StatusHost(2);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            StatusHost(1);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            StatusHost(0);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Yes passes this record's host along with its id; No passes the id with an empty host
            // list; Cancel, the default, does nothing.
            var check = MessageBox.Show("Добавить в чёрный список?", "Система обработки чёрных списков", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            List<string> Hosts = new List<string>() { host };
            List<int> IDs = new List<int>() { id };
            if (check == MessageBoxResult.Yes)
            {
                Sqlite.DelUrl(IDs, Hosts);
                DialogResult = true;
                Close();
            }
            else if (check == MessageBoxResult.No)
            {
                Hosts.Clear();
                Sqlite.DelUrl(IDs, Hosts);
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Focus is set on the window first, and the URL box focus is posted through the dispatcher
        /// so it runs after the current visibility change has finished.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((sender as ContentControl).IsVisible)
                {
                    (sender as ContentControl).Focus();
                    Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                        urlreg.Focus();
                    }));
                }
            }
            catch { }
        }

        /// <summary>
        /// Escape closes without saving, so DialogResult is left unset.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            urlreg.Text = BaseUrl;
        }

        /// <summary>
        /// Removed tags go back into the global copy so they reappear in the left list; nothing
        /// happens unless the user confirms with OK.
        /// </summary>
        public void DelTagsSelectedItems()
        {
            if (ListUrlTags.SelectedItems.Count > 0)
            {
                var Response = MessageBox.Show("Удалить выбранные метки сайта?", "Выбрано: " + ListUrlTags.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
                if (Response != MessageBoxResult.OK)
                {
                    return;
                }
                foreach (string line in ListUrlTags.SelectedItems)
                {
                    if (tags_list.Contains(line))
                    {
                        tags_list.Remove(line.ToString());
                        VGlobalTagsList.Add(line.ToString());
                    }
                }
                Refreshe_Table_Tags(true);
            }

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DelTagsSelectedItems();
        }

        /// <summary>
        /// The tag is added as typed only if no tag equal to it ignoring case is present; clearing
        /// the box then fires TextChanged, which resets the filter.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            if (SearchBox.Text == "")
            {
                return;
            }
            if (!tags_list.Contains(SearchBox.Text, StringComparer.CurrentCultureIgnoreCase))
            {
                tags_list.Add(SearchBox.Text);
                Refreshe_Table_Tags(true);
            }
            SearchBox.Text = "";
        }

        /// <summary>
        /// ItemsSource is set to null before being reassigned because the plain lists raise no
        /// change notifications; rebinding forces the views to reread them. The filters keep items
        /// that contain the search text ignoring case, and an empty search text matches every tag.
        /// </summary>
        public void Refreshe_Table_Tags(bool ClearCache = false)
        {
            if (ClearCache)
            {
                // Except also removes repeats from the global copy, so a tag shows in at most one
                // list.
                VGlobalTagsList = VGlobalTagsList.Except(tags_list).ToList();
                ListAllTags.ItemsSource = null;
                ListAllTags.ItemsSource = VGlobalTagsList;
                ListUrlTags.ItemsSource = null;
                ListUrlTags.ItemsSource = tags_list;
            }

            CollectionViewSource.GetDefaultView(ListAllTags.ItemsSource).Filter = ss => ((string)ss).Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
            CollectionViewSource.GetDefaultView(ListUrlTags.ItemsSource).Filter = ss => ((string)ss).Contains(SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);

            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListUrlTags.Items.Count.ToString(), ListUrlTags.SelectedItems.Count.ToString());
        }

        /// <summary>
        /// Both branches lead to the same refresh, so any search text reapplies the filters without
        /// clearing the cache.
        /// </summary>
        public void SearchSys()
        {
            if (SearchBox.Text.Length > 0)
            {
                Refreshe_Table_Tags();
            }
            if (SearchBox.Text == "")
            {
                Refreshe_Table_Tags();
            }
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            Refreshe_Table_Tags();
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Refreshe_Table_Tags();
        }

        /// <summary>
        /// Refreshing with ClearCache drops the newly added tags from the global copy, which
        /// completes the move from left to right.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            if (ListAllTags.SelectedItems.Count > 0)
            {
                foreach (var line in ListAllTags.SelectedItems)
                {
                    tags_list.Add(line.ToString());
                }
                Refreshe_Table_Tags(true);
            }
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            DelTagsSelectedItems();
        }

        /// <summary>
        /// One selected tag is renamed in place at its index; several are removed and replaced by a
        /// single new name, e.g. "blog" and "blogs" merged as "blog" leave one "blog". A null
        /// response means the prompt was cancelled and nothing changes; a blank name is refused.
        /// </summary>
        private void TagEdit()
        {
            var count = ListUrlTags.SelectedItems.Count;
            if (count > 0)
            {
                string Header = "Объединение: " + count.ToString() + " шт.";
                if (count == 1)
                {
                    Header = "Переименование";
                }
                // The prompt is prefilled with the first selected tag.
                var response = Dialog.Prompt("Введите новое название", Header, ListUrlTags.SelectedItem.ToString(), Dialog.InputType.Text);
                if (response != null)
                {
                    // New names are trimmed and lowercased, the same form the constructor gives
                    // loaded tags.
                    string response_str = response.ToString().Trim().ToLower();
                    if (response_str.Length == 0)
                    {
                        MessageBox.Show("Новое название не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (count == 1)
                    {
                        var index = tags_list.FindIndex(s => s == ListUrlTags.SelectedItems[0].ToString());
                        tags_list[index] = response_str;
                    }
                    else
                    {
                        foreach (var line in ListUrlTags.SelectedItems)
                        {
                            tags_list.Remove(line.ToString());
                        }
                        tags_list.Add(response_str);
                    }
                    Refreshe_Table_Tags(true);
                }
            }

        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            TagEdit();
        }

        private void ListUrlTags_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The edit starts only when Sqlite.IsListViewItem accepts the event.
            if (!Sqlite.IsListViewItem(e))
            {
                return;
            }
            TagEdit();
        }

        private void UrlRotationNow_Click(object sender, RoutedEventArgs e)
        {
            urlreg.Text = NowUrlLocal;
        }

        private void UrlRotationBack_Click(object sender, RoutedEventArgs e)
        {
            urlreg.Text = BackUrlLocal;
        }

        private void ListUrlTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar2.Text = Sqlite.UpdateStatusBar(ListUrlTags.Items.Count.ToString(), ListUrlTags.SelectedItems.Count.ToString());
        }

        private void ListAllTags_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllTags.Items.Count.ToString(), ListAllTags.SelectedItems.Count.ToString());
        }

        private void random_login_Click(object sender, RoutedEventArgs e)
        {
            login.Text = Sqlite.GenerateName(10);
        }

        private void random_password_Click(object sender, RoutedEventArgs e)
        {
            password.Text = Sqlite.CreateRandomPassword(10);
        }

        /// <summary>
        /// Appends the password to itself, e.g. "abc" becomes "abcabc".
        /// </summary>
        private void passwordx2_Click(object sender, RoutedEventArgs e)
        {
            password.Text += password.Text;
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            smartdataresult.Text = "";
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            form_pause.Text = "";
        }

        private void form_pause_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that Sqlite.CheckNumber rejects is marked handled and never reaches the box;
            // paste is blocked separately in the constructor.
            e.Handled = !Sqlite.CheckNumber(e.Text);
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            email.Text = "";
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            password.Text = "";
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            login.Text = "";
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            StatusHost(3);
        }
    }
}
