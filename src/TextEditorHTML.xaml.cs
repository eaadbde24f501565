/*
 * Edits one entry of a project's text list. The caller passes the row id, its text and the name
 * of the list's table; Save writes the text back through Sqlite.UpdateDesc and closes with
 * DialogResult true, so the caller reloads the list. Cancel and Escape close with no result.
 */
using System.Windows;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для TextEditorHTML.xaml
    /// </summary>
    public partial class TextEditorHTML : Window
    {
        /// <summary>
        /// Row id and table of the entry, kept for the save.
        /// </summary>
        private readonly int id;
        private readonly string table;

        public TextEditorHTML(int id, string text, string table)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.id = id;
            this.table = table;
            this.text.Text = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Sqlite.UpdateDesc(id, text.Text, table);
            this.DialogResult = true;
        }
    }
}
