/*
 * Lets the user pick a text file, turns each distinct non-empty line into a URI host, and passes
 * the collected hosts to Sqlite.DelUrl. The "..." button fills the read-only path box and enables
 * the load button, so loading normally follows a successful pick. Messages report an empty file or
 * a missing choice.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;

namespace GetManySubmits
{
    /// <summary>
    /// Логика взаимодействия для importblacklist.xaml
    /// </summary>
    public partial class importblacklist : Window
    {
       

        public importblacklist()
        {
            InitializeComponent();
            // The owner makes CenterOwner place the dialog over the application's main window.
            this.Owner = Application.Current.MainWindow;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Текстовый файл (*.txt)|*.txt";
            dialog.InitialDirectory = Sqlite.CurrentDirector;
            if (dialog.ShowDialog() == true)
            {
                filename.Text = dialog.FileName;
                go.IsEnabled = true;
            }
        }

        private void go_Click(object sender, RoutedEventArgs e)
        {
            if (filename.Text!="")
            { 
                // Distinct drops repeated lines before they are read; the count reported is the
                // number of hosts collected, so empty lines and unparsable ones are not counted.
                string[] lines = File.ReadAllLines(filename.Text).Distinct().ToArray();
                string url;
                List<string> finishedurl = new List<string>();
                int count = 0;
                if (lines.Length>0)
                {
                    foreach (var item in lines)
                    {
                        if (item.Length>0)
                        {					  
                            url = Sqlite.CheckHaveHttp(item);
                            // Lines that cannot form a Uri are skipped silently and are not
                            // counted.
                            try
                            {
                                string host = Sqlite.rgxwww.Replace(new Uri(url).Host, "");
                                finishedurl.Add(host);
                                count++;
                            }
                            catch
                            {
                            }
                        }
                    }
                    Sqlite.DelUrl(null, finishedurl);
                    MessageBox.Show("Успешно загружено " + count.ToString() + " шт.");
                    // Setting DialogResult lets a ShowDialog caller see that the load finished.
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Для загрузки выбран пустой файл");
                }
                
            }
            else
            {
                MessageBox.Show("Выберите файл для загрузки");
            }
        }


    }
}
