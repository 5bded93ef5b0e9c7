/*
 * Checks the CSV import dialog. It imports into a place typed by name and replaces quotes sharing
 * a date on a second import. It skips lines it cannot read and refuses a file with none. Files
 * come from the site's Data folder or are written into the test's own data folder under the
 * expected header.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Client.Controls;
using Xunit;

namespace Tests
{
    public class ImportTests : AppTest
    {
        CSVImportForm OpenImport(string fileName)
        {
            CSVImportForm f = new CSVImportForm(fileName);
            f.SetKernel(AppManager, Splitted, _form);
            f.Show();
            return f;
        }

        string WriteFile(params string[] lines)
        {
            string fileName = Path.Combine(Adx.Base.Tool.DataFolder, "quotes.csv");
            File.WriteAllLines(fileName, new[] { "Code;Name;Date;Open;High;Low;Close;Volume" }.Concat(lines));
            return fileName;
        }

        [Fact]
        public void ImportsIntoANewExchangePlaceAndReplacesQuotesOfTheSameDate()
        {
            StartForm();
            // Importing the same London file twice must leave one place and the same 40 quotes,
            // not twice as many.
            for (int i = 0; i < 2; i++)
            {
                CSVImportForm f = OpenImport(Path.Combine(SiteData, "P1-XLON.csv"));
                Field<ComboBox>(f, "_comboExchangePlace").Text = "London";
                Click(f, "_btnImport");
                Assert.Equal(AppManager.UserAction.Import, f.m_UserAction);
            }
            Click(_form, "_toolStripBtnMarkets");
            Assert.Equal("London", Field<ComboBox>(Splitted, "_comboBox").Text);
            Assert.Equal(new[] { "BP", "HSBA" }, Rows(Splitted, "_productList").Select(r => r[0]));
            Assert.Single(DataManager.Data.ExchangePlaces);
            Assert.Equal(40, DataManager.Data.DailyQuotes.Count);
        }

        [Fact]
        public void SkipsAnUnreadableLine()
        {
            StartForm();
            // The middle line has a day/month/year date instead of the year-month-day of the
            // others, so it alone is skipped.
            CSVImportForm f = OpenImport(WriteFile("A;Alpha;2026-01-05;1;2;0.5;1.5;100", "B;Beta;05/01/2026;1;2;0.5;1.5;100", "C;Gamma;2026-01-05;1;2;0.5;1.5;100"));
            // The count is shown in a label of the dialog's first FlowLayoutPanel.
            Assert.Contains(f.Controls.OfType<FlowLayoutPanel>().First().Controls.OfType<Label>(), l => l.Text == "2 lines read, 1 skipped");
            Field<ComboBox>(f, "_comboExchangePlace").Text = "Local";
            Click(f, "_btnImport");
            Assert.Equal(new[] { "A", "C" }, DataManager.Data.Products.Select(p => p.Code));
        }

        [Fact]
        public void AFileWithNoReadableLineCannotBeImported()
        {
            StartForm();
            CSVImportForm f = OpenImport(WriteFile("not a quote"));
            // With no readable line the Import button stays disabled, so only Cancel is left.
            Assert.False(Field<Button>(f, "_btnImport").Enabled);
            Press(f, "Cancel");
            Assert.Equal(AppManager.UserAction.Cancel, f.m_UserAction);
            Assert.Empty(DataManager.Data.ExchangePlaces);
        }
    }
}
