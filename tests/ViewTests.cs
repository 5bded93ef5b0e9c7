/*
 * Checks the views of the split panel: products and quotes of a market, the bookmark list, the
 * history of viewed products and the registration form. Each test works through the panel's own
 * controls: its place combo, product list and bookmark check box. Registration data is read back
 * through a fresh DataManager.
 */
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data;
using Xunit;

namespace Tests
{
    public class ViewTests : AppTest
    {
        [Fact]
        public void MarketsListsProductsAndTheQuotesOfTheOneSelected()
        {
            StartForm();
            ImportSiteFile("P1", "XLON");
            ImportSiteFile("P1", "XPAR");
            Click(_form, "_toolStripBtnMarkets");
            // XPAR was imported second, so it is the second entry of the place combo.
            Field<ComboBox>(Splitted, "_comboBox").SelectedIndex = 1;
            var products = Rows(Splitted, "_productList");
            Assert.Equal(new[] { "AIR", "BNP", "ORA" }, products.Select(r => r[0]));
            // Columns are code, name, last close and the date of that close.
            Assert.Equal(new[] { "ORA", "Orange", "122.73", "2026-11-27" }, products[2]);
            Select(Splitted, "_productList", 2);
            var quotes = Rows(Splitted, "_quoteList");
            Assert.Equal(20, quotes.Count);
            // Quotes are listed newest first.
            Assert.Equal("2026-11-27", quotes[0][0]);
            Assert.Equal("2026-11-26", quotes[1][0]);
        }

        [Fact]
        public void BookmarkListsTheCheckedProducts()
        {
            StartForm();
            ImportSiteFile("P1", "XPAR");
            Click(_form, "_toolStripBtnMarkets");
            CheckBox bookmark = Field<CheckBox>(Splitted, "_checkBoxBookmark");
            Select(Splitted, "_productList", 0);
            // The check box acts on the product selected just before, here AIR and then ORA.
            bookmark.Checked = true;
            Select(Splitted, "_productList", 2);
            bookmark.Checked = true;
            Click(_form, "_toolStripBtnBookmark");
            Assert.Equal(new[] { "AIR", "ORA" }, Rows(Splitted, "_productList").Select(r => r[0]));
            Select(Splitted, "_productList", 0);
            Assert.True(bookmark.Checked);
            bookmark.Checked = false;
            // In the bookmark view, unchecking removes the product from the list at once, without
            // Refresh.
            Assert.Equal(new[] { "ORA" }, Rows(Splitted, "_productList").Select(r => r[0]));
        }

        [Fact]
        public void HistoryListsTheLastViewedFirst()
        {
            StartForm();
            ImportSiteFile("P1", "XPAR");
            Click(_form, "_toolStripBtnMarkets");
            Select(Splitted, "_productList", 0);
            Select(Splitted, "_productList", 1);
            Click(_form, "_toolStripBtnHistory");
            // BNP was viewed last, so it comes first.
            Assert.Equal(new[] { "BNP", "AIR" }, Rows(Splitted, "_productList").Select(r => r[0]));
        }

        [Fact]
        public void RegistrationSavesEmailAndSerialKeyAndRefusesAnEmptyField()
        {
            StartForm();
            Click(_form, "_toolStripBtnRegistration");
            Assert.True(Splitted.Visible);
            Assert.False(Field<Control>(_form, "_webBrowserControl").Visible);
            TextBox email = Field<TextBox>(Splitted, "_textBox"), key = Field<TextBox>(Splitted, "_textBoxSerialKey");
            Assert.True(email.Visible && key.Visible);
            email.Text = "user@example.org";
            Click(Splitted, "_btnSave");
            // A save with the serial key empty is refused, and nothing is stored.
            Assert.Equal("Every field is required.", Field<Label>(Splitted, "_labelStatus").Text);
            Assert.Equal("", new DataManager().GetEmail());
            key.Text = "KEY-1";
            Click(Splitted, "_btnSave");
            DataManager restarted = new DataManager();
            Assert.Equal("user@example.org", restarted.GetEmail());
            Assert.Equal("KEY-1", restarted.GetSerialKey());
        }
    }
}
