using System;
using System.IO;
using System.Windows.Forms;

namespace App.Client.Controls
{
    /// <summary>
    /// A web browser filling the panel; setting BrowserUri navigates to it.
    /// </summary>
    public class WebBrowserControl : KernelControl
    {
        readonly WebBrowser _webBrowser = new WebBrowser { Dock = DockStyle.Fill };
        Uri _browserUri;

        public WebBrowserControl()
        {
            Controls.Add(_webBrowser);
        }

        public Uri BrowserUri
        {
            get { return _browserUri; }
            set
            {
                _browserUri = value;
                _webBrowser.Navigate(value);
            }
        }

        public override void RefreshAll()
        {
            BrowserUri = _browserUri;
        }
    }

    /// <summary>
    /// Shows the help page of the current language, Help/en.html or Help/fr.html.
    /// </summary>
    public class HelpControl : WebBrowserControl
    {
        public void ShowHelp()
        {
            BrowserUri = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", _appManager.GetLanguageForURL() + ".html"));
        }
    }
}
