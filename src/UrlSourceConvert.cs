/*
 * Turns the address a WebView2 reports into the text of the address bar: the host in Unicode
 * rather than its xn-- form and the rest percent-decoded, the same text CheckUrl shows when a
 * navigation starts. Only ConvertBack is used.
 */
using System;
using System.Globalization;
using System.Web;
using System.Windows.Data;

namespace GetManySubmits
{
    public class UrlSourceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Never throws: an address that does not parse comes back as it is, null as "".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string url = value?.ToString() ?? "";
            try
            {
                Uri uri = new(url);
                if (uri.Host != "")
                {
                    url = url.Replace(uri.Host, Sqlite.idn.GetUnicode(uri.Host));
                }
                return HttpUtility.UrlDecode(url);
            }
            catch
            {
                return url;
            }
        }
    }
}
