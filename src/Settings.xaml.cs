/*
 * Edits the application's stored settings in a modal window centred on the main window. The
 * constructor copies each value from the shared Sqlite.GlobalSettings dictionary into its text box
 * or combo box, and RefreshProxyList fills the proxy choices from the stored proxy list.
 * While the window is open, handlers change the input in place: hotkey boxes record key chords,
 * clear buttons empty fields, and numeric boxes accept only digits. Button_Click normalizes the
 * numbers and the colour and writes every value through Sqlite.SetSetting. When a browser-level
 * value such as the proxy or the profile folder differs from the stored one, it saves those values
 * as well and relaunches the process instead of closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GetManySubmits
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {

        /// <summary>
        /// Must run after InitializeComponent so that the named controls exist. Each combo box is
        /// chosen through SelectedValue, which matches the stored string against each item's Tag;
        /// the items offer every value the readers of that setting take (Yes/No boxes "0" and "1",
        /// queue "host" or "urlreg", zoom a factor, submit_step a count), and a stored value no
        /// item carries leaves that box with no selection, which OK cannot save. Setting
        /// help_hover and mail_check_type here raises their SelectionChanged handlers, and that
        /// sets the enabled state of the controls that depend on them when the window loads.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            // Owner is set before the window is shown, so the CenterOwner startup location centres
            // it on the main window.
            Owner = Application.Current.MainWindow;
            profile.Text = Sqlite.GlobalSettings["user"];
            homepage.Text = Sqlite.GlobalSettings["homepage"];
            hotkey_fill.Text = Sqlite.GlobalSettings["hotkey_fill"];
            hotkey_nexturl.Text = Sqlite.GlobalSettings["hotkey_nexturl"];
            hotkey_nexturl_ok.Text = Sqlite.GlobalSettings["hotkey_nexturl_ok"];
            hotkey_nexturl_skip.Text = Sqlite.GlobalSettings["hotkey_nexturl_skip"];
            hotkey_nexturl_bad.Text = Sqlite.GlobalSettings["hotkey_nexturl_bad"];
            hotkey_nexturl_other.Text = Sqlite.GlobalSettings["hotkey_nexturl_other"];
            hotkey_editurl.Text = Sqlite.GlobalSettings["hotkey_editurl"];
            hotkey_nexttab.Text = Sqlite.GlobalSettings["hotkey_nexttab"];
            hotkey_prevtab.Text = Sqlite.GlobalSettings["hotkey_prevtab"];
            hotkey_homepage.Text = Sqlite.GlobalSettings["hotkey_homepage"];
            help_text.Text = Sqlite.GlobalSettings["help_text"];
            help_color.Text = Sqlite.GlobalSettings["help_color"];
            submit_button_id.Text = Sqlite.GlobalSettings["submit_button_id"];
            submit_button_class.Text = Sqlite.GlobalSettings["submit_button_class"];
            tabs.Text = Sqlite.GlobalSettings["tabs_count"];
            pause.Text = Sqlite.GlobalSettings["pause"];
            mail_check_time.Text = Sqlite.GlobalSettings["mail_check_time"];
            mail_count_check.Text = Sqlite.GlobalSettings["mail_count_check"];
            mail_count_trends.Text = Sqlite.GlobalSettings["mail_count_trends"];
            mail_delay_trends.Text = Sqlite.GlobalSettings["mail_delay_trends"];
            GSmart.SelectedValue = Sqlite.GlobalSettings["global_smart"];
            submit_addglobal.SelectedValue = Sqlite.GlobalSettings["submit_addglobal"];
            zoom.SelectedValue = Sqlite.GlobalSettings["zoom"];
            window_size.SelectedValue = Sqlite.GlobalSettings["window_size"];
            muted.SelectedValue = Sqlite.GlobalSettings["muted"];
            newtab.SelectedValue = Sqlite.GlobalSettings["newtab"];
            submit_step.SelectedValue = Sqlite.GlobalSettings["submit_step"];
            nofollow.SelectedValue = Sqlite.GlobalSettings["nofollow"];
            favicon.SelectedValue = Sqlite.GlobalSettings["favicon"];
            help_hover.SelectedValue = Sqlite.GlobalSettings["help_hover"];
            mail_check_type.SelectedValue = Sqlite.GlobalSettings["mail_check_type"];
            helpok.SelectedValue = Sqlite.GlobalSettings["helpok"];
            notifications.SelectedValue = Sqlite.GlobalSettings["notifications"];
            referrers.SelectedValue = Sqlite.GlobalSettings["referrers"];
            queue.SelectedValue = Sqlite.GlobalSettings["queue"];
            queue_rand.SelectedValue = Sqlite.GlobalSettings["queue_rand"];
            filters.SelectedValue = Sqlite.GlobalSettings["filters"];
            next_tab.SelectedValue = Sqlite.GlobalSettings["next_tab"];
            permissionstate.SelectedValue = Sqlite.GlobalSettings["permissionstate"];
            page_loading.SelectedValue = Sqlite.GlobalSettings["page_loading"];
            dropfiles_move.SelectedValue = Sqlite.GlobalSettings["dropfiles_move"];
            urlsug_status.SelectedValue = Sqlite.GlobalSettings["urlsug_status"];
            // The proxy combo box and proxy_enable are loaded last by RefreshProxyList, which also
            // restores proxy_enable from storage, so the constructor does not set them itself.
            RefreshProxyList();

            // Pasted text would bypass the digit filter in PreviewTextInput, so the Paste command
            // is swallowed on every numeric box; marking it handled makes paste do nothing there.
            tabs.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));

            pause.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));
            mail_check_time.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));
            mail_count_check.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));
            mail_count_trends.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));
            mail_delay_trends.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { e.Handled = true; }));
        }



        /// <summary>
        /// Rebuilds the proxy combo box from the stored "proxy_list" text, one proxy per
        /// CRLF-separated line. proxy_enable is first disabled and forced to "No", and it is
        /// re-enabled with its stored value only when at least one proxy exists, so proxying cannot
        /// be switched on with an empty list. Runs from the constructor and again after the proxy
        /// list dialog returns true.
        /// </summary>
        public void RefreshProxyList()
        {
            proxy_enable.IsEnabled = false;
            proxy_enable.SelectedIndex = 0;
            proxy_list.ItemsSource = null;

            if (Sqlite.GlobalSettings["proxy_list"].Length > 0)
            {
                // Trim removes outer whitespace, empty lines are dropped and duplicates are
                // removed while keeping the first occurrence, e.g. "a\r\n\r\nb\r\na" gives [a, b].
                List<string> list = new(Sqlite.GlobalSettings["proxy_list"].Trim().Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Distinct().ToList());

                // The stored text can be non-empty yet contain only line breaks, which leaves no
                // entries, hence this second check.
                if (list.Count > 0)
                {
                    proxy_list.ItemsSource = list;
                    // The first entry is selected as a fallback. It is replaced by the stored
                    // proxy only while that proxy is still in the list, so a proxy removed from
                    // the list falls back to the first entry.
                    proxy_list.SelectedIndex = 0;

                    if (list.Contains(Sqlite.GlobalSettings["proxy"]))
                    {
                        proxy_list.SelectedValue = Sqlite.GlobalSettings["proxy"];
                    }

                    proxy_enable.IsEnabled = true;
                    proxy_enable.SelectedValue = Sqlite.GlobalSettings["proxy_enable"];
                }
            }
        }


        /// <summary>
        /// Turns a key press in a hotkey box into text such as "Control + Shift + S". Setting
        /// Handled to true stops the key from being typed into the box or acting on it, so only
        /// this method writes the box's text. Keyboard.Modifiers prints combined flags as "Control,
        /// Shift": the commas become " + " and a trailing " + " joins the key name. With no
        /// modifier the enum prints "None", which gives no prefix.
        /// </summary>
        public void HotKeyReturn(object sender, KeyEventArgs e)
        {
            if (sender is Control control)
            {
                e.Handled = true;

                if (e.IsUp)
                {
                    return;
                }

                string text = (e.Key == Key.System ? e.SystemKey : e.Key).ToString();
                // The target box is found by the sender's x:Name, so the handler must be attached
                // to the box that should receive the text.
                TextBox textBox = (TextBox)FindName(control.Name);
                string modifiers = "";

                if (Keyboard.Modifiers.ToString() != "")
                {
                    if (Keyboard.Modifiers.ToString() != "None")
                    {
                        modifiers = Keyboard.Modifiers.ToString().Replace(", ", " + ") + " + ";
                    }
                }

                // Escape, Delete and Backspace clear the binding. Both the key name and the
                // modifiers are emptied, so Ctrl+Delete also leaves the box blank, and OK then
                // stores an empty hotkey.
                if (text == "Escape" || text == "Delete" || text == "Back")
                {
                    modifiers = "";
                    text = "";
                }

                if (text == "")
                {
                    textBox.Text = "";
                }

                textBox.Text = modifiers + text;
            }
        }


        /// <summary>
        /// Closes without writing anything; DialogResult stays unset, so ShowDialog returns false
        /// to the caller.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Saves in a fixed order: the numeric boxes are checked first, the ordinary settings are
        /// then written, then the restart group is handled. Each combo box is cast to
        /// ComboBoxItem to read its Tag, so every combo box needs a selection at this point.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The readers of the numeric settings convert them to int, so a number too long for
            // an int is reported and nothing is saved.
            foreach (TextBox number in new[] { tabs, pause, mail_check_time, mail_count_check, mail_count_trends, mail_delay_trends })
            {
                string digits = Regex.Replace(number.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                if (digits.Length > 0 && !int.TryParse(digits, out _))
                {
                    MessageBox.Show("Слишком большое число: " + digits, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // An empty home page becomes "about:blank" before it is passed through
            // Sqlite.CheckHaveHttp.
            if (homepage.Text == "")
            {
                homepage.Text = "about:blank";
            }

            // selectproxy stays empty when the list has no items. Clearing all proxies therefore
            // stores an empty proxy, and it triggers a restart if a proxy was stored before.
            string selectproxy = "";

            if (proxy_list.SelectedItem != null)
            {
                selectproxy = proxy_list.SelectedItem.ToString();
            }

            Sqlite.SetSetting("homepage", Sqlite.CheckHaveHttp(homepage.Text));
            Sqlite.SetSetting("submit_addglobal", ((ComboBoxItem)submit_addglobal.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("zoom", ((ComboBoxItem)zoom.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("window_size", ((ComboBoxItem)window_size.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("muted", ((ComboBoxItem)muted.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("nofollow", ((ComboBoxItem)nofollow.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("newtab", ((ComboBoxItem)newtab.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("submit_step", ((ComboBoxItem)submit_step.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("favicon", ((ComboBoxItem)favicon.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("help_hover", ((ComboBoxItem)help_hover.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("helpok", ((ComboBoxItem)helpok.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("queue", ((ComboBoxItem)queue.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("queue_rand", ((ComboBoxItem)queue_rand.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("global_smart", ((ComboBoxItem)GSmart.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("filters", ((ComboBoxItem)filters.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("next_tab", ((ComboBoxItem)next_tab.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("urlsug_status", ((ComboBoxItem)urlsug_status.SelectedItem).Tag.ToString());

            Sqlite.SetSetting("hotkey_fill", hotkey_fill.Text);
            Sqlite.SetSetting("hotkey_nexturl", hotkey_nexturl.Text);
            Sqlite.SetSetting("hotkey_nexturl_ok", hotkey_nexturl_ok.Text);
            Sqlite.SetSetting("hotkey_nexturl_skip", hotkey_nexturl_skip.Text);
            Sqlite.SetSetting("hotkey_nexturl_bad", hotkey_nexturl_bad.Text);
            Sqlite.SetSetting("hotkey_nexturl_other", hotkey_nexturl_other.Text);
            Sqlite.SetSetting("hotkey_editurl", hotkey_editurl.Text);
            Sqlite.SetSetting("hotkey_nexttab", hotkey_nexttab.Text);
            Sqlite.SetSetting("hotkey_prevtab", hotkey_prevtab.Text);
            Sqlite.SetSetting("hotkey_homepage", hotkey_homepage.Text);
            Sqlite.SetSetting("help_text", help_text.Text);
            // The ID and class lists are trimmed only as a whole; the lines inside are kept as
            // typed.
            Sqlite.SetSetting("submit_button_id", submit_button_id.Text.Trim());
            Sqlite.SetSetting("submit_button_class", submit_button_class.Text.Trim());

            // Only digits are kept, so "1 2" becomes "12". An empty result or exactly "0" becomes
            // "1", so at least one tab is stored.
            string tabscount = Regex.Replace(tabs.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if(tabscount.Length==0 || tabscount == "0")
            {
                tabscount = "1";
            }

            Sqlite.SetSetting("tabs_count", tabscount);
            // The pause may be zero; only an empty result is replaced, with "0".
            string pause_time = Regex.Replace(pause.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if(pause_time.Length == 0)
            {
                pause_time = "0";
            }

            Sqlite.SetSetting("pause", pause_time);


            // The check interval has a floor of 15: "10" becomes "15", "" becomes "15" and "30" is
            // kept. Because || short-circuits, Convert.ToInt32 only runs on non-empty strings.
            string mail_check_times = Regex.Replace(mail_check_time.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (mail_check_times.Length == 0 || Convert.ToInt32(mail_check_times) < 15)
            {
                mail_check_times = "15";
            }

            // The check count and, below, the attempt count have a floor of 1 that works the same
            // way.
            string mail_count_checks = Regex.Replace(mail_count_check.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (mail_count_checks.Length == 0 || Convert.ToInt32(mail_count_checks) < 1)
            {
                mail_count_checks = "1";
            }

            string mail_count_trendss = Regex.Replace(mail_count_trends.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (mail_count_trendss.Length == 0 || Convert.ToInt32(mail_count_trendss) < 1)
            {
                mail_count_trendss = "1";
            }

            // The attempt delay is stored as "0" when it is empty or "0", so a zero delay is
            // allowed while the two counts have a minimum of 1.
            string mail_delay_check_trends = Regex.Replace(mail_delay_trends.Text, "[^0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (mail_delay_check_trends.Length == 0 || Convert.ToInt32(mail_delay_check_trends) < 1)
            {
                mail_delay_check_trends = "0";
            }


            Sqlite.SetSetting("mail_check_time", mail_check_times);
            Sqlite.SetSetting("mail_count_check", mail_count_checks);
            Sqlite.SetSetting("mail_count_trends", mail_count_trendss);
            Sqlite.SetSetting("mail_delay_trends", mail_delay_check_trends);
            Sqlite.SetSetting("mail_check_type", ((ComboBoxItem)mail_check_type.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("page_loading", ((ComboBoxItem)page_loading.SelectedItem).Tag.ToString());
            Sqlite.SetSetting("dropfiles_move", ((ComboBoxItem)dropfiles_move.SelectedItem).Tag.ToString());

            // A colour is accepted as # plus 3 or 6 hex digits, in any case. A missing # is added
            // first, so "fff" becomes "#fff" and passes, while "red" becomes "#red", fails, and is
            // replaced by the default "#f78eff".
            Regex regex = new("^#([0-9a-f]{6}|[0-9a-f]{3})$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (!help_color.Text.StartsWith("#", StringComparison.OrdinalIgnoreCase))
            {
                help_color.Text = "#" + help_color.Text;
            }

            if (regex.Matches(help_color.Text).Count == 0)
            {
                help_color.Text = "#f78eff";
            }

            Sqlite.SetSetting("help_color", help_color.Text);

            // These six values are compared with the stored ones before any of them is written,
            // because writing first would erase the difference. If any differ, all six are saved
            // and the application is relaunched. If none differ, none of them is written.
            if (selectproxy != Sqlite.GlobalSettings["proxy"] || profile.Text != Sqlite.GlobalSettings["user"] 
                || ((ComboBoxItem)notifications.SelectedItem).Tag.ToString() != Sqlite.GlobalSettings["notifications"] 
                || ((ComboBoxItem)proxy_enable.SelectedItem).Tag.ToString() != Sqlite.GlobalSettings["proxy_enable"]
                || ((ComboBoxItem)referrers.SelectedItem).Tag.ToString() != Sqlite.GlobalSettings["referrers"]
                || ((ComboBoxItem)permissionstate.SelectedItem).Tag.ToString() != Sqlite.GlobalSettings["permissionstate"]
                )
            {
                Sqlite.SetSetting("proxy", selectproxy);
                Sqlite.SetSetting("user", profile.Text);
                Sqlite.SetSetting("proxy_enable", ((ComboBoxItem)proxy_enable.SelectedItem).Tag.ToString());
                Sqlite.SetSetting("notifications", ((ComboBoxItem)notifications.SelectedItem).Tag.ToString());
                Sqlite.SetSetting("referrers", ((ComboBoxItem)referrers.SelectedItem).Tag.ToString());
                Sqlite.SetSetting("permissionstate", ((ComboBoxItem)permissionstate.SelectedItem).Tag.ToString());

                // The flag is set first, then a new instance is started from the same executable
                // path, then this instance shuts down.
                Sqlite.SystemRestart = true;

                Process.Start(Environment.ProcessPath);
                Application.Current.Shutdown();
            }
            else
            {
                // A DialogResult of true tells the caller of ShowDialog that the settings were
                // saved without a restart.
                DialogResult = true;
                Close();
            }
        }









        /// <summary>
        /// Uses a file-open dialog as a folder picker. Name validation is off and the file need not
        /// exist, so accepting the placeholder name in any folder returns a path whose directory
        /// part is used. The dialog starts in the current profile folder, or in
        /// Sqlite.CurrentDirector when the box is empty.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

            dialog.ValidateNames = false;
            dialog.CheckFileExists = false;
            dialog.CheckPathExists = true;
            dialog.InitialDirectory = profile.Text;

            if (profile.Text == "")
            {
                dialog.InitialDirectory = Sqlite.CurrentDirector;
            }

            dialog.FileName = "Выбрать папку";

            if (dialog.ShowDialog() == true)
            {
                profile.Text = Path.GetDirectoryName(dialog.FileName);
            }
        }

        /// <summary>
        /// An empty profile folder is stored on OK; because it differs from a non-empty stored
        /// value, saving it triggers a restart.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            profile.Text = "";
        }

        /// <summary>
        /// Resets the home page to the same value that OK uses for a blank entry.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            homepage.Text = "about:blank";
        }


        /// <summary>
        /// Each clear button carries the x:Name of its text box in its Tag, so the Tag must match
        /// the name exactly.
        /// </summary>
        private void ClearText(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            TextBox textBox = (TextBox)FindName(button.Tag.ToString());
            textBox.Text = "";
        }

        /// <summary>
        /// Appends Sqlite.ButtonIdDefList to the stored list in the shared dictionary, then splits
        /// on CRLF, trims each line, drops empty lines and duplicates, and shows the result. The
        /// list is built from the stored value, not from the box's text, so unsaved edits in the
        /// box are replaced, and the dictionary entry changes at once, before OK.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Sqlite.GlobalSettings["submit_button_id"] += "\r\n" + Sqlite.ButtonIdDefList;
            List<string> buttonidlist = new(Sqlite.GlobalSettings["submit_button_id"].Split("\r\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct().ToList());
            submit_button_id.Text = string.Join("\r\n", buttonidlist);
        }

        /// <summary>
        /// Does the same for classes with Sqlite.ButtonClassDefList: a stored "a\r\nb" plus
        /// defaults "b\r\nc" displays "a\r\nb\r\nc".
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            Sqlite.GlobalSettings["submit_button_class"] += "\r\n" + Sqlite.ButtonClassDefList;
            List<string> buttonClasslist = new(Sqlite.GlobalSettings["submit_button_class"].Split("\r\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct().ToList());
            submit_button_class.Text = string.Join("\r\n", buttonClasslist);
        }

        /// <summary>
        /// Reloads the proxy list only when the proxylist dialog returns true, so a cancelled
        /// dialog leaves the combo box and its selection as they were.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            proxylist NewWin = new();
            if (NewWin.ShowDialog() == true)
            {
                RefreshProxyList();
            }
        }

        /// <summary>
        /// Shared by every numeric box (tabs, pause and the mail fields). Typed text is dropped
        /// whenever Sqlite.CheckNumber returns false for it, and paste is blocked separately in the
        /// constructor.
        /// </summary>
        private void tabs_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Sqlite.CheckNumber(e.Text);
        }



        /// <summary>
        /// Enables the colour and text boxes only while highlighting is on; any value other than
        /// "0" counts as on.
        /// </summary>
        private void help_hover_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (help_hover.SelectedValue.ToString() != "0")
            {
                help_hover_control.IsEnabled = true;
            }
            else
            {
                help_hover_control.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the interval box only while mail checking is on; the other mail fields stay
        /// editable. helpok's combo box also uses this handler, but the handler still reads
        /// mail_check_type.
        /// </summary>
        private void mail_check_type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mail_check_type.SelectedValue.ToString() != "0")
            {
                mail_check_time.IsEnabled = true;
            }
            else
            {
                mail_check_time.IsEnabled = false;
            }
        }
    }
}
