/*
 * Checks what the main form shows at start and after the language or view changes. The home page
 * address is built from the installation GUID, the execution id handed out by the site, and the
 * language. The tests also cover the French and English toolbar texts, the help page of the
 * language, and the reload done by Refresh.
 */
using System.Drawing;
using System.Windows.Forms;
using Adx.Base;
using App.Client.Controls;
using Xunit;

namespace Tests
{
    public class StartTests : AppTest
    {
        WebBrowserControl Home => Field<WebBrowserControl>(_form, "_webBrowserControl");

        [Fact]
        public void StartsInEnglishOnTheHomePageOfThisExecution()
        {
            StartForm();
            Assert.Equal("Home", Field<ToolStripButton>(_form, "_toolStripBtnHome").Text);
            // The site numbers executions from 1, so a positive id shows the start-up call reached
            // it.
            Assert.True(AppManager.InstallExecutionId > 0);
            Assert.Equal(SiteURL + "Home?guid=" + DataManager.GetGUID() + "&installExecutionId=" + AppManager.InstallExecutionId + "&language=en", Home.BrowserUri.ToString());
            Assert.True(Home.Visible);
        }

        [Fact]
        public void StartsWithNoSiteAnswering()
        {
            // Set after the base constructor has pointed the test at the site. Nothing listens on
            // port 1, so the start must fall back to id 0 and still navigate home.
            Tool.WebSiteURL = "http://localhost:1/";
            StartForm();
            Assert.Equal(0, AppManager.InstallExecutionId);
            Assert.Contains("installExecutionId=0", Home.BrowserUri.ToString());
        }

        [Fact]
        public void LanguageChangesTheToolbarAndTheHomeAddress()
        {
            StartForm();
            Click(_form, "_toolStripMenuItemLanguageFrench");
            Assert.Equal("Accueil", Field<ToolStripButton>(_form, "_toolStripBtnHome").Text);
            Assert.EndsWith("language=fr", Home.BrowserUri.ToString());
            Click(_form, "_toolStripMenuItemLanguageEnglish");
            Assert.Equal("Markets", Field<ToolStripButton>(_form, "_toolStripBtnMarkets").Text);
            Assert.EndsWith("language=en", Home.BrowserUri.ToString());
        }

        [Fact]
        public void HelpShowsThePageOfTheLanguageThenHomeComesBack()
        {
            StartForm();
            Click(_form, "_toolStripMenuItemLanguageFrench");
            Click(_form, "_toolStripBtnHelp");
            HelpControl help = Field<HelpControl>(_form, "_helpControl");
            Assert.True(help.Visible);
            // French was chosen before Help, so the help page must be fr.html.
            Assert.EndsWith("Help/fr.html", help.BrowserUri.ToString());
            Assert.Equal(Color.DeepSkyBlue, Field<ToolStripButton>(_form, "_toolStripBtnHelp").BackColor);
            Click(_form, "_toolStripBtnHome");
            Assert.True(Home.Visible);
            Assert.False(help.Visible);
            Assert.Equal(Color.White, Field<ToolStripButton>(_form, "_toolStripBtnHelp").BackColor);
        }

        [Fact]
        public void RefreshReloadsTheViews()
        {
            StartForm();
            Click(_form, "_toolStripBtnMarkets");
            Assert.Empty(Rows(Splitted, "_productList"));
            // Imported behind the open view, which stays empty until Refresh reloads it.
            ImportSiteFile("P1", "XLON");
            Click(_form, "_toolStripBtnRefresh");
            Assert.Equal(2, Rows(Splitted, "_productList").Count);
        }
    }
}
