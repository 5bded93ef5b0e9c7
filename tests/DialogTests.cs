/*
 * Exercises two dialogs opened over the main form. Parameter calibration tries each value of a
 * range on a built series and stores the best one. The data browser keeps its grid edits on OK and
 * drops them on Cancel. Saved state is read back through a new DataManager as well as through the
 * shown views.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data;
using App.Client.Controls;
using Xunit;

namespace Tests
{
    public class DialogTests : AppTest
    {
        AnalyzeParamsCalibrationForm OpenCalibration(string from, string to, string step)
        {
            StartForm();
            ExchangePlace place = DataManager.AddExchangePlace("Built", "", "Built");
            // Product X with closes 20, 10, 30, 50, 60 on consecutive days, under the analyze
            // Close > Level, whose only parameter starts at 0.
            DataManager.ImportDailyQuotes(place, new[] { 20.0, 10, 30, 50, 60 }.Select((c, i) => new Adx.Data.Import.QuoteRecord { Code = "X", Date = new DateTime(2026, 1, 1).AddDays(i), Close = c }));
            DataManager.SaveAnalyze(new Analyze { Name = "Level", Parameters = "Level=0", Script = "Close > Level" });
            AnalyzeParamsCalibrationForm f = new AnalyzeParamsCalibrationForm();
            f.SetKernel(AppManager, Splitted, _form);
            f.Show();
            Field<ComboBox>(f, "_comboAnalyze").SelectedIndex = 0;
            Field<ComboBox>(f, "_comboParameter").SelectedIndex = 0;
            Field<ComboBox>(f, "_comboExchangePlace").SelectedIndex = 0;
            Field<TextBox>(f, "_textFrom").Text = from;
            Field<TextBox>(f, "_textTo").Text = to;
            Field<TextBox>(f, "_textStep").Text = step;
            Press(f, "Calibrate");
            return f;
        }

        [Fact]
        public void CalibrationListsEachValueAndStoresTheBest()
        {
            AnalyzeParamsCalibrationForm f = OpenCalibration("15", "35", "10");
            Assert.Equal(new[] { "15", "25", "35" }, Rows(f, "_results").Select(r => r[0]));
            // Gains as fractions. The expected values fit buying when the close rises above Level
            // and selling when it falls back or on the last day. At 15: buy at 20, sell at 10, buy
            // at 30, sell at 60, so (10/20)(60/30) - 1 = 0. At 25: buy at 30, sell at 60, giving
            // 1.0. At 35: buy at 50, sell at 60, giving 0.2.
            Assert.Equal(new[] { 0.0, 1.0, 0.2 }, Rows(f, "_results").Select(r => Math.Round(double.Parse(r[1].TrimEnd('%', ' ')) / 100, 6)));
            Press(f, "OK");
            Assert.Equal(DialogResult.OK, f.DialogResult);
            // 25 has the highest gain, so it becomes the stored parameter value.
            Assert.Equal("Level=25", new DataManager().Data.Analyzes[0].Parameters);
        }

        [Theory]
        [InlineData("35", "15", "10")]
        [InlineData("15", "35", "0")]
        public void CalibrationRefusesAnEmptyRangeOrStep(string from, string to, string step)
        {
            // A reversed range and a zero step both give the same message and no row.
            AnalyzeParamsCalibrationForm f = OpenCalibration(from, to, step);
            Assert.Empty(Rows(f, "_results"));
            Assert.Equal("From must not be greater than To, and Step must be positive.", Field<Label>(f, "_labelStatus").Text);
        }

        DataBrowserForm OpenBrowser(int table)
        {
            StartForm();
            ImportSiteFile("P1", "XPAR");
            Click(_form, "_toolStripBtnMarkets");
            DataBrowserForm f = new DataBrowserForm();
            f.SetKernel(AppManager, Splitted, _form);
            f.Show();
            Field<ComboBox>(f, "_comboTable").SelectedIndex = table;
            Application.DoEvents();
            return f;
        }

        [Fact]
        public void DeletingAProductAndOKRemovesIt()
        {
            DataBrowserForm f = OpenBrowser(1);
            DataGridView grid = Field<DataGridView>(f, "_grid");
            // XPAR holds three products, AIR, BNP and ORA. Removing row 0 through the
            // BindingSource drops AIR.
            Assert.Equal(3, grid.Rows.Count);
            ((BindingSource)grid.DataSource).RemoveAt(0);
            Press(f, "OK");
            Assert.Equal(AppManager.UserAction.OK, f.m_UserAction);
            Click(_form, "_toolStripBtnRefresh");
            Assert.Equal(new[] { "BNP", "ORA" }, Rows(Splitted, "_productList").Select(r => r[0]));
            Assert.Equal(new[] { "BNP", "ORA" }, new DataManager().Data.Products.Select(p => p.Code));
        }

        [Fact]
        public void RenamingAnExchangePlaceAndCancelKeepsTheOldName()
        {
            DataBrowserForm f = OpenBrowser(0);
            Field<DataGridView>(f, "_grid").Rows[0].Cells["Name"].Value = "Renamed";
            Press(f, "Cancel");
            Assert.Equal(AppManager.UserAction.Cancel, f.m_UserAction);
            Assert.Equal("XPAR", new DataManager().Data.ExchangePlaces[0].Name);
            Assert.Equal("XPAR", Field<ComboBox>(Splitted, "_comboBox").Items[0].ToString());
        }
    }
}
