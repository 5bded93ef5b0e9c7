/*
 * Covers synchronization with the site. The settings dialog chooses places, and the update imports
 * public places and their analyzes. A place the site does not report public is refused. A progress
 * dialog lists a failed task and goes on. Dialogs opened by a click are answered through OnDialogs
 * before the click returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data.Import;
using App.Client.Controls;
using Xunit;

namespace Tests
{
    public class SynchronizationTests : AppTest
    {
        static ExchangePlaceBase Place(string providerGUID, string internalCode)
        {
            // Builds a place from its provider and internal code only.
            return new ExchangePlaceBase { ProviderGUID = providerGUID, InternalCode = internalCode };
        }

        [Fact]
        public void SettingsChoosesThePlacesToSynchronizeThenOffersTheSynchronization()
        {
            StartForm();
            List<string> listed = null;
            string[] checkedAgain = null;
            bool offered = false;
            // First the settings dialog: record its list, check the first two places and confirm.
            // Then the offer to synchronize that follows is closed and recorded.
            OnDialogs(f =>
            {
                if (!(f is SettingsForm s)) return false;
                CheckedListBox list = Field<CheckedListBox>(s, "_listSync");
                listed = list.Items.Cast<object>().Select(i => i.ToString()).ToList();
                list.SetItemChecked(0, true);
                list.SetItemChecked(1, true);
                Press(s, "OK");
                Assert.Equal(AppManager.UserAction.OK, s.m_UserAction);
                return true;
            }, f => offered = IsMessageBox(f, "Data synchronization"));
            Click(_form, "_toolStripBtnSettings");
            Assert.Equal(3, listed.Count);
            Assert.True(offered);
            OnDialogs(f =>
            {
                if (!(f is SettingsForm s)) return false;
                // Reopened and closed without OK, so the checked items can only come from the
                // choice saved in the first round.
                checkedAgain = Field<CheckedListBox>(s, "_listSync").CheckedItems.Cast<ExchangePlaceBase>().Select(p => p.InternalCode).ToArray();
                s.Close();
                return true;
            }, f => IsMessageBox(f, "Data synchronization"));
            Click(_form, "_toolStripBtnSettings");
            Assert.Equal(new[] { "XPAR", "XLON" }, checkedAgain);
        }

        [Fact]
        public void UpdateImportsThePublicPlacesChosen()
        {
            StartForm();
            DataManager.SetSynchronizedExchangePlaces(new[] { Place("P1", "XPAR"), Place("P1", "XLON") });
            // Waits until the progress dialog enables its Close button, then closes it.
            OnDialogs(f => f is TaskProgressForm && Field<Button>(f, "_btnClose").Enabled && Close(f));
            Click(_form, "_toolStripBtnDataSyncho");
            Assert.Equal(new[] { "XPAR", "XLON" }, DataManager.Data.ExchangePlaces.Select(p => p.InternalCode));
            // 40 of these are the London quotes, as ImportTests shows, so the other 60 come from
            // XPAR.
            Assert.Equal(100, DataManager.Data.DailyQuotes.Count);
            Assert.Equal(new[] { "Above average", "Paris breakout", "London breakout" }, DataManager.Data.Analyzes.Select(a => a.Name));
            Click(_form, "_toolStripBtnMarkets");
            Assert.Equal(2, Field<ComboBox>(Splitted, "_comboBox").Items.Count);
            Assert.Equal(3, Rows(Splitted, "_productList").Count);
        }

        [Fact]
        public void APlaceThatIsNotPublicIsNotImported()
        {
            StartForm();
            DataManager.SetSynchronizedExchangePlaces(new[] { Place("P2", "XPRV") });
            bool syncTab = false;
            // Expected order: a Licence message, then the settings dialog, which must open on its
            // synchronization tab, then the synchronization offer.
            OnDialogs(f => IsMessageBox(f, "Licence"), f =>
            {
                if (!(f is SettingsForm s)) return false;
                syncTab = Field<TabControl>(s, "_tabControl").SelectedTab == Field<TabPage>(s, "_tabSync");
                return Close(s);
            }, f => IsMessageBox(f, "Data synchronization"));
            Click(_form, "_toolStripBtnDataSyncho");
            Assert.True(syncTab);
            Assert.Empty(DataManager.Data.ExchangePlaces);
            Assert.Empty(DataManager.Data.Analyzes);
        }

        [Fact]
        public void AFailedTaskIsListedAndTheNextOneRuns()
        {
            StartForm();
            TaskProgressForm progress = new TaskProgressForm("Sync", "", "", DataManager, false);
            // P9-NONE has no data file on the site, so this task gets a 404. The XLON analyze task
            // after it must still run and add two analyzes.
            progress.AddTask(new HTTPExchangePlaceImportTask(), new Dictionary<string, string> { ["ProviderGUID"] = "P9", ["InternalCode"] = "NONE" });
            progress.AddTask(new HTTPExchangePlaceAnalyzeImportTask(), new Dictionary<string, string> { ["ProviderGUID"] = "P1", ["InternalCode"] = "XLON" });
            progress.Show();
            Application.DoEvents();
            string error = Assert.Single(Field<ListBox>(progress, "_listErrors").Items.Cast<string>());
            Assert.StartsWith("HTTPExchangePlaceImportTask P9-NONE: ", error);
            Assert.Contains("404", error);
            Assert.Equal(2, DataManager.Data.Analyzes.Count);
            Assert.True(progress.Visible);
        }

        /// <summary>
        /// Returns true so a dialog step can close a form and end in one expression.
        /// </summary>
        static bool Close(Form form)
        {
            form.Close();
            return true;
        }
    }
}
