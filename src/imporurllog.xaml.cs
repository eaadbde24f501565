/*
 * Shows a private copy of the passed UrlLog entries in ListAllDB, filtered live to rows whose Url
 * contains the SearchBox text, ignoring case under the current culture. Selected rows become
 * tab-separated Url, Keyword and SearchSystem lines that go either to the clipboard or to
 * Sqlite.WriteFile. The status bar is refreshed after every filter pass and every selection
 * change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GetManySubmits
{
    ///<summary>
    /// Interaction logic for imporurllog.xaml
    ///</summary>
    public partial class ImporUrlLog : Window
    {
        public List<Sqlite.UrlLog> logurls = [];
        public ImporUrlLog(List<Sqlite.UrlLog> Inlogurls, string surl = "")
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // The list is copied, so later adds or removes on the caller's list do not change what
            // this window shows.
            logurls = new List<Sqlite.UrlLog>(Inlogurls);
            // The list must be bound before SearchBox.Text is set. Setting the text raises
            // TextChanged, which calls SearchSys, and with a null ItemsSource the default view
            // would be null.
            SearchSys(true);
            SearchBox.Focus();
            SearchBox.Text = surl;
        }
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SearchSys();
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            UrlregToClipboard();
        }
        public void UrlregToClipboard(bool tofile = false)
        {
            var lines = new List<string>();
            foreach (Sqlite.UrlLog entry in ListAllDB.SelectedItems)
            {
                // Example: Url a, Keyword b and SearchSystem c become "a\tb\tc". For the clipboard
                // these lines are joined with CRLF.
                lines.Add(entry.Url + "\t" + entry.Keyword + "\t" + entry.SearchSystem);
            }
            if (tofile)
            {
                Sqlite.WriteFile(lines, "Расширенный отчёт сбора URL", true);
                return;
            }
            Clipboard.SetText(string.Join("\r\n", lines));
        }
        private void ListAllDB_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                UrlregToClipboard();
            }
        }
        public void SearchSys(bool clear_cache = false)
        {
            // Only a cleared cache rebinds ListAllDB. Otherwise the current source stays and only
            // its filter is replaced.
            if (clear_cache)
            {
                ListAllDB.ItemsSource = null;
                ListAllDB.ItemsSource = logurls;
            }
            var CV = CollectionViewSource.GetDefaultView(ListAllDB.ItemsSource);
            // Assigning Filter refreshes the view, so the Items.Count read below is already the
            // filtered count.
            CV.Filter = (e) =>
            {
                return (e as Sqlite.UrlLog).Url.Contains(SearchBox.Text, System.StringComparison.CurrentCultureIgnoreCase);
            };
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SearchBox.Text = "";
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown reaches the window before the focused control. Escape therefore
            // closes the window even while SearchBox has focus, and Handled keeps the key from
            // going further.
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
            }
        }

        private void ListAllDB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            UrlregToClipboard(true);
        }
    }
}
