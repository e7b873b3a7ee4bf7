// Stand-in for the WebView control of the Microsoft.Toolkit.Wpf.UI.Controls.WebView package,
// which can't be had here. It keeps only what 005's FilePreview uses: the control itself (x:Name,
// Visibility, IsEnabled), NavigateToString and Dispose. It renders nothing itself: it hosts WPF's
// own WebBrowser and hands the HTML on to it.
using System;
using System.Windows.Controls;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebView : ContentControl, IDisposable
    {
        private readonly WebBrowser _browser = new WebBrowser();

        public WebView()
        {
            Content = _browser;
        }

        /// <summary>
        /// Shows the given HTML document.
        /// </summary>
        public void NavigateToString(string text)
        {
            _browser.NavigateToString(text);
        }

        public void Dispose()
        {
            _browser.Dispose();
        }
    }
}
