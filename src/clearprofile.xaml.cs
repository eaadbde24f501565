/*
 * Wipes the chosen kinds of browsing data from the WebView2 profile that the app's browser uses.
 * When the window initializes, a hidden, zero-size WebView2 starts on an environment built from
 * Sqlite.PathWeb() and Sqlite.OptionsWeb(), so its Profile points at that stored data. The clear
 * button combines the ticked boxes into one flags value and reads the time span in hours from the
 * combo box Tag. It passes both to ClearAutofillData, which starts the wipe without waiting, so
 * the window can close at once.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Net.WebRequestMethods;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для clearprofile.xaml
    /// </summary>
    public partial class clearprofile : Window
    {
        public clearprofile()
        {
            InitializeComponent();

            // Setting the Owner lets WindowStartupLocation CenterOwner center this window over the
            // main window.
            this.Owner = System.Windows.Application.Current.MainWindow;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private async void UserControl_Initialized(object sender, EventArgs e)
        {
            // The hidden Xweb control must be bound to this environment before its CoreWebView2
            // exists; until that finishes, ClearAutofillData does nothing.
            var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(userDataFolder: Sqlite.PathWeb(), options: Sqlite.OptionsWeb());
            await Xweb.EnsureCoreWebView2Async(environment);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Each ticked box ORs its flag into dataKinds and adds one to kindCount, so kindCount
            // counts the chosen kinds and kindCount == 0 means nothing was picked.
            CoreWebView2BrowsingDataKinds dataKinds = 0;
            int kindCount = 0;

            if(box_BrowsingHistory.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.BrowsingHistory;
                kindCount++;
            }
            if (box_DownloadHistory.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.DownloadHistory;
                kindCount++;
            }
            if (box_Cookies.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.Cookies;
                kindCount++;
            }
            if (box_DiskCache.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.DiskCache;
                kindCount++;
            }
            if (box_PasswordAutosave.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.PasswordAutosave;
                kindCount++;
            }
            if (box_GeneralAutofill.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.GeneralAutofill;
                kindCount++;
            }
            if (box_Settings.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.Settings;
                kindCount++;
            }
            if (box_AllDomStorage.IsChecked == true)
            {
                dataKinds |= CoreWebView2BrowsingDataKinds.AllDomStorage;
                kindCount++;
            }

            if(kindCount > 0)
            {
                // Before the hidden Xweb has its CoreWebView2 nothing could be cleared, so the
                // user is told to retry and the window stays open.
                if (Xweb.CoreWebView2 == null)
                {
                    MessageBox.Show("Профиль ещё загружается, повторите очистку через несколько секунд", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Tag holds the span in hours, e.g. "168" for seven days; "0" sends
                // ClearAutofillData down its all-time branch.
                int pastHours = Convert.ToInt32(((ComboBoxItem)cleartime.SelectedItem).Tag.ToString());
                ClearAutofillData(pastHours, dataKinds);
                MessageBox.Show("Команда на очистку профиля отправлена. Весь процесс происходит в фоновом режиме. \r\nВы можете продолжить работу.", "Очистка запущена", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            else
            {
                MessageBox.Show("Не выбранны данные для очистки", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the window first, so Escape closes it even when a child
        /// control has focus; Handled stops further routing.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
            }
        }

        private async void ClearAutofillData(int hours, CoreWebView2BrowsingDataKinds dataKinds)
        {
            if (Xweb.CoreWebView2 != null)
            {
                var profile = Xweb.CoreWebView2.Profile;

                // For hours = 24, startTime is now minus 24 hours and only data from that range is
                // wiped; zero or less uses the overload that takes no range.
                if (hours > 0)
                {
                    DateTime endTime = DateTime.Now;
                    DateTime startTime = DateTime.Now.AddHours(hours * -1);
                    await profile.ClearBrowsingDataAsync(dataKinds, startTime, endTime);

                }
                else
                {
                    await profile.ClearBrowsingDataAsync(dataKinds);
                }

            }
        }
    }
}
