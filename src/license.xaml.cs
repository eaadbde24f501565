/*
 * Shows the passed error text and, in a read-only box, the value Sqlite.VolumeSerialNumber
 * returns.
 */
using System.Windows;

namespace GetManySubmits
{
    public partial class license : Window
    {
        public license(string txt = "")
        {
            this.InitializeComponent();
            error_txt.Text = txt;
            key_txt.Text = Sqlite.VolumeSerialNumber();
        }
    }
}
