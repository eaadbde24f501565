/*
 * Collects lines of text for one database table from pasted text, text files (browsed or dropped)
 * or a background template generator, lets the user reshape them, then inserts them. Every source
 * appends to the raw string originaltxt, and the visible list is rebuilt from it by splitting on
 * CRLF through ImportToTable. Applying processing re-splits that same raw string with the chosen
 * separator, de-duplication and HTML conversion, while reset goes back to the plain CRLF split.
 * The generator runs on a BackgroundWorker and fills good_row, and on completion those rows are
 * appended to originaltxt like any other import. Saving passes the current list rows to
 * InsertTextData and closes with a true DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using static GetManySubmits.Sqlite;

namespace GetManySubmits {

	public partial class importarticles : Window {
		public List<string> newtxt = new();
		/// <summary>
		/// Raw text of every import so far, each one appended after a CRLF. Apply and reset both
		/// rebuild the list from it, so rows deleted from the list reappear after either.
		/// </summary>
		public string originaltxt;
		public string tableinsert;
		/// <summary>
		/// Group box header as set in XAML, kept so the "processing active" suffix can be removed
		/// again.
		/// </summary>
		public string captureheader;
		/// <summary>
		/// Working copy of the generator template. The first phase of worker_DoWork rewrites its
		/// brace groups into numbered placeholders.
		/// </summary>
		private string original = "";
		private ulong needrow = 1000;
		/// <summary>
		/// Number of consecutive duplicate results the generator accepts before it stops. Each new
		/// unique row resets the countdown to this value.
		/// </summary>
		private int inf_loop = 100;
		/// <summary>
		/// Unique generated rows. The set rejects repeats, and ListUpdate appends it to originaltxt
		/// once the worker finishes.
		/// </summary>
		private HashSet<string> good_row = new();
		/// <summary>
		/// Bounds the generator's outer loop and the requested row count.
		/// </summary>
		private readonly ulong limit = ulong.MaxValue;
		/// <summary>
		/// Generator templates keyed by the Tag of the type_gen items. {a|b} picks one option, and
		/// {a|b}**2** picks two distinct options joined by a space, or by the text in a third **…**
		/// group such as **, **.
		/// </summary>
		private Dictionary<string, string> templates = new() {
			{"1", "Регистрация в {поисковых системах|рейтингах|каталогах|форумах|досках объявлений} с помощью {удобной|качественной} программы GetManySubmits.\r\nРегистрация в {поисковых системах|рейтингах|каталогах|форумах|досках объявлений}**2** с помощью {удобной|качественной} программы GetManySubmits.\r\nРегистрация в {поисковых системах|рейтингах|каталогах|форумах|досках объявлений}**2****, ** с помощью {удобной|качественной} программы GetManySubmits.\r\n"},
			{"2", "{b|c|d|f|g|h|j|k|l|m|l|n|p|q|r|s|sh|zh|t|v|w|x}{a|e|i|o|u|ae|y}{b|c|d|f|g|h|j|k|l|m|l|n|p|q|r|s|sh|zh|t|v|w|x}{a|e|i|o|u|ae|y}{b|c|d|f|g|h|j|k|l|m|l|n|p|q|r|s|sh|zh|t|v|w|x}{a|e|i|o|u|ae|y}{b|c|d|f|g|h|j|k|l|m|l|n|p|q|r|s|sh|zh|t|v|w|x}{a|e|i|o|u|ae|y}{b|c|d|f|g|h|j|k|l|m|l|n|p|q|r|s|sh|zh|t|v|w|x}{a|e|i|o|u|ae|y}"},
			{"3", "{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}{A|B|C|D|E|F|G|H|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z|a|b|c|d|e|f|g|h|i|j|k|l|m|n|o|p|q|r|s|t|u|v|w|x|y|z|0|1|2|3|4|5|6|7|8|9|!|@|#|$}"}
		};
		/// <summary>
		/// The HTML patterns are lazy and case-insensitive, and '.' does not cross a newline, so a
		/// tag pair split over lines is left as is. The link pattern matches only when the closing
		/// quote of href is followed directly by '&gt;'.
		/// </summary>
		private static Regex rgxhref = new Regex("<a.*?href=\"(.*?)\">(.*?)</a>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private static Regex rgximg  = new Regex("<img.*?src=\"(.*?)\".*?>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private static Regex rgxb    = new Regex("<b>(.*?)</b>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private static Regex rgxi    = new Regex("<i>(.*?)</i>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private static Regex rgxs    = new Regex("<s>(.*?)</s>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private static Regex rgxu    = new Regex("<u>(.*?)</u>", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private BackgroundWorker worker = new BackgroundWorker();
		/// <summary>
		/// table names the target of InsertTextData. name is only appended to the title.
		/// </summary>
		public importarticles(string table, string name) {
			InitializeComponent();
			Owner = Application.Current.MainWindow;
			captureheader = TotalHeader.Header.ToString();
			tableinsert = table;
			Title += " [" + name + "]";
			// Selecting index 0 fires type_gen_SelectionChanged, so template 1 is in the generator
			// box when the window opens.
			type_gen.SelectedIndex = 0;
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += worker_DoWork;
			worker.ProgressChanged += worker_ProgressChanged;
			worker.RunWorkerCompleted += worker_RunWorkerCompleted;
			// When the imported DemoVersion flag is set, the generator tab is disabled, and its
			// tooltip still shows because ShowOnDisabled is set in XAML.
			if(DemoVersion){
				TabGenerator.IsEnabled = false;
				TabGenerator.ToolTip = "Генератор не доступен в Демо версии программы";
			}
		}
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Escape) {
				Close();
				e.Handled = true;
			}
		}
		/// <summary>
		/// Shared display step for every import, filter and reset. An empty list leaves the
		/// processing box disabled, and the preview is cleared in every case.
		/// </summary>
		private void ImportToTable(List<string> lines) {
			TextProcessingBox.IsEnabled = false;
			if(lines.Count > 0) {
				// Setting ItemsSource to null first makes the ListView rebind even when the same
				// list instance is passed again.
				OutListArt.ItemsSource = null;
				OutListArt.ItemsSource = lines;
				StatuBar.Text = UpdateStatusBar(OutListArt.Items.Count.ToString(),OutListArt.SelectedItems.Count.ToString());
				// Setting the width to 0 and then to NaN makes the auto-sized column re-measure
				// against the new rows.
				OutListArtCol.Width = 0d;
				OutListArtCol.Width = double.NaN;
				TextProcessingBox.IsEnabled = true;
			}
			Xweb.CoreWebView2.NavigateToString("");
		}
		private void Button_Click(object sender, RoutedEventArgs e) {
			if(InputArticles.Text?.Length != 0){
				ResetFilter();
				// The pasted text goes through WinEOF before being appended. A leading CRLF on an
				// empty originaltxt produces no empty row, because the split drops empty entries.
				originaltxt+="\r\n"+WinEOF(InputArticles.Text);
				ImportToTable(originaltxt.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries).ToList());
			} else {MessageBox.Show("Список пуст", Title, MessageBoxButton.OK, MessageBoxImage.Error); }
		}
		private void go_Click(object sender, RoutedEventArgs e) {
			if(filename.Text?.Length != 0) {
				// Appends the whole file without resetting the filter first, unlike paste, drop
				// and generation. Like pasted text it goes through WinEOF, so LF-only files split
				// into rows too.
				originaltxt+="\r\n"+WinEOF(File.ReadAllText(filename.Text));
				ImportToTable(originaltxt.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries).ToList());
			} else { MessageBox.Show("Выберите файл для загрузки", Title, MessageBoxButton.OK, MessageBoxImage.Error); }
		}
		private void Window_PreviewDragOver(object sender, DragEventArgs e) {
			// Marks every drag-over as handled at the window level, so file drops can reach
			// Window_Drop.
			e.Handled = true;
		}
		private void Window_Drop(object sender, DragEventArgs e) {
			ResetFilter();
			// Only file-drop data is used. Each dropped path is read as text and appended in the
			// order given.
			if(e.Data.GetDataPresent(DataFormats.FileDrop)) {
				if(e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0) {
					foreach(var filename in files) {
						originaltxt+="\r\n"+WinEOF(File.ReadAllText(filename));
					}
					ImportToTable(originaltxt.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries).ToList());
				}
			}
		}
		private void MenuItem_Click_3(object sender, RoutedEventArgs e) {
			// Clearing empties originaltxt too, so a later reset or apply cannot bring the old
			// rows back.
			var result = MessageBox.Show("Вы уверены, что хотите очистить текущий список?" , Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel);
			if(result == MessageBoxResult.Yes) {
				originaltxt = "";
				OutListArt.ItemsSource = null;
				TextProcessingBox.IsEnabled = false;
				Xweb.CoreWebView2.NavigateToString("");
			}
		}
		private void MenuItem_Click(object sender, RoutedEventArgs e) {
			UrlregToClipboard();
		}
		private void MenuItem_Click_1(object sender, RoutedEventArgs e) {
			UrlregToClipboard(true);
		}
		private void MenuItem_Click_2(object sender, RoutedEventArgs e) {
			DelSelectedItems();
		}
		private void OutListArt_KeyDown(object sender, KeyEventArgs e) {
			// Ctrl+C copies only when Control is the sole modifier.
			if(e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control) {
				UrlregToClipboard();
			}
			if(e.Key == Key.Delete) {
				DelSelectedItems();
			}
		}
		public void UrlregToClipboard(bool tofile = false) {
			List<string> tmp = new();
			// Rows are collected in selection order and written as text, joined by CRLF for the
			// clipboard.
			foreach(object values  in OutListArt.SelectedItems) {
				tmp.Add(values.ToString());
			}
			if(!tofile) {
				Clipboard.SetText(String.Join("\r\n",tmp));
			} else {
				Sqlite.WriteFile(tmp, "Список сайтов", false);
			}
		}
		/// <summary>
		/// Rows are removed by their text value, one first-found copy per selected row. The result
		/// replaces ItemsSource but leaves originaltxt unchanged. The confirmation is asked before
		/// the new list is built, and only Yes applies it.
		/// </summary>
		public void DelSelectedItems() {
			if(OutListArt.SelectedItems.Count > 0) {
				var result = MessageBox.Show("Вы уверены, что хотите удалить выбранные элементы?", "Выбрано: " + OutListArt.SelectedItems.Count + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel);
				List<string> buff = new();
				foreach(string values in OutListArt.Items) {
					buff.Add(values);
				}
				foreach(object values in OutListArt.SelectedItems) {
					buff.Remove(values.ToString());
				}
				if(result == MessageBoxResult.Yes) {
					OutListArt.ItemsSource = null;
					TextProcessingBox.IsEnabled = false;
					Xweb.CoreWebView2.NavigateToString("");
					// If every row was deleted, the list stays unbound and processing stays
					// disabled.
					if(buff.Count > 0) {
						OutListArt.ItemsSource = buff.ToList();
						TextProcessingBox.IsEnabled = true;
					}
				}
			}
			StatuBar.Text = UpdateStatusBar(OutListArt.Items.Count.ToString(),OutListArt.SelectedItems.Count.ToString());
		}
		private void WebView_CoreWebView2InitializationCompleted(
		  object sender,
		  Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e) {
			// Runs only when proxy use is switched on and a proxy string exists. The string is
			// split at '@', and the part after it is split at ':'. For "x@u:p", basic-auth
			// requests of the proxy x in the preview are answered with user "u" and password "p".
			if(!string.IsNullOrEmpty(GlobalSettings["proxy"]) && GlobalSettings["proxy_enable"]=="1") {
				string[] arrproxy = GlobalSettings["proxy"].Split("@");
				if(arrproxy.Length==2) {
					string[] proxyauth = arrproxy[1].Split(":");
					if(proxyauth.Length==2) {
						Xweb.CoreWebView2.BasicAuthenticationRequested += (_, args) => {
							// Логин и пароль прокси отдаются только на запрос самого прокси.
							if(IsProxyChallenge(args.Uri)) {
								args.Response.UserName = proxyauth[0];
								args.Response.Password = proxyauth[1];
							}
						};
					}
				}
			}
		}
		/// <summary>
		/// Previews only the first selected row, rendered as HTML. For any conversion other than
		/// tag 0, the text is wrapped in a pre-wrap block so the CRLFs the conversion produces stay
		/// visible as line breaks.
		/// </summary>
		private void OutListArt_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if(OutListArt.SelectedItems.Count > 0) {
				string convert = ((ComboBoxItem)ArticleConvert.SelectedItem).Tag.ToString();
				string render = "<html><body>"+OutListArt.SelectedItems[0].ToString()+"</body></html>";
				if(convert != "0") {
					render = "<html><body><pre style=\"white-space: pre-wrap;\">"+OutListArt.SelectedItems[0].ToString()+"</pre></body></html>";
				}
				Xweb.CoreWebView2.NavigateToString(render);
			}
			StatuBar.Text = UpdateStatusBar(OutListArt.Items.Count.ToString(), OutListArt.SelectedItems.Count.ToString());
		}
		/// <summary>
		/// Builds the WebView2 environment from PathWeb and OptionsWeb and attaches it. The preview
		/// calls elsewhere rely on CoreWebView2, which exists only after this completes.
		/// </summary>
		private async void UserControl_Initialized(object sender, System.EventArgs e) {
			var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, PathWeb(), OptionsWeb());
			await Xweb.EnsureCoreWebView2Async(env);
		}
		private void Button_Click_1(object sender, RoutedEventArgs e) {
			// Processing always starts from the raw originaltxt, not from the list on screen, so
			// repeated applies do not stack.
			if(originaltxt == null){ return; }
			TotalHeader.Header = captureheader + " (Обработка активна)";
			string splitter = ((ComboBoxItem)ArticleSplitter.SelectedItem).Tag.ToString();
			string convert = ((ComboBoxItem)ArticleConvert.SelectedItem).Tag.ToString();
			// Tags 0 to 4 map to fixed separators. Tag 5 uses the custom box text as typed.
			switch(splitter) {
			case "0":
				splitter = "\r\n";
				break;
			case "1":
				splitter = ";";
				break;
			case "2":
				splitter = ",";
				break;
			case "3":
				splitter = " ";
				break;
			case "4":
				splitter = "\t";
				break;
			case "5":
				splitter = ArticleSplitterCustom.Text;
				break;
			}
			// This local list, not the public field of the same name, receives the result.
			List<string> newtxt;
			if(ArticleDubl.IsChecked == true) {
				// Distinct keeps the first occurrence of each row in its original order.
				newtxt = new List<string>(originaltxt.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries).ToList().Distinct().ToList());
			} else {
				newtxt = new List<string>(originaltxt.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries).ToList());
			}
			if(convert != "0") {
				var tmp = new List<string>();
				if(convert == "1") {
					foreach(var item in newtxt) {
						var buff = item;
						buff = rgxhref.Replace(buff, "[URL=$1]$2[/URL]");
						buff = rgximg.Replace(buff, "[IMG]$1[/IMG]");
						// Each tag pair is replaced separately, so nested pairs such as
						// <b><i>x</i></b> become [B][I]x[/I][/B].
						buff = rgxb.Replace(buff, "[B]$1[/B]");
						buff = rgxi.Replace(buff, "[I]$1[/I]");
						buff = rgxs.Replace(buff, "[S]$1[/S]");
						buff = rgxu.Replace(buff, "[U]$1[/U]");
						buff = buff.Replace("<br>", "\r\n").Replace("<BR>", "\r\n");
						// One pass of replacing a double space with a single one halves a run of
						// spaces: four spaces become two, and three spaces become two.
						buff = buff.Replace("  ", " ");
						tmp.Add(buff);
					}
				}
				if(convert == "3") {
					foreach(var item in newtxt) {
						var buff = item;
						buff = rgxhref.Replace(buff, "[url=$1]$2[/url]");
						buff = rgximg.Replace(buff, "[img]$1[/img]");
						buff = rgxb.Replace(buff, "[b]$1[/b]");
						buff = rgxi.Replace(buff, "[i]$1[/i]");
						buff = rgxs.Replace(buff, "[s]$1[/s]");
						buff = rgxu.Replace(buff, "[u]$1[/u]");
						buff = buff.Replace("<br>", "\r\n").Replace("<BR>", "\r\n");
						buff = buff.Replace("  ", " ");
						tmp.Add(buff);
					}
				}
				if(convert == "2") {
					foreach(var item in newtxt) {
						var buff = item;
						// Wiki links become "[url text]". For example, <a href="u">t</a> gives "[u
						// t]". Images are dropped entirely.
						buff = rgxhref.Replace(buff, "[$1 $2]");
						buff = rgximg.Replace(buff, "");
						buff = buff.Replace("<br>", "\r\n").Replace("<BR>", "\r\n");
						buff = buff.Replace("  ", " ");
						tmp.Add(buff);
					}
				}
				if(convert == "4") {
					foreach(var item in newtxt) {
						var buff = item;
						// Plain text removes images with rgxremoveimg, turns <br> and </p> into
						// CRLF, and drops <p>.
						buff = Sqlite.rgxremoveimg.Replace(buff, "");
						buff = buff.Replace("<br>", "\r\n").Replace("</p>", "\r\n").Replace("<p>", "");
						for(System.Text.RegularExpressions.Match m = Sqlite.rgxahref.Match(buff); m.Success; m = m.NextMatch()) {
							// A link match is replaced by its group 2 text only when groups 2 and
							// 4 hold the same text. Any other link is kept unchanged.
							if(m.Groups[2].Value==m.Groups[4].Value) {
								buff = buff.Replace(m.Groups[0].Value, m.Groups[2].Value);
							}
						}
						tmp.Add(buff);
					}
				}
				// tmp is empty only when there were no rows, in which case the split result is
				// kept.
				if(tmp.Count > 0) { newtxt = new List<string>(tmp); }
			}
			ReturnFilter.IsEnabled = true;
			ImportToTable(newtxt);
		}
		private void Button_Click_2(object sender, RoutedEventArgs e) {
			ResetFilter();
		}
		/// <summary>
		/// Returns the list to the plain CRLF split of originaltxt and restores the header. The
		/// Reset button stays disabled until the next apply.
		/// </summary>
		private void ResetFilter() {
			TotalHeader.Header = captureheader;
			if(originaltxt != null) {
				ImportToTable(originaltxt.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries).ToList());
			}
			ReturnFilter.IsEnabled = false;
		}
		private void Button_Click_3(object sender, RoutedEventArgs e) {
			// Saves exactly what the list shows, including any processing applied. Setting
			// DialogResult to true also lets Window_Closing skip the unsaved-data prompt.
			if(OutListArt.Items.Count > 0) {
				List<string> newtxt = new();
				foreach(string values  in OutListArt.Items) {
					newtxt.Add(values);
				}
				InsertTextData(newtxt, tableinsert);
				MessageBox.Show("Успешно загружено: " + newtxt.Count, Title, MessageBoxButton.OK, MessageBoxImage.Information);
				DialogResult = true;
				Close();
			} else {
				MessageBox.Show("Список итоговых текстов пуст", Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		private void Window_Closing(object sender, CancelEventArgs e) {
			// The prompt appears only while rows are listed and nothing has been saved. Any answer
			// other than OK keeps the window open and leaves the worker running.
			if(OutListArt.Items.Count > 0 && DialogResult != true) {
				var result = MessageBox.Show("В таблице остались не загруженные данные, вы уверены, что хотите завершить импорт?", Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
				if(result != MessageBoxResult.OK) {
					e.Cancel = true;
					return;
				}
			}
			KillWorker();
		}
		private void Button_Click_4(object sender, RoutedEventArgs e) {
			OpenFileDialog dialog = new OpenFileDialog {
				Filter = "Текстовый файл (*.txt)|*.txt",
				RestoreDirectory = true
			};
			if(dialog.ShowDialog() == true) {
				filename.Text = dialog.FileName;
				go.IsEnabled = true;
			}
		}
		/// <summary>
		/// Phase one runs up to ten passes. Each pass replaces every innermost {…} group with a
		/// unique placeholder, so outer groups containing placeholders resolve in the next pass,
		/// which allows up to ten nesting levels. Phase two repeatedly expands a fresh copy of the
		/// template until enough unique rows exist or inf_loop duplicates occur in a row.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e) {
			int min_eq = 10;
			var dict_eq = new Dictionary<string, string[]>();
			int row = 0;
			int v;
			int dict_tmp = 0;
			string v_eq = " ";
			for(int itereq = 0; itereq < min_eq; itereq++) {
				if(worker.CancellationPending) { e.Cancel = true; break; }
				for(Match m = Regex.Match(original, @"{([^{}]+)}(\*\*\d+\*\*|)(\*\*.*?\*\*|)", RegexOptions.Compiled); m.Success; m=m.NextMatch()) {
					if(worker.CancellationPending) { e.Cancel = true; break; }
					string new_temp = "";
					// Options are split at '|' and de-duplicated. In a template with "{l|m|l}",
					// the second l is therefore not a separate choice.
					string[] macros = m.Groups[1].Value.Split("|").Distinct().ToArray();
					dict_tmp = macros.Length;
					var pattern = Regex.Escape(m.Groups[0].Value);
					Regex re = new(pattern, RegexOptions.Compiled);
					v = 0;
					if(dict_tmp > 0) {
						if(m.Groups[2].Value.Length > 0) {
							// The count comes from "**N**". For example, "**2**" gives v = 2. A
							// count of 0 or 1 means a single option is chosen.
							v = System.Convert.ToInt32(m.Groups[2].Value.Replace("*", ""));
						}
						if(v > 1) {
							// The count is capped at the option total, so {a|b}**5** yields pairs.
							if(v > dict_tmp) { v = dict_tmp; }
							// Each group starts from a space, so a custom join text applies only
							// to the group that gives it.
							v_eq = " ";
							if(m.Groups[3].Value.Length > 0) {
								v_eq = m.Groups[3].Value.Replace("*", "");
							}
							var randmacrostmp = new List<string>();
							// For each option, a joined combination is built that starts with it
							// and is followed by v-1 other options taken from a shuffled queue.
							// For {x|y|z}**2**, this might give "x z", "y x", "z y". These
							// combinations replace the plain options.
							foreach(string chmac in macros.OrderBy(n => System.Guid.NewGuid()).ToArray()){
								if(worker.CancellationPending) { e.Cancel = true; break; }
								var aeq_tmp = new List<string>{ chmac };
								var buffeq = new Queue<string>();
								foreach(string randmac in macros.OrderBy(n => System.Guid.NewGuid()).ToList()) {
									buffeq.Enqueue(randmac);
								}
								int iteq = 1;
								while(iteq!=v) {
									var match_arrtmp = buffeq.Dequeue();
									if(match_arrtmp!=chmac) {
										aeq_tmp.Add(match_arrtmp);
										iteq++;
									}
								}
								randmacrostmp.Add(String.Join(v_eq, aeq_tmp));
							}
							macros = randmacrostmp.ToArray();
						}
						// The placeholder name carries a running index, so each group, even one
						// repeated verbatim, gets its own dictionary entry. Only the first literal
						// occurrence is replaced each time.
						new_temp = "_zTMPLz_"+row.ToString()+"_/zTMPLz_";
						dict_eq.Add(new_temp, macros);
						original = re.Replace(original, new_temp, 1);
						row++;
					} else {
						original = re.Replace(original, "", 1);
					}
				}
			}
			if(dict_eq.Count > 0) {
				ulong local_needrow = needrow;
				int local_inf_loop = inf_loop;
				var pattern = @"_zTMPLz_(.*?)_/zTMPLz_";
				string buff_txt, out_choice;
				for(ulong x_eq = 0; x_eq < limit; x_eq++) {
					if(worker.CancellationPending) { e.Cancel = true; break; }
					// Progress is computed before the current row is counted. With 250 of 1000
					// rows found, it reports 25.
					int step = System.Convert.ToInt32((good_row.Count / (double)needrow)*100d);
					buff_txt = new string(original);
					// Ten passes expand placeholders that appear inside chosen options. Each
					// placeholder is replaced everywhere with one random choice of its options.
					for(int itereq = 0; itereq < min_eq; itereq++) {
						if(worker.CancellationPending) { e.Cancel = true; break; }
						for(Match m = Regex.Match(buff_txt, pattern, RegexOptions.Compiled); m.Success; m=m.NextMatch()) {
							if(worker.CancellationPending) { e.Cancel = true; break; }
							out_choice = dict_eq[m.Groups[0].Value].ToArray().OrderBy(n => System.Guid.NewGuid()).ToArray()[0];
							buff_txt = buff_txt.Replace(m.Groups[0].Value, out_choice);
						}
					}
					// A stop during expansion leaves placeholders in buff_txt, so that row is not kept.
					if(worker.CancellationPending) { e.Cancel = true; break; }
					if(!good_row.Contains(buff_txt)) {
						good_row.Add(buff_txt);
						local_needrow--;
						// A new unique row resets the duplicate countdown, so generation stops
						// only after inf_loop repeats in a row.
						local_inf_loop = inf_loop;
						(sender as BackgroundWorker).ReportProgress(step);
					} else {
						local_inf_loop--;
					}
					if(local_needrow == 0 || local_inf_loop == 0) {
						(sender as BackgroundWorker).ReportProgress(100);
						break;
					}
				}
				e.Result = good_row.Count;
			}
		}
		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			pbCalculationProgress.Value = e.ProgressPercentage;
		}
		/// <summary>
		/// This runs after cancellation or an error as well, so the rows found before stopping are
		/// still appended; an error is reported first.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			StarGen.Content = "Начать генерацию";
			if(e.Error != null) { MessageBox.Show("Ошибка генерации: " + e.Error.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error); }
			ListUpdate(true);
		}
		private void ListUpdate(bool cache = false) {
			if(cache) {
				// good_row entries are joined and re-split on CRLF, so a generated text containing
				// line breaks, like template 1, becomes several list rows.
				originaltxt+="\r\n"+String.Join("\r\n",good_row);
				ImportToTable(originaltxt.Split("\r\n", System.StringSplitOptions.RemoveEmptyEntries).ToList());
			}
			StatuBar.Text = UpdateStatusBar(OutListArt.Items.Count.ToString(), OutListArt.SelectedItems.Count.ToString());
		}
		private void KillWorker() {
			worker.CancelAsync();
		}
		/// <summary>
		/// A second click while the worker runs only requests cancellation. The filter is reset in
		/// both cases.
		/// </summary>
		private void Button_ClickGen(object sender, RoutedEventArgs e) {
			ResetFilter();
			if(worker.IsBusy) {
				KillWorker();
				StarGen.Content = "Начать генерацию";
				return;
			}
			if(InText.Text.Length == 0) { return; }
			StarGen.Content = "Остановить";
			// Clearing good_row ensures the completion handler appends only this run's rows.
			good_row.Clear();
			original = InText.Text;
			// Non-digits are stripped first, so "1 000" parses as 1000. A failed parse, such as
			// empty or too-large input, leaves 0, which is then replaced by 100.
			ulong.TryParse(Regex.Replace(NeedRow.Text, @"[^0-9]", "", RegexOptions.Compiled|RegexOptions.IgnoreCase), out needrow);
			if(needrow < 0 || needrow == 0) { NeedRow.Text = "100"; needrow = 100; }
			if(needrow > limit) {
				needrow = limit;
				MessageBox.Show("Глобальный лимит не более 18446744073709551615 строк. Генерация будет ограничена глобальным лимитом.", "Предупреждение");
			}
			pbCalculationProgress.Value = 0;
			worker.RunWorkerAsync();
		}
		private void OutText_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			ListUpdate();
		}

		private void type_gen_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Switching the generator type overwrites whatever is in the template box.
			InText.Text = templates[((ComboBoxItem) type_gen.SelectedItem).Tag.ToString()];
		}

		private void ArticleSplitter_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if(ArticleSplitterCustom == null) { return; }
			ArticleSplitterCustom.IsEnabled = false;
			// Only the custom entry (tag 5) enables the custom separator box. Any other choice
			// disables it again.
			if(((ComboBoxItem) ArticleSplitter.SelectedItem).Tag.ToString() == "5") {
				ArticleSplitterCustom.IsEnabled = true;
			}
		}
	}
}
