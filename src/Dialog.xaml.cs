/*
 * A prompt for one line of text. Dialog.Prompt shows the question under the given title with the
 * value preset, in a plain box or, for InputType.Password, a password box, and returns the entered
 * text after OK or null after Cancel or Escape. Callers trim and check the text themselves.
 */
using System.Windows;
using System.Windows.Input;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для Dialog.xaml
    /// </summary>
    public partial class Dialog : Window
    {
        /// <summary>
        /// Kind of box the prompt shows: Password hides the typed characters.
        /// </summary>
        public enum InputType
        {
            Text,
            Password
        }

        private Dialog(string question, string title, string value, InputType type)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.Title = title;
            this.question.Text = question;
            if (type == InputType.Password)
            {
                text.Visibility = Visibility.Collapsed;
                password.Visibility = Visibility.Visible;
                password.Password = value;
                FocusManager.SetFocusedElement(this, password);
            }
            else
            {
                text.Text = value;
                text.SelectAll();
            }
        }

        /// <summary>
        /// Shows the prompt modally; returns the text of the shown box after OK, null otherwise.
        /// </summary>
        public static string Prompt(string question, string title, string value = "", InputType type = InputType.Text)
        {
            Dialog dialog = new(question, title, value, type);
            if (dialog.ShowDialog() != true) return null;
            return type == InputType.Password ? dialog.password.Password : dialog.text.Text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
