/*
 * Lists stored filters of the type chosen in TypeList and narrows them by name as the user types.
 * SearchSys with clear_cache true reloads rows from the database for the selected type key.
 * Without it, only the name filter on the current view is reapplied; either way the status bar
 * then shows the visible and selected counts. Delete, status change, edit and add act on the
 * selection or open filteredit, and after a confirmed change they reload through SearchSys(true).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GetManySubmits {
	public partial class filters : Window {
		public filters() {
			InitializeComponent();
			this.Owner = Application.Current.MainWindow;

			TypeList.ItemsSource = Sqlite.Flist;
			// Selecting index 0 raises TypeList_SelectionChanged, which performs the first load.
			TypeList.SelectedIndex = 0;
			SearchBox.Focus();
		}

		private void SearchBox_TextChanged(object sender, TextChangedEventArgs e) {
			SearchSys();
		}

		public void SearchSys(bool clear_cache = false) {
			if (clear_cache) {
				KeyValuePair<string, string> valuepair = (KeyValuePair<string, string>)TypeList.SelectedItem;
				// Clearing ItemsSource first makes the list drop its old view before the new rows
				// are bound.
				ListAllDB.ItemsSource = null;
				ListAllDB.ItemsSource = Sqlite.GetDBFilters(valuepair.Key);
			}

			// The filter belongs to the default view of the current source, so it is set again
			// after every reload.
			ICollectionView dataView = CollectionViewSource.GetDefaultView(ListAllDB.ItemsSource);
			dataView.Filter = delegate (object e) {
				var item = e as Sqlite.DBfilters;
				// Case-insensitive substring match on the name; an empty search box matches every
				// row.
				return item.name.Contains(this.SearchBox.Text, StringComparison.CurrentCultureIgnoreCase);
			};

			// Items reflects the filtered view, so the first number is the count shown, not the
			// count loaded.
			StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
		}

		public void DelSelectedItems() {
			//Count selection items
			if (ListAllDB.SelectedItems.Count > 0) {
				// Default button is No; IDs are gathered before the answer is checked, so a
				// refusal simply discards them.
				MessageBoxResult delQ = MessageBox.Show("Удалить выбранные фильтры?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
				//Массив для передачи ID для удаления
				List<int> ids = new List<int>();

				foreach (Sqlite.DBfilters filter in ListAllDB.SelectedItems) {
					ids.Add(filter.id);
				}

				//пойдем или нет?
				if (delQ != MessageBoxResult.Yes) {
					return;
				}

				Sqlite.DelFilter(ids);
				SearchSys(true);
			}
		}

		/// <summary>
		/// status is written as given to every selected row; the menu passes 1 to enable and 0 to
		/// disable, matching the values filteredit saves.
		/// </summary>
		public void UpdateSelectedItems(int status) {
			//Count selection items
			if (ListAllDB.SelectedItems.Count > 0) {
				MessageBoxResult statusQ = MessageBox.Show("Изменить статус выбранных фильтров?", "Выбрано: " + ListAllDB.SelectedItems.Count.ToString() + " шт.", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
				//Массив для передачи ID для изменения статуса
				List<int> ids = new List<int>();

				foreach (Sqlite.DBfilters filter in ListAllDB.SelectedItems) {
					ids.Add(filter.id);
				}

				//пойдем или нет?
				if (statusQ != MessageBoxResult.Yes) {
					return;
				}

				Sqlite.UpdateStatusFilter(ids, status);
				SearchSys(true);
			}
		}


		private void MenuItem_Click_1(object sender, RoutedEventArgs e) {
			DelSelectedItems();
		}

		private void ListAllDB_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Delete) {
				DelSelectedItems();
			}
		}

		private void ListAllDB_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			EditFilter();
		}

		/// <summary>
		/// Only the first selected row is edited; with nothing selected no dialog opens.
		/// </summary>
		void EditFilter() {
			int editid = 0;
			//Count selection items
			if (ListAllDB.SelectedItems.Count > 0) {
				//достаем только первый попавшийся ID
				foreach (Sqlite.DBfilters filter in ListAllDB.SelectedItems) {
					editid = filter.id;
					break;
				}

				filteredit addWindow = new filteredit(editid);
				bool? dialogResult = addWindow.ShowDialog();
				//обновить данные после редактирования данных
				if (dialogResult == true) {
					// After an edit the global filters are refreshed before the list reloads;
					// adding a filter below only reloads the list.
					Sqlite.UpdateGlobalFilters();
					SearchSys(true);
				}
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			filteredit addWindow = new filteredit();
			bool? dialogResult = addWindow.ShowDialog();
			//обновить данные после добавления данных
			if (dialogResult == true) {
				SearchSys(true);
			}
		}

		private void TypeList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			SearchSys(true);
		}

		private void ListAllDB_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			StatuBar.Text = Sqlite.UpdateStatusBar(ListAllDB.Items.Count.ToString(), ListAllDB.SelectedItems.Count.ToString());
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e) {
			EditFilter();
		}

		private void MenuItem_Click_2(object sender, RoutedEventArgs e) {
			UpdateSelectedItems(1);
		}

		private void MenuItem_Click_3(object sender, RoutedEventArgs e) {
			UpdateSelectedItems(0);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				this.Close();
				e.Handled = true;
			}
		}

		private void Button_Click_1(object sender, RoutedEventArgs e) {
			// Clearing the text raises SearchBox_TextChanged, which reapplies the filter and shows
			// all rows.
			SearchBox.Text = "";
		}
	}
}
