/*
 * Drives the analyze screens of the main form through their private controls. The script editor
 * saves, refuses and deletes scripts. The script search and the technical search fill the product
 * list, and help takes over from a search view. The evaluator's gain and moving average are
 * checked on a fixed series. Most tests click buttons by field name, then read back lists, labels
 * and the saved data.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using App.Client.Controls;
using Xunit;

namespace Tests
{
    public class AnalyzeTests : AppTest
    {
        /// <summary>
        /// Evaluated on each use, so it reads the editor of whichever form the current test
        /// started.
        /// </summary>
        AnalyzeScriptMainControl Editor => Field<AnalyzeScriptMainControl>(_form, "_analyzeScriptMainControl");

        [Fact]
        public void AdxScriptSavesRefusesAScriptThatDoesNotParseAndDeletes()
        {
            StartForm();
            Click(_form, "_toolStripBtnAdxScript");
            Click(Editor, "_btnNew");
            Field<TextBox>(Editor, "_textName").Text = "Above";
            Field<TextBox>(Editor, "_textParameters").Text = "Period=3";
            Field<TextBox>(Editor, "_textScript").Text = "Close > SMA(Period)";
            Click(Editor, "_btnSave");
            Analyze analyze = Assert.Single(DataManager.Data.Analyzes);
            Assert.Equal("Close > SMA(Period)", analyze.Script);
            Click(Editor, "_btnNew");
            Field<TextBox>(Editor, "_textName").Text = "Broken";
            // The expression stops after the operator. Saving it must leave a status other than
            // the success text and keep the single saved analyze.
            Field<TextBox>(Editor, "_textScript").Text = "Close >";
            Click(Editor, "_btnSave");
            Assert.NotEqual("Saved.", Field<Label>(Editor, "_labelStatus").Text);
            Assert.NotEmpty(Field<Label>(Editor, "_labelStatus").Text);
            Assert.Single(DataManager.Data.Analyzes);
            Editor.ShowAnalyze(analyze.AnalyzeId);
            Click(Editor, "_btnDelete");
            Assert.Empty(DataManager.Data.Analyzes);
        }

        [Fact]
        public void AdxSearchListsTheProductsTheAnalyzeFindsAndEditOpensIt()
        {
            StartForm();
            ImportSiteFile("P1", "XPAR");
            ImportSiteFile("P1", "XLON");
            DataManager.SaveAnalyze(new Analyze { Name = "Above", Parameters = "Period=3", Script = "Close > SMA(Period)" });
            Click(_form, "_toolStripBtnAdxSearch");
            Click(Splitted, "_btnSearch");
            // Recomputes the expected hits by hand. SMA(3) here averages the last three closes,
            // the last one included, so a product matches when its last close beats that mean.
            var expected = DataManager.Data.Products.Where(p =>
            {
                var closes = DataManager.GetDailyQuotes(p.ProductId).Select(q => q.Close).ToList();
                return closes.Last() > closes.Skip(closes.Count - 3).Average();
            }).Select(p => p.Code);
            Assert.NotEmpty(expected);
            // The list must keep the order of DataManager.Data.Products, not only hold the same
            // set.
            Assert.Equal(expected, Rows(Splitted, "_productList").Select(r => r[0]));
            Click(Splitted, "_btnEdit");
            Assert.True(Editor.Visible);
            Assert.Equal("Above", Field<TextBox>(Editor, "_textName").Text);
            Assert.Equal(Color.DeepSkyBlue, Field<ToolStripButton>(_form, "_toolStripBtnAdxScript").BackColor);
        }

        [Fact]
        public void TechnicalSearchListsMatchesOrShowsWhyTheExpressionFails()
        {
            StartForm();
            ImportSiteFile("P1", "XPAR");
            Click(_form, "_toolStripBtnTechnicalSearch");
            Field<TextBox>(Splitted, "_textBox").Text = "Close > 100 && Volume > 0";
            Click(Splitted, "_btnSearch");
            Assert.Equal(new[] { "ORA" }, Rows(Splitted, "_productList").Select(r => r[0]));
            // An unknown name must be reported in the status label and leave the list empty rather
            // than showing the previous matches.
            Field<TextBox>(Splitted, "_textBox").Text = "Close > Unknown";
            Click(Splitted, "_btnSearch");
            Assert.Contains("Unknown", Field<Label>(Splitted, "_labelStatus").Text);
            Assert.Empty(Rows(Splitted, "_productList"));
        }

        [Fact]
        public void HelpFromASearchModeIsHighlighted()
        {
            StartForm();
            Click(_form, "_toolStripBtnTechnicalSearch");
            Click(Splitted, "_btnHelp");
            Assert.True(Field<HelpControl>(_form, "_helpControl").Visible);
            Assert.False(Splitted.Visible);
            Assert.Equal(Color.DeepSkyBlue, Field<ToolStripButton>(_form, "_toolStripBtnHelp").BackColor);
            Assert.Equal(Color.White, Field<ToolStripButton>(_form, "_toolStripBtnTechnicalSearch").BackColor);
        }

        [Fact]
        public void GainSellsOnAFalseDayAndOnTheLastDayAndSmaTakesTheDaysThatExist()
        {
            // Closes 10, 12, 9, 15, 15 on five days in a row. With Level=10 the condition is
            // false, true, false, true, true. The expected -0.25 fits buying at 12 and selling at
            // 9 when it turns false (9/12 - 1), then buying at 15 and selling at 15 on the last
            // day for no change.
            DailyQuote[] quotes = new[] { 10.0, 12, 9, 15, 15 }.Select((c, i) => new DailyQuote { Date = new DateTime(2026, 1, 1).AddDays(i), Close = c }).ToArray();
            Assert.Equal(-0.25, new AnalyzeEvaluator("Close > Level", "Level=10").Gain(quotes), 6);
            // With only two days, SMA(3) averages the days that exist: (10 + 12) / 2 = 11, and 12
            // > 11 matches. With three, (10 + 12 + 9) / 3 is about 10.33, and 9 does not match.
            Assert.True(new AnalyzeEvaluator("Close > SMA(3)", "").Matches(quotes.Take(2).ToList()));
            Assert.False(new AnalyzeEvaluator("Close > SMA(3)", "").Matches(quotes.Take(3).ToList()));
        }
    }
}
