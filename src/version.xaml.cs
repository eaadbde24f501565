/*
 * The About window: the program's name and version as the assembly gives them, and whether it
 * runs as the demo (Sqlite.DemoVersion, set by Check_license). Its button opens the license window,
 * which shows the computer key that a licence is made for.
 */
using System.Reflection;
using System.Windows;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для version.xaml
    /// </summary>
    public partial class version : Window
    {
        public version()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            AssemblyName asm = Assembly.GetExecutingAssembly().GetName();
            progname.Text = asm.Name;
            progversion.Text = "Версия " + asm.Version;
            demo.Text = Sqlite.DemoVersion ? "Демо-версия" : "Полная версия";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            new license("Ключ компьютера для получения лицензии:").ShowDialog();
        }
    }
}
