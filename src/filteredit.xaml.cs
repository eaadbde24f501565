/*
 * Edits one filter in a modal dialog. The constructor fills the type list and, for a positive id,
 * loads the stored row into the fields. UpdateForm then shows or hides field groups for the chosen
 * type and records its key in typenow. SaveAll checks the fields and trial-runs the patterns as
 * regular expressions, so a bad pattern is reported instead of stored. It then writes one record
 * through Sqlite.UpdateFilters and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GetManySubmits {
	public partial class filteredit : Window {
		/// <summary>
		/// Row id from the caller; the default 0 skips loading and is written back unchanged as the
		/// record's id on save.
		/// </summary>
		readonly int id;
		/// <summary>
		/// Key of the selected type, set by UpdateForm and read by SaveAll to choose which checks
		/// run.
		/// </summary>
		private string typenow;

		public filteredit(int id = 0) {
			InitializeComponent();
			this.Owner = Application.Current.MainWindow;

			// A copy, so removing the empty-key entry leaves Sqlite.Flist itself unchanged for the
			// list window, which shows every entry.
			Dictionary<string, string> FilterOptions = new(Sqlite.Flist);
			FilterOptions.Remove("");
			TypeList.ItemsSource = FilterOptions;
			// Setting the selection raises TypeList_SelectionChanged, which already calls
			// UpdateForm.
			TypeList.SelectedValue = "replace"; //default

			this.id = id;
			if (id > 0) {
				//Если передали ID > 0, то редактируем данные
				var getpost = Sqlite.GetDBFilters("", id);
				name.Text = getpost[0].name;
				find.Text = getpost[0].find;
				replace.Text = getpost[0].replace;
				urls.Text = getpost[0].urls;
				count.IsChecked = Convert.ToBoolean(getpost[0].count);
				status.IsChecked = Convert.ToBoolean(getpost[0].status);
				// UpdateForm casts the selected item, so the stored type is expected to be one of
				// the listed keys.
				TypeList.SelectedValue = getpost[0].type;
			}
			UpdateForm();
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			try {
				if ((sender as ContentControl).IsVisible) {
					(sender as ContentControl).Focus();
					// Focus on name is queued through the dispatcher so it runs after the window
					// has finished showing, not during the visibility change.
					Application.Current.Dispatcher.BeginInvoke(new Action(() => {
						this.name.Focus();
					}));
				}
			} catch { }
		}

		/// <summary>
		/// Preview event, so Escape closes the dialog even when a multi-line text box has focus;
		/// Handled keeps it from reaching that control.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				this.Close();
				e.Handled = true;
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			SaveAll();
		}

		private void UpdateForm() {
			KeyValuePair<string, string> valuepair = (KeyValuePair<string, string>)TypeList.SelectedItem;
			typenow = valuepair.Key;
			// Every group is first reset to visible with its default height and label, so
			// switching from block back to replace restores what an earlier call collapsed.
			GroupFind.Visibility = Visibility.Visible;
			GroupReplace.Visibility = Visibility.Visible;
			GroupCount.Visibility = Visibility.Visible;
			GroupFindRow.Height = new GridLength(1, GridUnitType.Star);
			GroupReplaceRow.Height = new GridLength(1, GridUnitType.Star);
			GroupCountRow.Height = new GridLength(25, GridUnitType.Pixel);
			TextFind.Text = "Найти (поддерживается Regex)";
			TextUrls.Text = "Применять только на URL, иначе на всех (часть URL, отдельная строка)";

			//block
			if (typenow == "block" || typenow == "skip") {
				GroupFind.Visibility = Visibility.Collapsed;
				// A collapsed group also gets a zero row height, so the remaining star rows share
				// the freed space.
				GroupFindRow.Height = new GridLength(0, GridUnitType.Star);
				GroupReplace.Visibility = Visibility.Collapsed;
				GroupReplaceRow.Height = new GridLength(0, GridUnitType.Star);
				GroupCount.Visibility = Visibility.Collapsed;
				GroupCountRow.Height = new GridLength(0, GridUnitType.Star);
				TextUrls.Text = "Список URL (часть URL, отдельная строка)";
			}
			//js
			if (typenow == "js") {
				TextFind.Text = "Код JavasScript (Без тэгов <script>)";
				GroupReplace.Visibility = Visibility.Collapsed;
				GroupReplaceRow.Height = new GridLength(0, GridUnitType.Star);
				GroupCount.Visibility = Visibility.Collapsed;
				GroupCountRow.Height = new GridLength(0, GridUnitType.Star);
			}
		}

		private void SaveAll() {
			// Sample input for the trial runs of the patterns; the replaced result is never saved.
			string finaltext = "Просто текстовка для теста";

			// Only an empty name is refused; a name of spaces passes.
			if (name.Text == "") {
				MessageBox.Show("Название не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			//Слишком просто, проверять нечего
			if (typenow == "block" || typenow == "skip") {
				if (urls.Text == "") {
					MessageBox.Show("URL не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			//Надо проверить Regex
			if (typenow == "replace") {
				if (find.Text == "") {
					MessageBox.Show("Поле 'Найти' не может быть пустым", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				try {
					// Constructing the Regex throws on an invalid pattern; the catch shows the
					// message and aborts the save.
					Regex r = new Regex(find.Text, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
					finaltext = r.Replace(finaltext, replace.Text);
				} catch (Exception ex) {
					MessageBox.Show("Ошибка при замене текста:\r\n" + ex.Message.ToString(), "Ошибка в Regex", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			//проверка URL
			if (urls.Text != "") {
				try {
					Regex r = new Regex(urls.Text, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
					finaltext = r.Replace(finaltext, "");
				} catch (Exception ex) {
					MessageBox.Show("Ошибка в URL:\r\n" + ex.Message.ToString(), "Ошибка в Regex", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			// status and count become 0 or 1, the same values the constructor turns back into
			// checkbox states.
			ObservableCollection<Sqlite.DBfilters> getfilters = new ObservableCollection<Sqlite.DBfilters>() {
				new() {
					id = id,
					name = name.Text,
					find = find.Text,
					replace = replace.Text,
					urls = urls.Text.Trim(),
					status = Convert.ToInt32(status.IsChecked),
					count = Convert.ToInt32(count.IsChecked),
					type = typenow,
				}
			};

			//Обновить данные
			Sqlite.UpdateFilters(getfilters);

			// Tells the caller of ShowDialog that a row was written.
			this.DialogResult = true;
			this.Close();
			return;
		}

		private void TypeList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			UpdateForm();
		}
	}
}
