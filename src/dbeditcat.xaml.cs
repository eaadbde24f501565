/*
 * Shows the categories from Sqlite.GetCategors in a list and edits them. Adding, renaming and
 * deleting each write through Sqlite, rebuild the list from the database, refresh the status text
 * and set needreload. Double-click, the context menu and the keys all go to the same methods,
 * which act only on the first selected item. When the window closes, needreload becomes the
 * DialogResult, so the caller knows whether categories changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для dbeditcat.xaml
    /// </summary>
    public partial class dbeditcat : Window                
    {
        /// <summary>
        /// Holds the first selected item, where Key is the category id and Value is the name shown
        /// through DisplayMemberPath; each action assigns it afresh before use.
        /// </summary>
        private KeyValuePair<int, string> kvp;
        /// <summary>
        /// Becomes true after any saved insert, rename or delete, and is never reset while the
        /// window is open.
        /// </summary>
        private bool needreload;
        public dbeditcat()
        {
            InitializeComponent();
            // Needed for WindowStartupLocation="CenterOwner" to centre the dialog on the main
            // window.
            this.Owner = Application.Current.MainWindow;
            ListAllCat.ItemsSource = Sqlite.GetCategors();
            UpdateStatusB();
        }

        private void ListAllCat_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ignores double-clicks that Sqlite.IsListViewItem does not accept for this event.
            if (!Sqlite.IsListViewItem(e)) return;
            OpenPopup();
        }

        private void ListAllCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateStatusB();
        }

        /// <summary>
        /// Used by the context menu's Rename item, so it opens the prompt without the double-click
        /// check.
        /// </summary>
        private void ListAllCat_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            OpenPopup();
        }
        public void NameToClipboard()
        {
            if (ListAllCat.SelectedItems.Count > 0)
            {
                kvp = (KeyValuePair<int, string>)ListAllCat.SelectedItems[0];
                Clipboard.SetText(kvp.Value);
            }
        }

        public void OpenPopup()
        {
            if (ListAllCat.SelectedItems.Count > 0)
            {
                string title = "Переименование";
                kvp = (KeyValuePair<int, string>)ListAllCat.SelectedItems[0];
                var res = Dialog.Prompt("Введите новое название", title, kvp.Value, Dialog.InputType.Text);
                // A null result means the prompt was cancelled, and a blank name is ignored the
                // same way; otherwise the name is trimmed before saving, so "  News " is stored
                // as "News".
                if (res != null && res.ToString().Trim() != "")
                {
                    Sqlite.UpdateNameCatalog(kvp.Key, res.ToString().Trim());
                    ListAllCat.ItemsSource = Sqlite.GetCategors();
                    UpdateStatusB();
                    needreload = true;
                }
            }
        }

        public void DeleteCategory()
        {
            if (ListAllCat.SelectedItems.Count > 0)
            {
                kvp = (KeyValuePair<int, string>)ListAllCat.SelectedItems[0];
                var res = MessageBox.Show("Вы точно хотите удалить категорию? Все сайты в этой категории перейдут в раздел 'Нет категории'", "Удаление категории " + kvp.Value, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                // No is the default button, so any answer but Yes leaves the category in place.
                if (res != MessageBoxResult.Yes) return;
                Sqlite.DeleteCatalog(kvp.Key);
                ListAllCat.ItemsSource = Sqlite.GetCategors();
                needreload = true;
                UpdateStatusB();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            NameToClipboard();
        }
        private void ListAllCat_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Needs Control alone, so Ctrl+Shift+C does not copy.
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
                NameToClipboard();

            if (e.Key == Key.Delete)
                DeleteCategory();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            //удаление категории            
            DeleteCategory();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Escape and the title-bar close button both pass through here, so either one reports
            // the change flag.
            this.DialogResult = needreload;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // An empty or blank box is rejected; unlike rename, the text is inserted without
            // trimming.
            if (NewCatName.Text.Trim() != "")
            {
                Sqlite.InsertCatalog(NewCatName.Text);
                needreload = true;
                ListAllCat.ItemsSource = Sqlite.GetCategors();
                NewCatName.Text = "";
                UpdateStatusB();
            }
            else
            {
                MessageBox.Show("Введите название категории", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void UpdateStatusB()
        {
            // Both counts are passed as strings, and Sqlite.UpdateStatusBar builds the shown text.
            StatuBar.Text = Sqlite.UpdateStatusBar(ListAllCat.Items.Count.ToString(), ListAllCat.SelectedItems.Count.ToString());
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                // Marks Escape handled so the closing window's controls do not process it further.
                e.Handled = true;
            }
        }
    }
}
