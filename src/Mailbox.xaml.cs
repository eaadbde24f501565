/*
 * Runs a mail-review window: the left list shows downloaded messages, a WebView2 pane renders the
 * selected one, and a second list holds the URL fragments stored in the "mail_check_urls" setting
 * as CRLF-separated lines. Fragments can be added from text selected in the web view's context
 * menu or typed in the search box, and can be renamed, deleted, copied or merged with a default
 * list. Each change rewrites the whole setting through Sqlite.SetSetting and then rebuilds the
 * list from GlobalSettings with SearchUrls(true). Both lists are filtered live by their search
 * boxes, and their status bars show visible and selected counts. The file also holds two value
 * converters that derive a margin and a path outline from a ContentPresenter's size, plus a
 * TabControl that ignores Home and End.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using static GetManySubmits.Sqlite;

namespace GetManySubmits
{
    /// <summary>
    /// Mailbox.xaml
    /// </summary>
    public partial class Mailbox : Window
    {
        /// <summary>
        /// Working copy of the loaded fragments, kept apart from the list bound to CheckMailUrls;
        /// duplicate checks, rename and delete read and change this copy, so removing from it never
        /// alters the bound collection while its SelectedItems are being walked.
        /// </summary>
        List<string> VMailUrlsList = new List<string>();

        public Mailbox()
        {
            InitializeComponent();
            // InitializeComponent must run first, since every control used below is created by it.
            this.Title = "Обработка писем: " + ProjectSettings["pop3_login"];
            SearchUrls(true);
            SearchMail(true);
            SearchBox_MailList.Focus();
        }

        /// <summary>
        /// Menu items are created once, on the first context-menu request, and the same instances
        /// are inserted again on every later request.
        /// </summary>
        CoreWebView2ContextMenuItem newItemPutUrl = null;
        CoreWebView2ContextMenuItem newItemSepart = null;
        /// <summary>
        /// The most recent menu request, so the single CustomItemSelected handler reads the
        /// selection of whichever menu is currently open.
        /// </summary>
        CoreWebView2ContextMenuRequestedEventArgs lastMenuArgs = null;
        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            Xweb.CoreWebView2.ContextMenuRequested += CoreWebView2_ContextMenuRequested;
            Xweb.CoreWebView2.PermissionRequested += Sqlite.CoreWebView2_PermissionRequested;

            if (!String.IsNullOrEmpty(GlobalSettings["proxy"]) && GlobalSettings["proxy_enable"] == "1")
            {
                // Credentials come from the part after "@", which must hold exactly one ":"; for
                // example "x@user:pass" gives user "user" and password "pass", and any other shape
                // adds no handler.
                var s = GlobalSettings["proxy"].Split("@");
                if (s.Length == 2)
                {
                    var proxyauth = s[1].Split(":");
                    if (proxyauth.Length == 2)
                    {
                        Xweb.CoreWebView2.BasicAuthenticationRequested += new EventHandler<CoreWebView2BasicAuthenticationRequestedEventArgs>((_, args) =>
                        {
                            // Логин и пароль прокси отдаются только на запрос самого прокси.
                            if (IsProxyChallenge(args.Uri))
                            {
                                args.Response.UserName = proxyauth[0];
                                args.Response.Password = proxyauth[1];
                            }
                        });
                    }
                }
            }

            Xweb.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(XNStart);
            Xweb.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(XNCompl);
        }
        private void XNStart(object sender, CoreWebView2NavigationStartingEventArgs args)
        {
            WebProgressBar.Visibility = Visibility.Visible;
        }

        private void XNCompl(object sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            WebProgressBar.Visibility = Visibility.Hidden;
        }

        private async void UserControl_Initialized(object sender, EventArgs e)
        {
            // Builds the environment from the shared data folder and options;
            // MailList_SelectionChanged calls Xweb.CoreWebView2, which is only set once this await
            // completes.
            var env = await CoreWebView2Environment.CreateAsync(null, Sqlite.PathWeb(), Sqlite.OptionsWeb());
            await Xweb.EnsureCoreWebView2Async(env);
        }
        private void MailList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MailList.SelectedItems.Count > 0)
            {
                var t = ((GetManySubmits.Sqlite.DBMail)MailList.SelectedItems[0]).text;
                // Text without "<html" (a case-sensitive check) is shown as plain text: it is
                // HTML-encoded and wrapped in a wrapping pre block, so "<b>" appears literally
                // instead of being parsed.
                if (!t.Contains("<html"))
                    t = "<html><body><pre style=\"white-space: pre-wrap;\">" + System.Net.WebUtility.HtmlEncode(t) + "</pre></body></html>";
                Xweb.CoreWebView2.NavigateToString(t);
            }
        }



        public void SearchUrls(bool cache_clear = false)
        { 
            if (cache_clear)
            {
                // Distinct drops repeated lines; an empty setting still yields one empty entry,
                // because splitting "" returns a single empty string.
                var vll = new List<string>(GlobalSettings["mail_check_urls"].Split("\r\n").Distinct().ToArray());
                VMailUrlsList = new(vll);
                // Setting ItemsSource to null before the new list forces the view to be rebuilt
                // instead of keeping the old one.
                CheckMailUrls.ItemsSource = null;
                CheckMailUrls.ItemsSource = vll;
            }
            CollectionViewSource.GetDefaultView(CheckMailUrls.ItemsSource).Filter =
                                                                                        (object e) =>
                                                                                        {
                                                                                            // An empty search text matches every entry, because
                                                                                            // Contains("") is true.
                                                                                            return ((string)e).Contains(SearchBox_CheckMailUrls.Text, StringComparison.CurrentCultureIgnoreCase);
                                                                                        };
            // The visible count comes from the filtered view, so it shrinks as the search narrows.
            StatuBarCheckMailUrls.Text = UpdateStatusBar(((CollectionView)CheckMailUrls.Items).Count.ToString(), CheckMailUrls.SelectedItems.Count.ToString());
        }

        public void SearchMail(bool cache_clear = false)
        { 
            if (cache_clear)
            {
                // A copy is reversed so the shared Pop3Mail.mails keeps its order while its last
                // entry is shown first here.
                var vll = new List<Sqlite.DBMail>(Pop3Mail.mails);
                vll.Reverse();
                MailList.ItemsSource = null;
                MailList.ItemsSource = vll;
            }

            // The filter is attached only when there are items; with an empty list the status bar
            // simply reports zero.
            if (((CollectionView)MailList.Items).Count > 0)
            {
                CollectionViewSource.GetDefaultView(MailList.ItemsSource).Filter =
                                                                    (object e)=>
                                                                    { 
                                                                        return (e as Sqlite.DBMail).text.Contains(SearchBox_MailList.Text, StringComparison.CurrentCultureIgnoreCase);
                                                                    };
            }
            StatuBarMailList.Text = UpdateStatusBar(((CollectionView)MailList.Items).Count.ToString(), MailList.SelectedItems.Count.ToString());
        }

        private void SearchBox_CheckMailUrls_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SearchUrls();
        }

        private void SearchBox_MailList_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SearchMail();
        }

        private void CoreWebView2_ContextMenuRequested(object sender, CoreWebView2ContextMenuRequestedEventArgs args)
        {
            IList<CoreWebView2ContextMenuItem> menuList = args.MenuItems;
            lastMenuArgs = args;

            if (newItemSepart == null)
            { 
                newItemSepart = Xweb.CoreWebView2.Environment.CreateContextMenuItem("", null, CoreWebView2ContextMenuItemKind.Separator);
            }
            // The separator goes in at index 0 and the command is inserted before it afterwards,
            // so the menu starts with the command, then the separator, then the built-in items.
            menuList.Insert(0, newItemSepart);

            if (newItemPutUrl == null)
            {
                newItemPutUrl = Xweb.CoreWebView2.Environment.CreateContextMenuItem("Добавить для активации", System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Images/ASRlogo.ico")).Stream, CoreWebView2ContextMenuItemKind.Command);

                newItemPutUrl.CustomItemSelected += (s, ex) =>
                {
                    // Posts PutUrl to the current synchronization context so it runs after this
                    // handler returns, reading lastMenuArgs at that later moment.
                    SynchronizationContext.Current.Post((_) =>
                   {
                       var menuArgs = lastMenuArgs;
                       // With no selection an empty string goes through, and PutUrl then shows its
                       // empty-text error.
                       string text = menuArgs.ContextMenuTarget.HasSelection ? menuArgs.ContextMenuTarget.SelectionText : "";
                       PutUrl(text);
                   }, null);
                };
            }
            menuList.Insert(0, newItemPutUrl);
        }

        private void PutUrl(string s)
        {
            try
            {   // добавление в бд фразы для обработки ссылок
                var urlsbdnew = new List<string>();
                // Outer quotes are removed and line breaks and tabs become spaces, e.g.
                // "\"abc\r\ndef\"" becomes "abc \ndef", then "abc  def", and stays "abc  def"
                // after the final Trim.
                s = s.Trim('\"').Replace("\r", " ").Replace("\t", " ").Replace("\n", " ").Trim();
                if (s.Length > 0)
                {
                    var mlurls = GlobalSettings["mail_check_urls"];
                    if (mlurls.Length > 0)
                        urlsbdnew.AddRange((mlurls.Trim()).Split("\r\n").Distinct().ToArray());

                    if (!urlsbdnew.Contains(s))
                    {
                        urlsbdnew.Add(s);
                        Sqlite.SetSetting("mail_check_urls", String.Join("\r\n", urlsbdnew));
                        SearchUrls(true);
                        // Clearing the search box makes the newly added fragment visible in the
                        // reloaded list.
                        SearchBox_CheckMailUrls.Text = "";
                        MessageBox.Show("Часть урла успешно добавлена\nВы можете запустить проверку почты для перепроверки предыдущих ссылок", "Добавление части урла", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Данная часть урла уже существует", "Ошибка при части урла", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Выделенный текст пуст", "Ошибка при части урла", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            catch { }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PutUrl(SearchBox_CheckMailUrls.Text);
        }

        private void CheckMailUrls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatuBarCheckMailUrls.Text = UpdateStatusBar(((CollectionView)CheckMailUrls.Items).Count.ToString(), CheckMailUrls.SelectedItems.Count.ToString());
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DelSelectedItems();
        }

        private void UrlEdit()
        {
            if (CheckMailUrls.SelectedItems.Count > 0)
            {
                string title = "Переименование";
                string text = CheckMailUrls.SelectedItems[0].ToString();
                object result = Dialog.Prompt("Введите новое название", title, text, Dialog.InputType.Text);
                if (result != null)
                {
                    var newname = result.ToString().Trim();
                    if (newname.Length == 0)
                    {
                        MessageBox.Show("Новое название не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        return; 
                    }
                    // Rejects a name already in the list, including the unchanged original, so
                    // submitting the same text shows the duplicate error.
                    if (VMailUrlsList.Contains(newname))
                    {
                        MessageBox.Show("Такая часть URL уже существует", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Rebuilds the list in its original order, replacing each entry equal to the
                    // old text with the new name.
                    List<string> v = new();
                    foreach (string s in VMailUrlsList)
                    {
                        string news = new(s);
                        if (news == text)
                        { 
                            news = newname;
                        }
                        v.Add(news);
                    }
                    Sqlite.SetSetting("mail_check_urls", String.Join("\r\n", v));
                    SearchUrls(true);
                }
            }
        }

        public void DelSelectedItems()
        {
            if (CheckMailUrls.SelectedItems.Count > 0)
            {
                // Cancel is the default button, so pressing Enter on the prompt leaves the list
                // unchanged.
                MessageBoxResult result = MessageBox.Show("Удалить выбранные части URL?", "Выбрано: " + CheckMailUrls.SelectedItems.Count + " шт.", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    foreach (object item in CheckMailUrls.SelectedItems)
                    {
                        string s = item.ToString();
                        if (VMailUrlsList.Contains(s))
                        {
                            VMailUrlsList.Remove(s);
                        }
                    }
                    // Saves the shortened copy; SearchUrls(true) then rebuilds both the bound list
                    // and VMailUrlsList from GlobalSettings.
                    Sqlite.SetSetting("mail_check_urls", String.Join("\r\n", VMailUrlsList));
                    SearchUrls(true);
                }
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            UrlEdit();
        }

        private void CheckMailUrls_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            UrlEdit();
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            ListTo();
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // Appends the default fragments straight to the in-memory setting before cleanup, e.g.
            // "a\r\nb" plus "b\r\nc" gives "a\r\nb\r\nb\r\nc", which the next step reduces to a,
            // b, c.
            GlobalSettings["mail_check_urls"] += "\r\n" + Sqlite.MailBoxDefList;

            // проверка
            List<string> result = new List<string>((GlobalSettings["mail_check_urls"].Split("\r\n").Distinct().ToArray()).Where(x => !String.IsNullOrWhiteSpace(x)).ToArray());
            Sqlite.SetSetting("mail_check_urls", String.Join("\r\n", result));

            SearchUrls(true);
        }

        private void ListTo()
        {
            var d = new List<string>();
            foreach (var item in CheckMailUrls.SelectedItems)
            {
                d.Add(item.ToString());
            }
            // Copies the selected fragments as CRLF-separated lines, the same format the setting
            // uses.
            Clipboard.SetText(String.Join("\r\n", d));
        }

        private void CheckMailUrls_KeyDown(object sender, KeyEventArgs e)
        {
            // Requires Ctrl alone; Ctrl+Shift+C does not copy.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            { ListTo(); }
            if (e.Key == Key.Delete)
            { DelSelectedItems(); }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Reloads messages each time the window gains focus, picking up any added to
            // Pop3Mail.mails meanwhile, and reapplies the current search text.
            SearchMail(true);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            SearchBox_MailList.Text = "";
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs in the preview (tunneling) phase, so Escape closes the window even when a child
            // control has focus; marking it handled stops it from reaching that control.
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
            }
        }
    }

    public class ContentToMarginConverter : IValueConverter
    {
        public object Convert(Object value,
                               System.Type targetType,
                               Object parameter,
                               CultureInfo culture)
        {
            // Returns a negative right margin equal to the presenter's height, e.g. ActualHeight
            // 20 gives Thickness(0, 0, -20, 0), letting the element extend 20 units past its right
            // edge.
            return new Thickness(0, 0, -((ContentPresenter)value).ActualHeight, 0);
        }

        public object ConvertBack(Object value,
                                  System.Type targetType,
                                  Object parameter,
                                  CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ContentToPathConverter : IValueConverter
    {
        public object Convert(Object value,
                               System.Type targetType,
                               Object parameter,
                               CultureInfo culture)
        {
            var v = new PathSegmentCollection(4);
            var cp = (ContentPresenter)value;
            // Each size is scaled up but never falls below 10: a height of 8 gives 10 and a height
            // of 20 gives 28; a width of 40 gives 50.
            var height = (cp.ActualHeight > 10) ? 1.4 * cp.ActualHeight : 10;
            var width = (cp.ActualWidth > 10) ? 1.25 * cp.ActualWidth : 10;
            // With height 28 and width 50 the outline goes down to (1, 19.6), curves through (1,
            // 25.2) and (2.8, 28) to (8.4, 28), runs along the bottom to (50, 28), then curves
            // through (66.8, 28) and (78, 0) up to (86.4, 0).
            v.Add(new LineSegment(new Point(1, 0.7 * height), true));
            v.Add(new BezierSegment(new Point(1, 0.9 * height), new Point(0.1 * height, height), new Point(0.3 * height, height), true));
            v.Add(new LineSegment(new Point(width, height), true));
            v.Add(new BezierSegment(new Point(width + 0.6 * height, height), new Point(width + height, 0), new Point((width + height * 1.3), 0), true));
            return v;
        }

        public object ConvertBack(Object value,
                                  System.Type targetType,
                                  Object parameter,
                                  CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MarkdownMonsterTabControl : TabControl
    {
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Returning early skips TabControl's own handling, which moves the selection to the
            // first or last tab on these keys.
            if (e.Key == Key.Home || e.Key == Key.End)
            {
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
