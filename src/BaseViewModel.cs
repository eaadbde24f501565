/*
 * Holds the display state of one tab as bindable properties: title, favicon, two visibilities, an
 * automatic-registration flag and the page address. Each setter stores a new value and raises
 * PropertyChanged with the property name only when the value differs from the stored one. Bound
 * controls therefore refresh only on real changes and never receive redundant notifications.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GetManySubmits
{
    internal class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Initial title of a fresh tab, shown until something assigns Title.
        /// </summary>
        private string _Title = "Новая закладка";
        private BitmapFrame _Favicon;
        /// <summary>
        /// TitleLoading and DocIcon start at the Visibility default, Visible, while Autoreg starts
        /// Hidden.
        /// </summary>
        private Visibility _TitleLoading;
        private Visibility _DocIcon;
        private Visibility _Autoreg = Visibility.Hidden;
        private Uri _Source;

        public string Title
        {
            get { return _Title; }
            set
            {
                if (value != _Title)
                {
                    _Title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public BitmapFrame Favicon
        {
            get { return _Favicon; }
            set
            {
                // BitmapFrame has no == of its own, so this is a reference comparison: a new frame
                // instance raises a change even if it shows the same image.
                if (value != _Favicon)
                {
                    _Favicon = value;
                    NotifyPropertyChanged("Favicon");
                }
            }
        }

        public Visibility TitleLoading
        {
            get { return _TitleLoading; }
            set
            {
                if (value != _TitleLoading)
                {
                    _TitleLoading = value;
                    NotifyPropertyChanged("TitleLoading");
                }
            }
        }

        public Visibility DocIcon
        {
            get { return _DocIcon; }
            set
            {
                if (value != _DocIcon)
                {
                    _DocIcon = value;
                    NotifyPropertyChanged("DocIcon");
                }
            }
        }

        public Visibility Autoreg
        {
            get { return _Autoreg; }
            set
            {
                if (value != _Autoreg)
                {
                    _Autoreg = value;
                    NotifyPropertyChanged("Autoreg");
                }
            }
        }

        public Uri Source
        {
            get { return _Source; }
            set
            {
                // Null is ignored, so once Source is set it can't be cleared. Uri's != compares
                // addresses by value, so assigning an equal Uri raises nothing.
                if ((value != _Source) && (value != null))
                {
                    _Source = value;
                    NotifyPropertyChanged("Source");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would fill the name if the argument were omitted, but the setters here
        /// pass it explicitly.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
