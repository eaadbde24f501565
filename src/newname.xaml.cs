/*
 * Asks for the name of a new or copied project or site base. The caller passes the preset name
 * and the title, reads filename.Text after ShowDialog returns true and adds the extension itself.
 * OK refuses an empty name; Cancel and Escape close with no result.
 */
using System.Windows;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для newname.xaml
    /// </summary>
    public partial class newname : Window
    {
        public newname(string name, string title)
        {
            InitializeComponent();
            // Needed for WindowStartupLocation="CenterOwner" to centre the dialog on the main
            // window.
            this.Owner = Application.Current.MainWindow;
            this.Title = title;
            filename.Text = name;
            filename.SelectAll();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (filename.Text == "")
            {
                MessageBox.Show("Введите название", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            this.DialogResult = true;
        }
    }
}
