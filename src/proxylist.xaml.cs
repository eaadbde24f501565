/*
 * Edits the proxy_list setting, one proxy per CRLF line as host:port or host:port@login:password.
 * OK stores the trimmed text through Sqlite.SetSetting and closes with DialogResult true when it
 * differs from the stored list, so the settings window rebuilds its proxy choices; an unchanged
 * list, Cancel and Escape close with no result.
 */
using System.Windows;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для proxylist.xaml
    /// </summary>
    public partial class proxylist : Window
    {
        public proxylist()
        {
            InitializeComponent();
            // The settings window is modal over the main window, so the list is centred there.
            this.Owner = Application.Current.MainWindow;
            list.Text = Sqlite.GlobalSettings["proxy_list"];
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string text = list.Text.Trim();
            if (text == Sqlite.GlobalSettings["proxy_list"])
            {
                Close();
                return;
            }
            Sqlite.SetSetting("proxy_list", text);
            this.DialogResult = true;
        }
    }
}
