/*
 * Puts text on the clipboard twice: as HTML, in the clipboard's HTML format with the header of
 * byte offsets that format requires, and as plain text. Pages that read HTML on paste get the
 * markup, the others the text.
 */
using System.Text;
using System.Windows;

namespace GetManySubmits
{
    internal static class ClipboardHelper
    {
        private const string Header = "Version:0.9\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\nStartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";
        private const string StartFragment = "<html><body>\r\n<!--StartFragment-->";
        private const string EndFragment = "<!--EndFragment-->\r\n</body></html>";

        /// <summary>
        /// The offsets count UTF-8 bytes from the start of the header, the encoding in which WPF
        /// stores the HTML format. The header has the same length whatever the numbers, as they
        /// are padded to ten digits.
        /// </summary>
        public static void CopyToClipboard(string html, string text)
        {
            int startHtml = string.Format(Header, 0, 0, 0, 0).Length;
            int startFragment = startHtml + Encoding.UTF8.GetByteCount(StartFragment);
            int endFragment = startFragment + Encoding.UTF8.GetByteCount(html);
            int endHtml = endFragment + Encoding.UTF8.GetByteCount(EndFragment);

            DataObject dataObject = new();
            dataObject.SetData(DataFormats.Html, string.Format(Header, startHtml, endHtml, startFragment, endFragment) + StartFragment + html + EndFragment);
            dataObject.SetData(DataFormats.UnicodeText, text);
            Clipboard.SetDataObject(dataObject, true);
        }
    }
}
