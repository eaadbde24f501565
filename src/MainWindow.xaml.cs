/*
 * Runs the main window of the program. The constructor checks the license, the WebView2 runtime
 * and the settings file, then loads settings and categories and builds the view model.
 * Window_Loaded restores the saved category and project, and only then sets selectlist so that
 * user changes start being saved. Menu handlers open, create or copy .asp projects and .asd site
 * bases in fixed folders, store the chosen file name with Sqlite.SetSetting and call
 * Sqlite.ReloadMainWindow. CheckProjectSettings turns project fields into the mail button state
 * and the category-selection scripts kept in Sqlite, then reselects the tab so it uses them. Mail
 * checks run on a BackgroundWorker, once or from CMtimer, and report through the m_toolTip popup.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

#nullable disable
namespace GetManySubmits
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays false until Window_Loaded has restored the saved category. Until then, selection
        /// changes raised while the list is filled or preset are not written to settings and do not
        /// reload URLs.
        /// </summary>
        private bool selectlist = false;
        /// <summary>
        /// Two-tick switch for m_toolTipClosingTimer. A finished mail check resets it to false, the
        /// first tick sets it true, and the next tick closes the popup and stops the timer.
        /// </summary>
        private bool tooltip_timerFlag = false; 
        /// <summary>
        /// True while CMtimer drives automatic mail checks. ButtonMail_Click reads it to toggle
        /// between starting and stopping, and a failed check clears it.
        /// </summary>
        private bool CMmail_timerFlag = false;
        /// <summary>
        /// Calls CheckMail at the mail_check_time interval, in seconds. Only ButtonMail_Click
        /// starts it; ButtonMail_Click and the error path of Worker_RunWorkerCompleted stop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer CMtimer = new System.Windows.Threading.DispatcherTimer();
        private System.Windows.Threading.DispatcherTimer m_toolTipClosingTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Runs Pop3Mail.DownloadNewMessages off the UI thread. Its IsBusy flag is what keeps
        /// CheckMail from starting a second download while one is still running.
        /// </summary>
        private System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// Maps category id to display name as returned by Sqlite.GetCategors. It is the combo box
        /// source, showing Value and using Key as SelectedValue, and Window_Loaded uses it to
        /// validate the stored default category.
        /// </summary>
        private readonly Dictionary<int, string> category_list = new Dictionary<int, string>();
        /// <summary>
        /// Static, so it can be reached without this window. It starts as a model built with false
        /// and is replaced by one built with true in the constructor and on every category change.
        /// </summary>
        internal static MainWindowViewModel DataContextX = new MainWindowViewModel(false);
        public MainWindow()
        {
            // Registers code-page encodings, which .NET 8 does not provide by default. It comes
            // first so that any later decoding of legacy code pages finds them.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            InitializeComponent();
            Sqlite.Check_license();
            // Устаноалена ли Webview2 Runtime.
            try { CoreWebView2Environment.GetAvailableBrowserVersionString(); }
            catch
            {
                // GetAvailableBrowserVersionString throws when no WebView2 Runtime is installed.
                // That exception lands here, and the user is told to run the runtime installer.
                System.Windows.MessageBox.Show("Браузерная система Webview2 Runtime не установлена.\n\nЗапустите установку MicrosoftEdgeWebview2Setup.exe.", "Ошибка Webview2 Runtime", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Shutdown only queues the exit and lets the constructor go on, so the return is
                // needed to skip the rest of startup.
                System.Windows.Application.Current.Shutdown();
                return;
            }
            // A false result from Sqlite.CheckFileSettings ends startup the same way, before any
            // setting is read.
            if (!Sqlite.CheckFileSettings())
            {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // Order matters: GlobalSettings must be loaded before the counts, tags and categories
            // below, and before the "filters" check reads it.
            Sqlite.GetSetting();
             Sqlite.CheckCountSettings();
            Sqlite.UpdateTagsList();
            // Categories are read only here, because the field is readonly and assigned in the
            // constructor. Changes to categories in the base appear only in a new window instance.
            category_list = Sqlite.GetCategors(true, true, false);

            CategoryList.ItemsSource = category_list;
            if (Sqlite.GlobalSettings["filters"] == "1")
                Sqlite.UpdateGlobalFilters();

            // Replaces the static model built with false by one built with true, now that settings
            // and categories are loaded, and binds it as DataContext.
            DataContextX = new MainWindowViewModel(true);

            DataContext = DataContextX;   
            
            
            // Progress reporting is switched on, but the ProgressChanged handler below is empty.
            // Only completion drives the UI.
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            CMtimer.Tick += CheckMail_Tick;
            m_toolTipClosingTimer.Tick += ToolTipClosingCallBack;

            // Инициализация dropzone.
            if (!System.IO.Directory.Exists("dropfiles")) System.IO.Directory.CreateDirectory("dropfiles");
        }

        /// <summary>
        /// Restores the saved default category, then loads project settings and the URL list for
        /// that category. It applies the project-dependent UI and sets selectlist last, so user
        /// selections are saved only after this point.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string category_index = Sqlite.GlobalSettings["default_category_id"];
            // An empty stored id is treated as -1, the same id used as the fallback category
            // below.
            if (category_index == "")
                category_index = "-1";
            int category_id = Convert.ToInt32(category_index);
            if (category_index != "-1")
            {
                // Setting SelectedValue raises SelectionChanged, but selectlist is still false
                // here, so that handler does nothing.
                CategoryList.SelectedValue = category_index;
                string category_name;
                // Falls back to -1 when the stored id is missing from category_list or its name no
                // longer equals default_category_name. Example: stored id 5 with name "News",
                // while the base now has id 5 named "Sport", so both settings are rewritten to -1
                // and the name that category_list holds for -1.
                if (!category_list.TryGetValue(category_id, out category_name) || category_name != Sqlite.GlobalSettings["default_category_name"])
                {
                    category_index = "-1";
                    category_id = Convert.ToInt32(category_index);
                    CategoryList.SelectedValue = category_index;
                    Sqlite.SetSetting("default_category_id", category_index);
                    Sqlite.SetSetting("default_category_name", category_list[category_id]);
                }
            }

            // Project settings must be loaded before CheckProjectSettings reads keys such as
            // pop3_server, catlist and stopwords.
            Sqlite.GetProjectSettings();
            // Uses category_id after any reset, so the URL list matches what the combo box shows.
            Sqlite.GetUrls(category_id);

            // Проверка настроек проекта
            CheckProjectSettings();

            if (Sqlite.GlobalSettings["submit_addglobal"] == "1")
                Sqlite.UpdateGlobalSmartDB();

            Sqlite.dropfiles_count = Sqlite.CountTableProject("dropfiles2");

            // From here on, category changes by the user are persisted and reload the URL list.
            selectlist = true;
            Title = Sqlite.UpdateTitle(true);
            BrowserTabControl.SelectedIndex = 0;

        }

        /// <summary>
        /// The cast works because ItemsSource is a Dictionary&lt;int, string&gt;, whose items are
        /// KeyValuePair&lt;int, string&gt;. Example: choosing {7, "Catalogs"} stores "Catalogs" and
        /// "7", loads URLs for 7, rebuilds the model and returns to the first tab.
        /// </summary>
        private void CategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectlist)
            {
                KeyValuePair<int, string> item = (KeyValuePair<int, string>)CategoryList.SelectedItem;
                Sqlite.SetSetting("default_category_name", item.Value);
                Sqlite.SetSetting("default_category_id", Convert.ToString(item.Key));
                Sqlite.GetUrls(item.Key);

                // A new model instance is built after GetUrls and replaces the old one for every
                // binding in the window.
                DataContextX = new MainWindowViewModel(true);

                DataContext = DataContextX;
                BrowserTabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only a file directly inside the db folder is accepted, because the "db" setting stores
        /// just SafeFileName, the name without its path. The folder check is an exact string
        /// comparison, so picking a file from db\sub is rejected.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // открыть базу данных
            string folder = Sqlite.CurrentDirector + "\\db";
            OpenFileDialog od = new OpenFileDialog();
            od.Filter = "База сайтов GetManySubmits (*.asd)|*.asd";
            od.InitialDirectory = folder;
            if (od.ShowDialog() == true)
            {
                if (Path.GetDirectoryName(od.FileName) != folder)
                {
                    System.Windows.MessageBox.Show("Базы сайтов можно открывать только из папки:\n" + folder, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Sqlite.SetSetting("db", od.SafeFileName);
                Sqlite.ReloadMainWindow();
            }
        }

        /// <summary>
        /// default.asd is refused here because MenuItem_Click_10 copies it as the template for
        /// every new base, so it must stay unchanged.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Настроить базу данных
            if (Sqlite.GlobalSettings["db"] == "default.asd")
            {
                System.Windows.MessageBox.Show("Запрещено использовать стандартную базу сайтов. Создайте новую базу сайтов для работы с программой.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (new dbedit().ShowDialog() == true)
            {
                Sqlite.ReloadMainWindow();
            }
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // Импортировать сайты из файла
            if (new ImportUrl().ShowDialog() == true)
            {
                Sqlite.ReloadMainWindow();
            }
        }

        /// <summary>
        /// Exports every site of the current base through Sqlite.WriteFile. Both lists are filled
        /// before asking, with capacity preset to the row count. Yes writes host names only, No
        /// writes the full urlreg values, and Cancel or closing the box writes nothing.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Sqlite.DBData> dbresults = new ObservableCollection<Sqlite.DBData>(Sqlite.GetDBAll("", -1, false, 0, false, "0", null));
            List<string> urllist = new List<string>(dbresults.Count);
            List<string> hostlist = new List<string>(dbresults.Count);
            foreach (Sqlite.DBData item in dbresults)
            {
                urllist.Add(item.urlreg);
                hostlist.Add(item.host);
            }
            MessageBoxResult dialogResult = System.Windows.MessageBox.Show("Сохранять только домены?", "Сохранение всех URL в txt файл", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            switch (dialogResult)
            {
                case MessageBoxResult.Yes:
                    Sqlite.WriteFile(hostlist, "Список сайтов");
                    break;
                case MessageBoxResult.No:
                    Sqlite.WriteFile(urllist, "Список сайтов");
                    break;
                case MessageBoxResult.Cancel:
                    return;
            }
        }

        /// <summary>
        /// Applies the same folder rule as for bases, here for .asp files in the projects folder.
        /// RestoreDirectory puts the process current directory back after the dialog, which matters
        /// because "dropfiles" is addressed by a relative path.
        /// </summary>
        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            // открыть проект
            string folder = Sqlite.CurrentDirector + "\\projects";
            OpenFileDialog od = new OpenFileDialog();
            od.Filter = "Проект (*.asp)|*.asp";
            od.InitialDirectory = folder;
            od.RestoreDirectory = true;
            if (od.ShowDialog() == true)
            {
                if (Path.GetDirectoryName(od.FileName) != folder)
                {
                    System.Windows.MessageBox.Show("Проекты можно открывать только из папки:\n" + folder, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                Sqlite.SetSetting("project", od.SafeFileName);
                Sqlite.ReloadMainWindow();
            }
        }

        /// <summary>
        /// Runs after project settings are loaded, both from Window_Loaded and after the project
        /// dialog closes without a reload. It derives the mail control state and the selection
        /// scripts from ProjectSettings, clears the dropzone, then reselects the current tab.
        /// </summary>
        private void CheckProjectSettings()
        {
            // проверка настроек почты
            ButtonMail.IsEnabled = true;
            // Controls are first reset to enabled with black text, so that a project which now has
            // mail data undoes a disabled state left by an earlier project.
            ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            MailMenuEN.IsEnabled = true;
            MailMenuEN.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            MailMenuEN.ToolTip = null;

            string mailserver, mailport;
            // Both pop3_server and pop3_port must exist and be non-empty. If either fails, the
            // mail button and menu item are disabled and greyed, and both the popup and the menu
            // tooltip carry the reason.
            if (!Sqlite.ProjectSettings.TryGetValue("pop3_server", out mailserver) || mailserver.Length == 0
               || !Sqlite.ProjectSettings.TryGetValue("pop3_port", out mailport) || mailport.Length == 0)
            {
                ButtonMail.IsEnabled = false;
                ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CCCCCC"));
                m_toolTip.PlacementTarget = ButtonMail;
                m_toolTipText.Text = "В проекте не заполненны данные для проверки почты.";
                MailMenuEN.IsEnabled = false;
                MailMenuEN.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CCCCCC"));
                MailMenuEN.ToolTip = "В проекте не заполненны данные для проверки почты.";
            }

            // Создаём javascript функцию для выбора.
            Sqlite.dropfiles_count = Sqlite.CountTableProject("dropfiles2");
            // Both scripts are cleared first, so they stay empty when the project has neither
            // catlist2 nor catlist.
            Sqlite.JSforCatlist = "";
            Sqlite.JSforCatlistFrame = "";
            if (Sqlite.ProjectSettings["catlist2"].Length > 0 || Sqlite.ProjectSettings["catlist"].Length > 0)
            {
                string    stopwords = "";
                // The stop-word test is added only when stopwords is set. It is ANDed onto both
                // the exact test and the pattern test, so an option containing a stop word is
                // never selected.
                if (Sqlite.ProjectSettings["stopwords"].Length > 0)
                    stopwords = "&& options[y].textContent.search(stopwords)==-1";
                string elseJSif = "";
                if (Sqlite.ProjectSettings["catlist"].Length > 0) elseJSif = "else { if (options[y].textContent.search(catlist) != -1 " + stopwords + ") { options[y].selected = true; } }";
                // For every select on the page, each option's lowercased text is checked against
                // the comma list catlist2. An exact match selects it and stops scanning that
                // select. Otherwise, text matching any catlist word, with commas turned into regex
                // alternation, is selected without stopping. Example: catlist2 "Business,News",
                // catlist "auto,car", stopwords "rent": "News" is selected exactly, "Auto repair"
                // by pattern, and "Car rental" not at all.
                Sqlite.JSforCatlist = "function takes () {let catlist2='" + System.Web.HttpUtility.JavaScriptStringEncode(Sqlite.ProjectSettings["catlist2"])
                        + "'.toLowerCase().split(',');let catlist2_count=catlist2.length;let catlist=/(" + Sqlite.ProjectSettings["catlist"].Replace(",", "|") + ")/ig;let stopwords=/("
                        + Sqlite.ProjectSettings["stopwords"].Replace(",", "|") + ")/ig;let iptext = document.querySelectorAll('select'); for (i = 0; i < iptext.length; ++i) { let options=iptext[i].getElementsByTagName('option');  for (y=0;y < options.length; y++) { if ((catlist2_count>0&&catlist2.includes(options[y].textContent.toLowerCase())) "
                        + stopwords + ") {options[y].selected = true; break; } " + elseJSif + "  } } };takes ();";
                // Same matching, but run on the select elements in each iframe's document body.
                // Browsers allow reading contentWindow.document only for same-origin frames.
                Sqlite.JSforCatlistFrame = "function takes () {let catlist2='" + System.Web.HttpUtility.JavaScriptStringEncode(Sqlite.ProjectSettings["catlist2"])
                        + "'.toLowerCase().split(',');let catlist2_count=catlist2.length;let catlist=/(" + Sqlite.ProjectSettings["catlist"].Replace(",", "|") + ")/ig;let stopwords=/("
                        + Sqlite.ProjectSettings["stopwords"].Replace(",", "|") + ")/ig;document.querySelectorAll('iframe').forEach( item => {let iptext = item.contentWindow.document.body.querySelectorAll('select'); for (i = 0; i < iptext.length; ++i) { let options=iptext[i].getElementsByTagName('option');  for (y=0;y < options.length; y++) { if ((catlist2_count>0&&catlist2.includes(options[y].textContent.toLowerCase())) "
                        + stopwords + ") {options[y].selected = true; break; } " + elseJSif + "  } }}); };takes ();";
            }

            // Инициализация dropzone (если уже есть файлы, то очистить).
            if (Sqlite.dropfiles_count > 0 && System.IO.Directory.Exists("dropfiles")) {
                // Leftover files in dropfiles are deleted when the project has dropfiles2 rows.
                // Deletion errors, such as a locked file, are swallowed so loading continues.
                try { System.IO.Directory.GetFiles("dropfiles").ToList().ForEach(System.IO.File.Delete); }
                catch { }
            }

            // Освежить вкладки с изменёнными настройками.
            CallTabTask();
        }

        /// <summary>
        /// default.asp is refused because MenuItem_Click_7 copies it as the template for new
        /// projects.
        /// </summary>
        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            // Настроить проект
            if (Sqlite.GlobalSettings["project"] == "default.asp")
            {
                System.Windows.MessageBox.Show("Запрещено использовать стандартный проект. Создайте новый проект для работы с программой.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A true result rebuilds everything. Otherwise project settings are still re-read, and
            // the mail state, scripts and title are refreshed in place without a reload.
            if (new Projectedit().ShowDialog() == true) Sqlite.ReloadMainWindow();
            else
            {
                //Обновление переменных
                Sqlite.GetProjectSettings();
                CheckProjectSettings();

                Title = Sqlite.UpdateTitle(true);
            }
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            // Настройки программы
            if (new Settings().ShowDialog() == true)
            {
                Sqlite.ReloadMainWindow();
            }
        }

        /// <summary>
        /// Creates a project by copying projects/default.asp under the entered name. The template
        /// must exist, and an existing name is refused, so no project is overwritten.
        /// </summary>
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            // Новый проект
            if (!System.IO.File.Exists(Sqlite.CurrentDirector + "/projects/default.asp")) {
                System.Windows.MessageBox.Show("Не возможно создать новый проект. Файл projects/default.asp не найден.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            newname wb = new newname("", "Введите название нового проекта");
            bool? result = wb.ShowDialog();
            if (result == true)
            {
                // The typed name is used as is plus ".asp"; for example, "shop" becomes
                // projects/shop.asp.
                string filename = wb.filename.Text + ".asp";
                string filename_full = Sqlite.CurrentDirector + "/projects/" + filename;
                if (System.IO.File.Exists(filename_full))
                {
                    System.Windows.MessageBox.Show("Проект с таким названием уже существует!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                System.IO.File.Copy(Sqlite.CurrentDirector + "/projects/default.asp", filename_full);
                Sqlite.SetSetting("project", filename);
                Sqlite.ReloadMainWindow();
            }
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
            // Черный список
            new blacklist().ShowDialog();
        }

        private void iqlist(object sender, RoutedEventArgs e)
        {
            // список IQ
            new iqlist().ShowDialog();
        }

        private void filters(object sender, RoutedEventArgs e)
        {
            // After the filters dialog closes, global filters are reloaded only when enabled, and
            // the current tab is reselected to pick them up.
            new filters().ShowDialog();
            if (Sqlite.GlobalSettings["filters"] == "1")
                Sqlite.UpdateGlobalFilters();
            CallTabTask();
        }

        private void BrowserTabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Управление вкладками
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            string keys = key.ToString();
            // With no modifier held, ModifierKeys prints "None", so both checks leave a bare key
            // as just its name.
            if (Keyboard.Modifiers.ToString() != "")
                if (Keyboard.Modifiers.ToString() != "None")
                    keys = Keyboard.Modifiers.ToString().Replace(", ", " + ") + " + " + keys;
            if (keys == Sqlite.GlobalSettings["hotkey_nexttab"])
            {
                // Marking the key handled keeps the tab control and its content from also reacting
                // to the hotkey.
                e.Handled = true;
                int index = BrowserTabControl.SelectedIndex + 1;
                // Wraps around at the end. With 5 tabs and index 4 selected, next gives 5, which
                // becomes 0; previous from 0 goes to 4.
                if (index >= BrowserTabControl.Items.Count) index = 0;
                BrowserTabControl.SelectedIndex = index;
                return;
            }
            if (keys == Sqlite.GlobalSettings["hotkey_prevtab"])
            {
                e.Handled = true;
                int index = BrowserTabControl.SelectedIndex - 1;
                if (index < 0) index = BrowserTabControl.Items.Count - 1;
                BrowserTabControl.SelectedIndex = index;
                return;
            }
        }

        /// <summary>
        /// The dialog is preset with the current project setting. The copy is refused if the target
        /// name exists.
        /// </summary>
        private void MenuItem_Click_9(object sender, RoutedEventArgs e)
        {
            // Сохранить проект как...
            newname wb = new newname(Path.GetFileNameWithoutExtension(Sqlite.GlobalSettings["project"]), "Сохранить проект как...");
            bool? result = wb.ShowDialog();
            if (result == true)
            {
                string filename = wb.filename.Text + ".asp";
                string filename_full = Sqlite.CurrentDirector + "/projects/" + filename;
                if (System.IO.File.Exists(filename_full))
                {
                    System.Windows.MessageBox.Show("Проект с таким названием уже существует!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Copies the project file together with its SQLite -shm and -wal side files when
                // present, so changes still held in the write-ahead log go along with the copy.
                System.IO.File.Copy(Sqlite.CurrentDirectorProject, filename_full);
                string shm = Sqlite.CurrentDirectorProject + "-shm";
                if (System.IO.File.Exists(shm)) System.IO.File.Copy(shm, filename_full + "-shm");
                string wal = Sqlite.CurrentDirectorProject + "-wal";
                if (System.IO.File.Exists(wal)) System.IO.File.Copy(wal, filename_full + "-wal");
                Sqlite.SetSetting("project", filename);
                Sqlite.ReloadMainWindow();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Window_Size();
        }

        private void Window_Size()
        {
            // размер окна программы.

            WindowState = WindowState.Normal; // обход бага на вдовс 7
            // Values "2" to "4" pin the window to the full work-area height and half its width
            // plus 14; "1" maximizes, and other values keep the XAML size. Example for a 1920x1040
            // work area: height 1046 and width 974, with Left 473 for "2" (centred), -7 for "3"
            // (left half) and 953 for "4" (right half).
            if (long.Parse(Sqlite.GlobalSettings["window_size"]) > 1)
            {
                Top = System.Windows.SystemParameters.WorkArea.Top;
                Height = System.Windows.SystemParameters.WorkArea.Height+6;
                Width = System.Windows.SystemParameters.WorkArea.Width / 2 + 14;
            }
            var size_windows = Sqlite.GlobalSettings["window_size"];
            switch (size_windows)
            {
                case "1":
                    WindowState = WindowState.Maximized;
                    break;
                case "2":
                    Left = System.Windows.SystemParameters.WorkArea.Width / 4 - 7;
                    break;
                case "3":
                    Left = -7;
                    break;
                case "4":
                    Left = System.Windows.SystemParameters.WorkArea.Width / 2-7;
                    break;
            }
        }

        /// <summary>
        /// Creates a base by copying db/default.asd, with the same existence and name checks as a
        /// new project.
        /// </summary>
        private void MenuItem_Click_10(object sender, RoutedEventArgs e)
        {
            // создать новую базу данных
            if (!System.IO.File.Exists(Sqlite.CurrentDirector + "/db/default.asd"))
            {
                System.Windows.MessageBox.Show("Не возможно создать новую базу сайтов. Файл db/default.asd не найден.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            newname wb = new newname("", "Введите название новой базы");
            bool? result = wb.ShowDialog();
            string filename = wb.filename.Text + ".asd";
            string filename_full = Sqlite.CurrentDirector + "/db/" + filename;
            if (result == true)
            {
                if (System.IO.File.Exists(filename_full))
                {
                    System.Windows.MessageBox.Show("База сайтов с таким названием уже существует!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                System.IO.File.Copy(Sqlite.CurrentDirector + "/db/default.asd", filename_full);
                Sqlite.SetSetting("db", filename);
                Sqlite.ReloadMainWindow();
            }
        }

        private void MenuItem_Click_11(object sender, RoutedEventArgs e)
        {
            // сохранить базу данных как...
            newname wb = new newname(Path.GetFileNameWithoutExtension(Sqlite.GlobalSettings["db"]), "Сохранить базу сайтов как...");
            bool? result = wb.ShowDialog();
            if (result == true)
            {
                string filename = wb.filename.Text + ".asd";
                string filename_full = Sqlite.CurrentDirector + "/db/" + filename;
                if (System.IO.File.Exists(filename_full))
                {
                    System.Windows.MessageBox.Show("База сайтов с таким названием уже существует!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                System.IO.File.Copy(Sqlite.CurrentDirectorDb, filename_full);
                Sqlite.SetSetting("db", filename);
                Sqlite.ReloadMainWindow();
            }
        }

        private void MenuItem_Click_12(object sender, RoutedEventArgs e)
        {
            // О программе
            new version().ShowDialog();
        }

        private void MenuItem_Click_13(object sender, RoutedEventArgs e)
        {
            // Справка на сайте
            System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = "https://docs-site.example/getmanysubmits-manual.html", UseShellExecute = true });
        }

        private void CheckMail_Tick(object sender, EventArgs e)
        {
            CheckMail();
        }

        // Проверка почты
        private void CheckMail()
        {
            // Returns at once while a download is running. If Pop3Mail.activation is still true,
            // no new check starts and the popup shows progress as finished_urls of ok_urls.Count
            // instead.
            if (worker.IsBusy == true)
                return;
            m_toolTip.PlacementTarget = ButtonMail;
            ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00a4ef"));
            m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
            if (!Pop3Mail.activation)
            {
                m_toolTipText.Text = "Идёт проверка почты";
                worker.RunWorkerAsync();
            } else
            {
                m_toolTipText.Text = "Ещё идёт активация ссылок " + Pop3Mail.finished_urls + " из " + Pop3Mail.ok_urls.Count;
            }
            m_toolTip.IsOpen = true;  
            // StaysOpen keeps the popup up until the closing timer, a click on it, leaving the
            // hover area or deactivation closes it.
            m_toolTip.StaysOpen = true;
        }

        private void ButtonMail_Click(object sender, RoutedEventArgs e)
        {
            m_toolTip.PlacementTarget = ButtonMail;
            // Types "1" and "3" toggle automatic checks. The first check then comes one interval
            // after starting, not at once; for example, "300" means every 5 minutes. Any other
            // type stops a running timer and checks once.
            if (Sqlite.GlobalSettings["mail_check_type"] == "1" || Sqlite.GlobalSettings["mail_check_type"] == "3")
            {
                if (!CMmail_timerFlag)
                {
                    m_toolTipText.Text = "Запуск автоматической проверки почты каждые: " 
                                       + Sqlite.GlobalSettings["mail_check_time"] + " сек.";
                    ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00579a"));
                    m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
                    CMtimer.Interval = TimeSpan.FromSeconds(Convert.ToInt32(Sqlite.GlobalSettings["mail_check_time"]));
                    CMtimer.Start();
                    CMmail_timerFlag = true;
                }
                else
                {
                    CMtimer.Stop();
                    m_toolTipText.Text = "Автоматическая проверка почты отключена";
                    ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
                    CMmail_timerFlag = false;
                }
                m_toolTip.IsOpen = true;
            } else
            {
                CMtimer.Stop(); // Остановить авто проверку, если она была запущенна
                CheckMail();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it only downloads. All UI updates wait for
        /// Worker_RunWorkerCompleted on the UI thread.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Pop3Mail.DownloadNewMessages();
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the popup and arms the closing timer, which needs two 5-second ticks, so about 10
        /// seconds. It then reads Pop3Mail results: count_url of -1 means failure, above 0 lists
        /// the links, and 0 means none. On failure the popup closes and automatic checks stop for
        /// types "1" and "3".
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            m_toolTip.IsOpen = true;
            tooltip_timerFlag = false;
            m_toolTipClosingTimer.Interval = TimeSpan.FromSeconds(5);
            m_toolTipClosingTimer.Start();

            if (Pop3Mail.count_url == -1)
            {
                ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFf25022"));
                m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
                m_toolTipText.Text = "Произошла ошибка при проверки почты";
                m_toolTip.IsOpen = false;
                if (Sqlite.GlobalSettings["mail_check_type"] == "1" || Sqlite.GlobalSettings["mail_check_type"] == "3")
                {
                    CMtimer.Stop();
                    CMmail_timerFlag = false;
                }
                return;
            }

            string toolTipText = "Новых писем: " + Pop3Mail.newmail + " шт.\r\n";
            
            if (Pop3Mail.count_url > 0)
            {
                string txttext = "Отправлено ссылок на активацию: ";
                // Type "4" changes only the wording: links are queued for live activation rather
                // than reported as sent.
                if (Sqlite.GlobalSettings["mail_check_type"] == "4") txttext = "Добавлено ссылок для живой активации: ";
                m_toolTipText.Text = toolTipText + txttext + Pop3Mail.count_url + " шт.\r\n";
                foreach (string item in Pop3Mail.ok_urls)
                {
                    m_toolTipText.Text += "\r\n";
                    // Long links are cut for display; for example, a 75-character link shows its
                    // first 60 characters plus "...".
                    if (item.Length > 60) { m_toolTipText.Text += item.Substring(0, 60) + "..."; }
                    else m_toolTipText.Text += item;
                }
                ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7fba00"));
                m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
            } else
            {
                m_toolTipText.Text = toolTipText + "Нет ссылок для активации.";
                ButtonMail.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFB900"));
                m_toolTipBorder.BorderBrush = ButtonMail.Foreground;
            }
            // Reselects the tab so the page reflects the new mail results.
            CallTabTask();
        }

        private void CallTabTask()
        {
            // Функция освежения страниц с новыми настройками
            int index = BrowserTabControl.SelectedIndex;
            // Clearing and restoring the selection raises two selection changes, so the same tab
            // is handled as newly selected. Example: index 2 becomes -1, then 2 again.
            BrowserTabControl.SelectedIndex = -1; // обход бага не освежения вкладки
            BrowserTabControl.SelectedIndex = index;
        }

        private void ToolTipClosingCallBack(object sender, EventArgs e)
        {
            // The first tick after a finished check only sets the flag; the second closes the
            // popup and stops the timer. DispatcherTimer ticks already run on the UI thread.
            if (tooltip_timerFlag)
            {
                m_toolTipClosingTimer.Stop();
                Dispatcher.Invoke(() => { m_toolTip.IsOpen = false; });
                return;
            }
            tooltip_timerFlag = true;
        }

        private static void OpenMailBox()
        {
            // Keeps a single Mailbox window: an open one is brought forward and restored,
            // otherwise a new non-modal one is shown.
            var dialog = System.Windows.Application.Current.Windows.OfType<Mailbox>().FirstOrDefault();
            if (dialog != null)
            {
                dialog.Activate();
                dialog.WindowState = WindowState.Normal;
            }
            else
            {
                new Mailbox().Show();
            }
        }

        private void MenuItem_Click_14(object sender, RoutedEventArgs e)
        {
            // Входящие письма
            OpenMailBox();
        }

        private void MenuItem_Click_15(object sender, RoutedEventArgs e)
        {
            // Настройка автоотправки
            new helpok().ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // диалог закрытия приложения
            if (!Sqlite.SystemRestart && System.Windows.MessageBox.Show("Выйти из программы?", "GetManySubmits", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
            {
                    e.Cancel = true;
                    return;
            }
            GetManySubmits.Properties.Settings.Default.Save();

            // Empties the relative dropfiles folder before exit, matching the cleanup done when a
            // project with drop files loads. Deletion errors, such as a locked file, are swallowed
            // so closing continues.
            if (System.IO.Directory.Exists("dropfiles"))
                try { System.IO.Directory.GetFiles("dropfiles").ToList().ForEach(System.IO.File.Delete); }
                catch { }

            // Forces a collection and waits for finalizers before the process ends.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void MenuItem_Click_16(object sender, RoutedEventArgs e)
        {
            // Очистка профиля Webview2
            new clearprofile().ShowDialog();
        }

        private void ButtonMail_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenMailBox();
        }

        private void ButtonMail_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup opens on hover over the button or over the thin HackPopup rectangle under
            // it. Leaving either, clicking the popup or deactivating the window closes it.
            m_toolTip.IsOpen = true;
        }

        private void m_toolTip_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_toolTip.IsOpen = false;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            m_toolTip.IsOpen = false;
        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            m_toolTip.IsOpen = true;
        }

        private void HackPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            m_toolTip.IsOpen = false;
        }

        private void ButtonMail_MouseLeave(object sender, MouseEventArgs e)
        {
            m_toolTip.IsOpen = false;
        }
    }
}
