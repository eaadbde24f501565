/*
 * Runs a WPF import window that gathers URLs from pasted text, a chosen text file, dropped files
 * or a BackgroundWorker that queries the xmlriver search-results service page by page, and stages
 * them in the OutListUrls list before saving them under a category. Every source feeds the shared
 * newurls list: the synchronous paths replace it through ImportToTable, while the worker appends
 * to it and worker_ProgressChanged redraws the distinct, checked list on the UI thread after each
 * message. Button_Click_2 always rebuilds the shown list from a copy of newurls, and ResetFilter
 * shows newurls again unfiltered. Button_Click_3 saves whatever OutListUrls currently shows, so
 * filtering, deleting and clearing all act on the displayed rows. Button_Click_4 toggles between
 * starting the idle worker and asking a running one to stop.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GetManySubmits
{
    /// <summary>
    /// Interaction logic for ImportUrl.xaml
    /// </summary>
    public partial class ImportUrl : Window
    {
        /// <summary>
        /// Master list of the current import. ImportToTable replaces it, the worker appends raw
        /// search results to it (repeats included), and ResetFilter, Button_Click_2 and
        /// worker_ProgressChanged all rebuild the visible list from it; deleting rows in the view
        /// leaves it untouched.
        /// </summary>
        public List<string> newurls = new List<string>();
        /// <summary>
        /// One entry per URL the worker extracts, holding the keyword and search system it came
        /// from; this window only appends to it (MenuItem_Click_3 clears newurls but not this list)
        /// and hands it to ImporUrlLog.
        /// </summary>
        public List<Sqlite.UrlLog> logurls = new List<Sqlite.UrlLog>();
        /// <summary>
        /// A single worker is reused for every run; BackgroundWorker.RunWorkerAsync throws while
        /// IsBusy, which is why Button_Click_4 checks IsBusy and turns a second click into a
        /// cancellation request.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        // Парсер
        public Regex rgxxmlerror = new Regex("<error code=\"(.*?)\">(.*?)</error>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Non-greedy capture of each url element's text; worker_DoWork walks every match in a
        /// response, so a page with ten url elements yields ten entries.
        /// </summary>
        public Regex rgxxmlurl = new Regex("<url>(.*?)</url>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Holds the tab header text read once in the constructor, so each new import or filter
        /// reset can restore it after Button_Click_2 appends the active-filter note.
        /// </summary>
        public string captureheader;
        public ImportUrl()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Button_Click_3 later unboxes CategoryList.SelectedItem as KeyValuePair<int, string>
            // and uses its Key as the catalogue id, so the items returned here must be pairs of
            // exactly that type.
            this.CategoryList.ItemsSource = Sqlite.GetCategors(false, true, false);

            // Preselecting the first entry makes it the default target category; with no
            // categories nothing is selected and the cast in Button_Click_3 cannot succeed.
            this.CategoryList.SelectedIndex = 0;
            // Both filter boxes start with the terms last saved by Button_Click_2, which writes
            // them back CRLF-joined and de-duplicated.
            this.FilterExclude.Text = Sqlite.GlobalSettings["import_filter_exclude"];
            this.FilterInclude.Text = Sqlite.GlobalSettings["import_filter_include"];

            // Настройки ксмлривера
            this.XmlriverUserId.Text = Sqlite.GlobalSettings["xmlriveruserid"];
            // The worker never reads these boxes; it reads the values Button_Click_4 stores back
            // into settings before each run.
            this.XmlriverApiKey.Text = Sqlite.GlobalSettings["xmlriverapikey"];
            this.XmlriverKeywordsGoogle.Text = Sqlite.GlobalSettings["xmlriverkeywords_google"];
            this.XmlriverKeywordsYandex.Text = Sqlite.GlobalSettings["xmlriverkeywords_yandex"];
            // Selecting index 0 raises XmlriverSearchSystem_SelectionChanged, which shows the
            // matching keyword box; worker_DoWork only recognises the values "google" and
            // "yandex".
            this.XmlriverSearchSystem.SelectedIndex = 0;

            // A filter starts switched on only when saved terms exist; setting IsChecked also
            // raises the Checked handler, which enables the same box.
            if (this.FilterExclude.Text.Length > 0)
            {
                this.FilterExclude.IsEnabled = true;
                this.FilterExcludeCheck.IsChecked = true;
            }
            if (this.FilterInclude.Text.Length > 0)
            {
                this.FilterInclude.IsEnabled = true;
                this.FilterIncludeCheck.IsChecked = true;
            }

            // Дефолтный заголовок - для замены на сообщения о фильтре
            this.captureheader = this.TotalHeader.Header.ToString();

            // Progress reports carry log text in UserState, and cancellation is cooperative:
            // CancelAsync only sets CancellationPending, which worker_DoWork polls between
            // requests.
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);

            // In the demo build the whole search-results tab is disabled, so the worker cannot be
            // started from this window.
            if (Sqlite.DemoVersion)
            {
                this.TabXML.IsEnabled = false;
                this.TabXML.ToolTip = "Парсер не доступен в Демо версии программы";
            }
        }

        /// <summary>
        /// Picking a file only fills the path box and enables the load button; the file is read
        /// later in go_Click.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Текстовый файл (*.txt)|*.txt";
            openFileDlg.RestoreDirectory = true;
            bool? resdlg = openFileDlg.ShowDialog();
            if (resdlg == true)
            {
                this.filename.Text = openFileDlg.FileName;
                this.go.IsEnabled = true;
            }
        }

        /// <summary>
        /// Accepts any string Uri.TryCreate can parse as absolute; it checks syntax only and makes
        /// no network call. A bare host such as example.com is not absolute and fails.
        /// </summary>
        public static bool IsValidUrl(string url)
        {
            Uri uriResult;
            return Uri.TryCreate(url, UriKind.Absolute, out uriResult);
        }

        /// <summary>
        /// Тут происходит магия фильтрации урлов + запуск загрузки в ListView
        /// </summary>
        private void ImportToTable(List<string> lines)
        {
            // The filter panel stays disabled unless this import ends with at least one URL, so
            // filters never run on an empty list.
            this.FiltersBox.IsEnabled = false;

            if (lines.Count > 0)
            {
                // Each call replaces newurls rather than adding to it, so importing a second
                // source drops the first.
                this.newurls = new List<string>(lines.Count);

                string cs;

                foreach (string line in lines)
                {
                    // Each line is normalised by Sqlite.CheckHaveHttp before validation; lines
                    // that still fail IsValidUrl are dropped silently and are not counted in the
                    // skipped total below.
                    cs = Sqlite.CheckHaveHttp(line);
                    if (!IsValidUrl(cs))
                        continue;
                    this.newurls.Add(cs);
                }

                // Counted after validation but before de-duplication, so the skipped total covers
                // both repeats merged by Distinct and URLs removed by Sqlite.CheckUrlList.
                // Example: 10 valid lines, two of which become identical after normalisation, give
                // 9 distinct; if CheckUrlList removes 3, 6 are shown and 4 are reported skipped.
                int nstartcount = newurls.Count;

                this.newurls = Sqlite.CheckUrlList(this.newurls.Distinct().ToList());
                // Setting null first makes WPF drop and rebuild the view; assigning the same List
                // instance again would not refresh it, because List<T> raises no change
                // notifications.
                this.OutListUrls.ItemsSource = null;
                if (this.newurls.Count > 0)
                {
                    this.OutListUrls.ItemsSource = this.newurls;
                    this.FiltersBox.IsEnabled = true;
                }
                this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
                // Setting the width to 0 and then NaN makes the GridView column re-measure and
                // auto-size to the new content.
                this.OutListUrlsCol.Width = 0.0;
                this.OutListUrlsCol.Width = double.NaN;

                if (newurls.Count != nstartcount)
                {
                    int att = nstartcount - newurls.Count;
                    MessageBox.Show("Пропущено полных дублей урлов из базы: " + att, this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return;
            }
            // Reached only when the source produced no lines at all; a source whose lines are all
            // invalid ends with an empty list and no message.
            MessageBox.Show("Нет данных для загрузки", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Escape closes through Close(), so Window_Closing still asks about unsaved rows.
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
        /// Clears any filter note in the header, then reads the whole file with File.ReadAllLines,
        /// dropping exact repeat lines before normalisation; a read error propagates out of the
        /// handler.
        /// </summary>
        private void go_Click(object sender, RoutedEventArgs e)
        {
            this.TotalHeader.Header = this.captureheader;
            if (this.filename.Text?.Length != 0)
            {
                this.ImportToTable(File.ReadAllLines(this.filename.Text).Distinct().ToList());
                return;
            }
            MessageBox.Show("Выберите файл для загрузки", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The text is passed through Sqlite.WinEOF and then split only on CRLF, dropping empty
        /// lines and exact repeats before ImportToTable.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.TotalHeader.Header = this.captureheader;
            if (this.InputUrls.Text?.Length != 0)
            {
                this.ImportToTable(Sqlite.WinEOF(this.InputUrls.Text).Split(new string[]
                {
                    "\r\n"
                }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList<string>());
                return;
            }
            MessageBox.Show("Список пуст", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            this.ResetFilter();
        }

        /// <summary>
        /// Shows newurls as it is now, which after a search run still holds raw repeated results;
        /// rows deleted from the view reappear, since neither filtering nor DelSelectedItems
        /// changes newurls. The reset button stays disabled until Button_Click_2 runs again.
        /// </summary>
        private void ResetFilter()
        {
            this.TotalHeader.Header = this.captureheader;
            this.OutListUrls.ItemsSource = null;
            this.OutListUrls.ItemsSource = this.newurls;
            this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
            this.FilterReturn.IsEnabled = false;
        }

        /// <summary>
        /// Filters always start from a copy of newurls rather than the rows on screen, so applying
        /// them twice does not compound and rows deleted from the view come back. Blacklist and
        /// host checks run first and shrink the list itself; keyword filters only collect URLs into
        /// gethash, which is subtracted once at the end.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

            this.FilterReturn.IsEnabled = true;
            this.TotalHeader.Header = this.captureheader + " (Фильтр активен)";

            List<string> strlist = new List<string>(this.newurls);

            // Union of every URL either keyword filter marks for removal; a URL caught by both is
            // stored once.
            HashSet<string> gethash = new HashSet<string>();

            ///
            /// Первым делом - чёрный список и белый
            /// 

            if (this.skipblacklist.IsChecked == true && strlist.Count > 0)
            {
                // Sqlite.CheckBlackList and Sqlite.CheckHostList return the reduced list; each is
                // skipped when its box is unchecked or nothing remains.
                strlist = Sqlite.CheckBlackList(strlist);
            }

            if (this.skiphost.IsChecked == true && strlist.Count > 0)
            {
                strlist = Sqlite.CheckHostList(strlist);
            }

            ///
            /// Теперь фильтр - по содержанию
            /// 

            if (this.FilterIncludeCheck.IsChecked == true && this.FilterInclude.Text != "")
            {
                List<string> terms = this.FilterInclude.Text.Trim().Split(new string[]
                {
                    "\r\n"
                }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList<string>();
                foreach (string term in terms)
                {
                    // PLINQ scans the list for each term and ToList materialises the matches
                    // before they are added, so the HashSet is only touched on the calling thread.
                    foreach (string url in strlist.AsParallel().Where(p => p.Contains(term.Trim(), StringComparison.OrdinalIgnoreCase)).ToList<string>())
                    {
                        gethash.Add(url);
                    }
                }
                // The trimmed, de-duplicated terms are saved and written back, so the box shows
                // exactly what was applied.
                Sqlite.SetSetting("import_filter_include", string.Join("\r\n", terms));
                this.FilterInclude.Text = Sqlite.GlobalSettings["import_filter_include"];
            }

            if (this.FilterExcludeCheck.IsChecked == true && this.FilterExclude.Text != "")
            {
                List<string> terms = this.FilterExclude.Text.Trim().Split(new string[]
                {
                    "\r\n"
                }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList<string>();
                foreach (string term in terms)
                {
                    foreach (string url in strlist.AsParallel().Where(p => !p.Contains(term.Trim(), StringComparison.OrdinalIgnoreCase)).ToList<string>())
                    {
                        gethash.Add(url);
                    }
                }
                Sqlite.SetSetting("import_filter_exclude", string.Join("\r\n", terms));
                this.FilterExclude.Text = Sqlite.GlobalSettings["import_filter_exclude"];
            }

            // Enumerable.Except yields distinct elements, so when any URL is marked the surviving
            // list also loses repeats; when nothing is marked, repeats from newurls remain.
            if (gethash.Count > 0)
            {
                strlist = strlist.Except(gethash).ToList();
            }

            this.OutListUrls.ItemsSource = null;
            this.OutListUrls.ItemsSource = strlist;
            this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
        }

        /// <summary>
        /// Saves exactly the rows currently shown, filtered or not. Each row becomes one DBData
        /// with the host parsed by new Uri, the selected category's Key as intidcatalog and
        /// intneedsmart set to 1. Setting DialogResult to true lets Window_Closing skip its
        /// unsaved-rows prompt.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (this.OutListUrls.Items.Count > 0)
            {
                ObservableCollection<Sqlite.DBData> AddingToDB = new();

                // KeyValuePair is a struct, so this is an unboxing cast that needs a selected item
                // of exactly that type.
                KeyValuePair<int, string> pair = (KeyValuePair<int, string>)this.CategoryList.SelectedItem;
                foreach (string url in this.OutListUrls.Items)
                {
                    Sqlite.DBData cl = new Sqlite.DBData()
                    {
                        urlreg = url,
                        host = new Uri(url).Host,
                        intidcatalog = pair.Key,
                        intneedsmart = 1
                    };
                    AddingToDB.Add(cl);
                }
                // All rows go to Sqlite.InsertUrl in one call after the loop, so a row that new
                // Uri cannot parse throws before anything is inserted.
                Sqlite.InsertUrl(AddingToDB);
                // The count shown is the number of rows passed in, not a figure returned by
                // InsertUrl.
                MessageBox.Show("Успешно загружено: " + AddingToDB.Count, this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.DialogResult = true;
                Close();
                return;
            }
            MessageBox.Show("Список для загрузки пуст", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void OutListUrls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
        }

        private void OutListUrls_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C copies the selected rows; Delete goes through DelSelectedItems and its
            // blacklist prompt.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.UrlregToClipboard(false);
            }
            if (e.Key == Key.Delete)
            {
                this.DelSelectedItems();
            }
        }

        /// <summary>
        /// Joins the selected rows with CRLF and puts them on the clipboard, or, with tofile, hands
        /// them to Sqlite.WriteFile with a caption; nothing here checks that any row is selected.
        /// </summary>
        public void UrlregToClipboard(bool tofile = false)
        {
            List<string> lines = new List<string>();
            foreach (object item in this.OutListUrls.SelectedItems)
            {
                lines.Add(item.ToString());
            }
            if (!tofile)
            {
                Clipboard.SetText(string.Join("\r\n", lines));
                return;
            }
            Sqlite.WriteFile(lines, "Список сайтов", false);
        }

        /// <summary>
        /// Same copy or save as UrlregToClipboard, applied to the selected lines of the search log,
        /// each with its time prefix.
        /// </summary>
        public void ReportToClipboard(bool tofile = false)
        {
            List<string> lines = new List<string>();
            foreach (object item in this.XmlriverLogs.SelectedItems)
            {
                lines.Add(item.ToString());
            }
            if (!tofile)
            {
                Clipboard.SetText(string.Join("\r\n", lines));
                return;
            }
            Sqlite.WriteFile(lines, "Список сайтов", false);
        }

        /// <summary>
        /// Removes the selected rows from the view only: the remaining rows are rebuilt from the
        /// current Items minus the selection, and newurls is left as is. Yes also passes the
        /// selected hosts to Sqlite.DelUrl, No just removes, and Cancel or dismissing the prompt
        /// changes nothing.
        /// </summary>
        public void DelSelectedItems()
        {
            if (this.OutListUrls.SelectedItems.Count > 0)
            {
                MessageBoxResult delurl = MessageBox.Show("После удаления добавить в чёрный список?", "Выбрано: " + this.OutListUrls.SelectedItems.Count + " шт.", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                // One host per selected row; a row whose text new Uri cannot parse is still
                // removed from the view but adds no host.
                List<string> hlistdell = new List<string>();
                // A HashSet of the current rows merges repeated rows, so removing a selected URL
                // removes every copy of it.
                HashSet<string> urldell = new HashSet<string>();

                foreach (string url in this.OutListUrls.Items)
                {
                    urldell.Add(url);
                }

                foreach (object item in this.OutListUrls.SelectedItems)
                {
                    urldell.Remove(item.ToString());
                    try
                    {
                        string host = new Uri(item.ToString()).Host;
                        hlistdell.Add(host);
                    }
                    catch
                    {
                        // Хост не был распарсен, пропускаем
                    }
                }

                // The choice is applied only after both lists are built; Cancel returns before the
                // view changes.
                switch (delurl)
                {
                    case MessageBoxResult.Yes:
                        Sqlite.DelUrl(null, hlistdell);
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.No:
                    default:
                        break;
                }

                this.OutListUrls.ItemsSource = null;
                this.FiltersBox.IsEnabled = false;

                // With no rows left the filter panel stays disabled and the search-log menu item
                // is hidden.
                if (urldell.Count > 0)
                {
                    this.OutListUrls.ItemsSource = urldell.ToList<string>();
                    this.FiltersBox.IsEnabled = true;
                }
                else
                {
                    this.LVMenuItemSearchUrl.Visibility = Visibility.Collapsed;
                }
            }
            // Runs even when nothing was selected, refreshing the counts.
            this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.UrlregToClipboard(false);
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            this.UrlregToClipboard(true);
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            this.DelSelectedItems();
        }

        /// <summary>
        /// Marking every drag-over handled in the tunnelling phase keeps child controls such as the
        /// text boxes from processing the drag themselves.
        /// </summary>
        private void Window_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Each dropped file is imported in turn, and ImportToTable replaces newurls each time, so
        /// with several files only the last file's URLs remain; the skipped-duplicates message can
        /// appear once per file. Drops that are not files are ignored.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            this.TotalHeader.Header = this.captureheader;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length != 0)
                {
                    foreach (string file in files)
                    {
                        this.ImportToTable(File.ReadAllLines(file).Distinct().ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Counts non-empty CRLF-separated lines of the pasted text for the text tab's status bar;
        /// the selected count is always shown as zero there.
        /// </summary>
        private void CheckTxtCount()
        {
            int count = this.InputUrls.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length;
            if (this.InputUrls.Text == "")
            {
                count = 0;
            }
            this.StatuBarTxt.Text = Sqlite.UpdateStatusBar(count.ToString(), "0");
        }

        private void InputUrls_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.CheckTxtCount();
        }

        /// <summary>
        /// Prompts only when rows remain and the window is not closing after a save; Cancel or
        /// dismissing the prompt keeps the window open. On close the worker is only asked to stop,
        /// so a request in progress can still finish.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.OutListUrls.Items.Count > 0 && this.DialogResult != true && MessageBox.Show("В таблице остались не загруженные данные, вы уверены, что хотите завершить импорт?", this.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                e.Cancel = true;
                return;
            }
            this.KillWorker();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; worker_DoWork checks it before the balance
        /// request, after each response and at each keyword, so a stop can wait for a pending
        /// request (up to the 30 second client timeout) or a 5 second retry pause.
        /// </summary>
        private void KillWorker()
        {
            this.worker.CancelAsync();
        }

        #region XmlRiver

        /// <summary>
        /// Acts as a start/stop toggle. To start, it stores the trimmed credentials and keyword
        /// lists first, because worker_DoWork reads them from Sqlite.GlobalSettings, and only then
        /// checks that the user id and key are filled.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Resetting first shows the unfiltered newurls, since the worker appends to that list
            // and worker_ProgressChanged redraws from it.
            this.ResetFilter();
            this.FiltersBox.IsEnabled = false;

            if (this.worker.IsBusy)
            {
                // Остановка воркера
                this.KillWorker();
                this.XmlriverStart.Content = "Запустить сбор данных";
                // Stays disabled until worker_RunWorkerCompleted, so no new run can start while
                // the old one is still winding down.
                this.XmlriverStart.IsEnabled = false;
                this.AddLogs("Идёт остановка работы...");
                if (this.OutListUrls.Items.Count > 0)
                {
                    this.FiltersBox.IsEnabled = true;
                }
                return;
            }

            // Сохранение данных
            Sqlite.SetSetting("xmlriveruserid", this.XmlriverUserId.Text.Trim());
            Sqlite.SetSetting("xmlriverapikey", this.XmlriverApiKey.Text.Trim());
            Sqlite.SetSetting("xmlriverkeywords_google", this.XmlriverKeywordsGoogle.Text.Trim());
            Sqlite.SetSetting("xmlriverkeywords_yandex", this.XmlriverKeywordsYandex.Text.Trim());

            // Проверка заполнения полей
            if (this.XmlriverUserId.Text == "")
            {
                MessageBox.Show("Укажите User ID из личного кабинета XMLRiver", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (this.XmlriverApiKey.Text == "")
            {
                MessageBox.Show("Укажите ключ из личного кабинета XMLRiver", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.XmlriverStart.Content = "Остановить";
            this.XmlriverProgress.Value = 0;
            // Only the log is cleared; newurls is kept, so search results add to whatever was
            // imported before.
            this.XmlriverLogs.Items.Clear();

            // The selected engine value is the worker's only argument; a null value makes
            // worker_DoWork return at once.
            this.worker.RunWorkerAsync(this.XmlriverSearchSystem.SelectedValue);
        }

        /// <summary>
        /// Each log line gets a local HH:mm:ss prefix and the list scrolls to it; it is called on
        /// the UI thread, from worker_ProgressChanged and Button_Click_4.
        /// </summary>
        public void AddLogs(string text)
        {
            this.XmlriverLogs.Items.Add("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + text);
            this.XmlriverLogs.Items.MoveCurrentToLast();
            this.XmlriverLogs.ScrollIntoView(this.XmlriverLogs.Items.CurrentItem);
        }

        /// <summary>
        /// Основной обработчик
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so all output goes through ReportProgress: the
            // percentage drives the progress bar and the string is logged by
            // worker_ProgressChanged.
            if (e.Argument == null)
            {
                return;
            }

            ((BackgroundWorker)sender).ReportProgress(0, "Парсинг запущен.");
            ((BackgroundWorker)sender).ReportProgress(0, "Работает автоматическая очистка URL от дублей.");

            ///
            /// Всякая конфигурация и настройка
            ///

            string SearchSystem = (string)e.Argument;
            // Pages requested per keyword: one for google and ten (pages 0 to 9) for yandex, with
            // urlpatch selecting that engine's service path. Any other engine value leaves the
            // queue empty and the run stops below.
            int minpages = 1;
            string urlpatch;
            Queue<string> keywords = new Queue<string>();
            switch (SearchSystem)
            {
                case "google":
                    urlpatch = "search";
                    keywords = new Queue<string>(Sqlite.GlobalSettings["xmlriverkeywords_google"].Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "yandex":
                    urlpatch = "search_yandex";
                    minpages = 10;
                    keywords = new Queue<string>(Sqlite.GlobalSettings["xmlriverkeywords_yandex"].Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
                    break;
                default:
                    urlpatch = "";
                    break;
            }

            // Fixed before dequeuing so the loop count and percentages stay stable; with 4
            // keywords progress is reported as 0, 25, 50 and 75 at each keyword's start.
            int queuesize = keywords.Count;

            if (queuesize == 0)
            {
                // The window title may be read only on the UI thread, so the message is shown there.
                this.Dispatcher.Invoke(() => MessageBox.Show("Список запросов пуст", this.Title, MessageBoxButton.OK, MessageBoxImage.Error));
                ((BackgroundWorker)sender).ReportProgress(100, "Список запросов пуст. Парсинг остановлен.");
                e.Cancel = true;
                return;
            }

            using HttpClientHandler clientHandler = new HttpClientHandler();

            // При наличии прокси:
            if (!String.IsNullOrEmpty(Sqlite.GlobalSettings["proxy"]) && Sqlite.GlobalSettings["proxy_enable"] == "1")
            {
                string[] nprx = Sqlite.GlobalSettings["proxy"].Split(new string[] { "@" }, StringSplitOptions.None);
                if (nprx.Length == 2)
                {
                    WebProxy wprx = new WebProxy();
                    wprx.UseDefaultCredentials = false;
                    wprx.BypassProxyOnLocal = false;
                    string lss;
                    lss = nprx[0];
                    if (!lss.StartsWith("http") && !lss.StartsWith("socks"))
                    {
                        lss = "http://" + lss;
                    }
                    wprx.Address = new Uri(lss);
                    string[] plogin = nprx[1].Split(new string[] { ":" }, StringSplitOptions.None);
                    if (plogin.Length == 2) { wprx.Credentials = new NetworkCredential(plogin[0], plogin[1]); }
                    clientHandler.Proxy = wprx;
                }
            }

            using HttpClient client = clientHandler == null ? new HttpClient() : new HttpClient(clientHandler);
            // One client serves the balance check and every search request and is disposed with its
            // handler when the run ends; each request is waited on with GetAwaiter().GetResult(),
            // which blocks this worker thread, not the UI.
            client.Timeout = TimeSpan.FromSeconds(30);
            client.DefaultRequestHeaders.Add("User-Agent", BrowserTabItemUC.useragent);
            // The engine path and credentials are concatenated into the query string as stored;
            // only the keyword is URL-encoded, later.
            string urlxmlriver = "https://xmlriver.com/" + urlpatch + "/xml?user=" + Sqlite.GlobalSettings["xmlriveruserid"] + "&key=" + Sqlite.GlobalSettings["xmlriverapikey"] + "&query=";
            string urxbalance = "https://xmlriver.com/api/get_balance/?user=" + Sqlite.GlobalSettings["xmlriveruserid"] + "&key=" + Sqlite.GlobalSettings["xmlriverapikey"];

            int resetcoint = 0;

            if (((BackgroundWorker)sender).CancellationPending == true)
            {
                ((BackgroundWorker)sender).ReportProgress(100, "Операция отменена пользователем.");
                e.Cancel = true;
                return;
            }
            /// 
            /// Проверка баланса:
            /// 

            try
            {
                // The balance is checked before any search: a reply containing the error word or
                // equal to "0" ends the run, as does a non-success status, and an exception ends
                // it as cancelled.
                using (var response = client.GetAsync(urxbalance).GetAwaiter().GetResult())
                {

                    if (((BackgroundWorker)sender).CancellationPending == true)
                    {
                        ((BackgroundWorker)sender).ReportProgress(100, "Операция отменена пользователем.");
                        e.Cancel = true;
                        return;
                    }

                    if (response != null && response.Content != null && response.IsSuccessStatusCode)
                    {
                        string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        if (answer.Contains("ОШИБКА"))
                        {
                            ((BackgroundWorker)sender).ReportProgress(100, answer + " Операция отменена.");
                            return;
                        }
                        if (answer == "0" || answer.Contains("ОШИБКА"))
                        {
                            ((BackgroundWorker)sender).ReportProgress(100, "Баланс равен 0. Операция отменена.");
                            return;
                        }
                        ((BackgroundWorker)sender).ReportProgress(0, "Баланс: " + answer);
                    }
                    else
                    {
                        ((BackgroundWorker)sender).ReportProgress(100, "Сервер не отвечает. Операция отменена.");
                        return;
                    }
                }
            }
            catch (Exception exc)
            {
                ((BackgroundWorker)sender).ReportProgress(100, "Критическая ошибка запроса: " + exc.Message);
                e.Cancel = true;
                return;
            }

            // Each keyword is dequeued once and its pages requested in order; foundcount totals
            // URLs across all of them for the final per-keyword log line.
            for (int queue = 0; queue < queuesize; queue++)
            {
                int progress = Convert.ToInt32((((double)(queue)) / queuesize) * 100);
                int foundcount = 0;
                string query = keywords.Dequeue();
                ((BackgroundWorker)sender).ReportProgress(progress, "Обработка запроса: " + query);
                e.Cancel = true;

                if (((BackgroundWorker)sender).CancellationPending == true)
                {
                    ((BackgroundWorker)sender).ReportProgress(100, "Операция отменена пользователем.");
                    e.Cancel = true;
                    break;
                }

                for (var page = 0; page < minpages; page++)
                {

                    int getresult = 0;

                    // Page numbers start at 0; the third yandex page for "red shoes" ends with
                    // query=red+shoes&page=2.
                    string sendquery = urlxmlriver + HttpUtility.UrlEncode(query) + "&page=" + page;

                    if (SearchSystem == "yandex")
                    {
                        ((BackgroundWorker)sender).ReportProgress(progress, "Обработка страницы №" + (page + 1));
                    }

                    do
                    {

                        try
                        {
                            // getresult counts retries and is checked before each request, so a
                            // page is requested at most four times (getresult 0 to 3) before
                            // moving on. It is set to 1000 to leave this loop and, through the
                            // check after it, skip the keyword's remaining pages.
                            if (getresult > 3)
                            {
                                ((BackgroundWorker)sender).ReportProgress(progress, "3 раза на сервер не ответил, переходим к следующему запросу");

                                break;
                            }

                            if (getresult > 0)
                            {
                                ((BackgroundWorker)sender).ReportProgress(progress, "Повторное подключение к серверу №" + getresult);
                            }

                            using (var response = client.GetAsync(sendquery).GetAwaiter().GetResult())
                            {

                                // Once a response arrives, a pending cancellation ends the whole
                                // run.
                                if (((BackgroundWorker)sender).CancellationPending == true)
                                {
                                    ((BackgroundWorker)sender).ReportProgress(100, "Операция отменена пользователем.");
                                    e.Cancel = true;
                                    return;
                                }

                                if (response != null && response.Content != null && response.IsSuccessStatusCode)
                                {
                                    // Получаем XML
                                    string XML = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();


                                    // Перебор на ошибки
                                    var match = rgxxmlerror.Match(XML);
                                    // A response with an error element is handled by its code: 2
                                    // and 15 are logged (15 only on the first page) and end this
                                    // keyword's pages; 110, 111 and 500 wait 5 seconds and retry
                                    // the same page; any other code ends the run.
                                    if (match.Success)
                                    {
                                        // На всякий пожарный обработка ошибки в строковую переменную
                                        string ercode = match.Groups[1].Value;
                                        string trmsg = match.Groups[2].Value;

                                        if (ercode == "2")
                                        {
                                            ((BackgroundWorker)sender).ReportProgress(progress, trmsg);
                                            getresult = 1000;
                                        }
                                        else if (ercode == "15")
                                        {
                                            if (page == 0) { ((BackgroundWorker)sender).ReportProgress(progress, trmsg); }
                                            getresult = 1000;
                                        }
                                        else if (ercode == "110" || ercode == "111" || ercode == "500")
                                        {
                                            ((BackgroundWorker)sender).ReportProgress(progress, trmsg);
                                            ((BackgroundWorker)sender).ReportProgress(progress, "Ожидаем 5 секунд и повторяем запрос");
                                            Thread.Sleep(5000);
                                            getresult++;
                                            // continue jumps to the while (true) test, so the loop
                                            // starts over with the higher getresult and rechecks
                                            // the retry limit.
                                            continue;
                                        }
                                        else
                                        {
                                            ((BackgroundWorker)sender).ReportProgress(100, "Ошибка сервер №" + match.Groups[1].Value + ": " + match.Groups[2].Value + ". Операция отменена.");
                                            e.Cancel = true;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Without an error element every url match is taken, with
                                        // only &amp; turned back into &; nothing is validated or
                                        // de-duplicated here, so repeats across pages and keywords
                                        // stay in newurls and are merged only when displayed.
                                        Match urlMatcher = rgxxmlurl.Match(XML);
                                        while (urlMatcher.Success)
                                        {
                                            // newurls and logurls are shared with the UI thread,
                                            // which reads them in worker_ProgressChanged and the
                                            // menu handlers, so the adds are made on that thread.
                                            this.Dispatcher.Invoke(() =>
                                            {
                                                this.newurls.Add(urlMatcher.Groups[1].Value.Replace("&amp;", "&"));
                                                this.logurls.Add(new Sqlite.UrlLog() { Url = urlMatcher.Groups[1].Value.Replace("&amp;", "&"), Keyword = query, SearchSystem = SearchSystem });
                                            });
                                            urlMatcher = urlMatcher.NextMatch();
                                            foundcount++;
                                        }
                                    }
                                }
                                else
                                {
                                    ((BackgroundWorker)sender).ReportProgress(100, "Сервер не отвечает. Операция отменена.");
                                    // A non-success HTTP status ends the whole run, whereas an
                                    // exception only moves on to the next keyword.
                                    e.Cancel = true;
                                    return;
                                }

                                // A handled response, whether URLs or a logged error code, leaves
                                // the retry loop after one pass.
                                break;
                            }
                        }
                        catch (Exception exc)
                        {
                            ((BackgroundWorker)sender).ReportProgress(100, "Критическая ошибка сервера: " + exc.Message);
                            // Any exception, including the client's 30 second timeout, abandons
                            // the keyword's remaining pages and moves on; the 100 percent report
                            // only sets the bar until the next message.
                            getresult = 1000;
                            break;
                        }
                    }
                    while (true);
                    // Carries the abandon signal out of the page loop.
                    if (getresult > 3)
                    {
                        break;
                    }
                }

                // Checked again after the pages, so a stop requested during the last request takes
                // effect before the next keyword.
                if (((BackgroundWorker)sender).CancellationPending == true)
                {
                    ((BackgroundWorker)sender).ReportProgress(100, "Операция отменена пользователем.");
                    e.Cancel = true;
                    break;
                }

                ((BackgroundWorker)sender).ReportProgress(progress, "Найдено URL: " + foundcount);
            }
            e.Result = resetcoint;
        }

        /// <summary>
        /// Runs on the UI thread. Every message with text also rebuilds the shown list from
        /// distinct newurls passed through Sqlite.CheckUrlList, so results appear while the run
        /// continues and the view reflects everything collected so far, without filters.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.XmlriverProgress.Value = e.ProgressPercentage;
            if (e.UserState != null)
            {
                this.AddLogs((string)e.UserState);

                this.OutListUrls.ItemsSource = null;
                this.OutListUrls.ItemsSource = Sqlite.CheckUrlList(newurls.Distinct().ToList());
                this.StatuBar.Text = Sqlite.UpdateStatusBar(this.OutListUrls.Items.Count.ToString(), this.OutListUrls.SelectedItems.Count.ToString());
            }
        }

        /// <summary>
        /// Runs however the worker ended; it re-enables the start button a stop request disabled
        /// and, when rows exist, enables filters and shows the search-log menu item.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.XmlriverProgress.Value = 100;
            this.XmlriverStart.Content = "Запустить сбор данных";
            this.XmlriverStart.IsEnabled = true;
            // An exception outside the request handlers (e.g. a malformed proxy address) ends the
            // run here, so it is logged rather than passed over.
            if (e.Error != null)
            {
                this.AddLogs("Критическая ошибка: " + e.Error.Message);
            }
            this.AddLogs("Работа завершена.");
            if (this.OutListUrls.Items.Count > 0)
            {
                this.FiltersBox.IsEnabled = true;
                this.LVMenuItemSearchUrl.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Shows only the keyword box for the selected engine; any other value hides both.
        /// </summary>
        private void XmlriverSearchSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.XmlriverKeywordsGoogle.Visibility = Visibility.Collapsed;
            this.XmlriverKeywordsYandex.Visibility = Visibility.Collapsed;
            switch (this.XmlriverSearchSystem.SelectedValue as string)
            {
                case "google":
                    this.XmlriverKeywordsGoogle.Visibility = Visibility.Visible;
                    break;
                case "yandex":
                    this.XmlriverKeywordsYandex.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Opens the service's account page by passing its address to explorer, which hands it to
        /// the default browser.
        /// </summary>
        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("explorer", "https://xmlriver.com/account/");
        }

        /// <summary>
        /// After confirmation clears newurls and the view; logurls keeps its entries, so the log
        /// data is still there for OpenUrlLog.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            MessageBoxResult delurl = MessageBox.Show("Вы уверены, что хотите очистить текущий список?", this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel);
            if (delurl != MessageBoxResult.Yes)
            {
                return;
            }
            this.newurls.Clear();
            this.OutListUrls.ItemsSource = null;
            this.FiltersBox.IsEnabled = false;
            this.LVMenuItemSearchUrl.Visibility = Visibility.Collapsed;
        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            this.ReportToClipboard(false);
        }

        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            this.ReportToClipboard(true);
        }

        /// <summary>
        /// Each filter box is editable only while its checkbox is on; Button_Click_2 also ignores a
        /// box whose checkbox is off.
        /// </summary>
        private void FilterIncludeCheck_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterInclude.IsEnabled = true;
        }

        private void FilterExcludeCheck_Checked(object sender, RoutedEventArgs e)
        {
            this.FilterExclude.IsEnabled = true;
        }

        private void FilterIncludeCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterInclude.IsEnabled = false;
        }

        private void FilterExcludeCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            this.FilterExclude.IsEnabled = false;
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            this.OpenUrlLog();
        }

        /// <summary>
        /// Opens the log window modally with all collected log entries; surl, when given, is passed
        /// along with them.
        /// </summary>
        private void OpenUrlLog(string surl = "")
        {
            ImporUrlLog importUrlLog = new ImporUrlLog(this.logurls, surl);
            importUrlLog.ShowDialog();
        }

        /// <summary>
        /// Uses the first selected row and does nothing when no log entries exist or nothing is
        /// selected.
        /// </summary>
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            if (this.logurls.Count > 0 && this.OutListUrls.SelectedItems.Count > 0)
            {
                string url = this.OutListUrls.SelectedItems[0].ToString();
                this.OpenUrlLog(url);
            }
        }
    }
}
