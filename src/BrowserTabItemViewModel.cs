/*
 * The model of one browser tab, the DataContext of its BrowserTabItemUC. The tab's code sets the
 * title, favicon and state icons of the tab header through the Handle methods. A tab opened for a
 * page's new window keeps the waiting request and its deferral until its own WebView2 is ready:
 * CompleteNewTabInitialize then hands that WebView2 to the request, so the page opens in the tab,
 * while any other tab goes to the homepage setting.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;

namespace GetManySubmits
{
    internal class BrowserTabItemViewModel : BaseViewModel
    {
        /// <summary>
        /// The new-window request this tab answers and its deferral; null for a tab that was not
        /// opened by a page.
        /// </summary>
        private readonly CoreWebView2NewWindowRequestedEventArgs newWindowRequest;
        private readonly CoreWebView2Deferral newWindowDeferral;

        public BrowserTabItemViewModel()
        {
        }

        /// <summary>
        /// Takes the deferral while the request's handler still runs, so the request waits for the
        /// new tab's WebView2.
        /// </summary>
        private BrowserTabItemViewModel(CoreWebView2NewWindowRequestedEventArgs request)
        {
            newWindowRequest = request;
            newWindowDeferral = request.GetDeferral();
            request.Handled = true;
        }

        public void HandleDocumentTitle(string title)
        {
            Title = title;
        }

        public string GetHandleDocumentTitle()
        {
            return Title;
        }

        public void HandleDocumentTitleLoading(Visibility visibility)
        {
            TitleLoading = visibility;
        }

        public void HandleDocumentDocIcon(Visibility visibility)
        {
            DocIcon = visibility;
        }

        public void HandleDocumentAutoreg(Visibility visibility)
        {
            Autoreg = visibility;
        }

        public void HandleDocumentFavicon(BitmapFrame favicon)
        {
            Favicon = favicon;
        }

        /// <summary>
        /// Called once, when the tab's WebView2 is ready.
        /// </summary>
        public void CompleteNewTabInitialize(CoreWebView2 coreWebView2)
        {
            if (newWindowRequest is null)
            {
                coreWebView2.Navigate(Sqlite.GlobalSettings["homepage"]);
                return;
            }
            newWindowRequest.NewWindow = coreWebView2;
            newWindowDeferral.Complete();
        }

        /// <summary>
        /// Opens the page's new window as a new tab after the others and selects it.
        /// </summary>
        public void HandleNewWindowRequested(CoreWebView2NewWindowRequestedEventArgs e)
        {
            MainWindow.DataContextX.TabCollection.Add(new BrowserTabItemViewModel(e));
            MainWindow.DataContextX.BrowserTabControlSelectedIndex = MainWindow.DataContextX.TabCollection.Count - 1;
        }
    }
}
