/*
 * Builds the window in SetKernel, then loads the site's index of exchange places. Each entry goes
 * into the checked list, checked when it is already synchronized. OK hands the checked entries to
 * the DataManager and closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data.Import;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// The settings; its sync tab checks, among the site's index entries, the exchange places to
    /// synchronize.
    /// </summary>
    public class SettingsForm : KernelForm
    {
        TabControl _tabControl;
        TabPage _tabSync;
        CheckedListBox _listSync;

        public override void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            base.SetKernel(appManager, splittedControl, mainForm);
            InitializeComponent();
            List<ExchangePlacePublication> entries = new List<ExchangePlacePublication>();
            try
            {
                // A failed download is logged and shown through the shared SplittedControl. The
                // list then stays empty, and the form still opens.
                entries = HTTPExchangePlaceImportTask.GetIndexRecords(Tool.GetCSVIndexFileURL(), Tool.GetTempFolder());
            }
            catch (Exception ex)
            {
                _splittedControl.ShowException(ex);
            }
            List<ExchangePlaceBase> synchronized = _appManager.DataManager.GetAllSynchronizedExchangePlaces();
            foreach (ExchangePlacePublication entry in entries)
            {
                // An entry counts as synchronized only when both its ProviderGUID and its
                // InternalCode match.
                _listSync.Items.Add(entry, synchronized.Any(s => s.ProviderGUID == entry.ProviderGUID && s.InternalCode == entry.InternalCode));
            }
        }

        void InitializeComponent()
        {
            Text = _appManager.GetText(Localization.Form.FormSettings);
            Size = new Size(500, 400);
            _tabControl = FormLayout.Add(this, new TabControl { Dock = DockStyle.Fill });
            _tabSync = FormLayout.Add(_tabControl, new TabPage(), _appManager.GetText(Localization.Misc.Synchronization));
            _listSync = FormLayout.Add(_tabSync, new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true });
            AddButton(Localization.Misc.Cancel, (s, e) => Close(AppManager.UserAction.Cancel));
            AddButton(Localization.Misc.OK, _btnOK_Click);
        }

        public void SelectSyncTab()
        {
            _tabControl.SelectedTab = _tabSync;
        }

        void _btnOK_Click(object sender, EventArgs e)
        {
            // Only the checked entries are passed, as one whole set.
            _appManager.DataManager.SetSynchronizedExchangePlaces(_listSync.CheckedItems.Cast<ExchangePlaceBase>());
            Close(AppManager.UserAction.OK);
        }
    }
}
