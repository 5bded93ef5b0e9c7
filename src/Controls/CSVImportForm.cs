/*
 * Reads the CSV quotes in the constructor but builds the window only in SetKernel, since the
 * labels need the AppManager's texts. A read-only grid previews the records, and a label shows the
 * counts of lines read and skipped. The combo offers the known exchange places but also accepts a
 * typed name.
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
    /// Previews the quotes read from a CSV file and imports them into an existing exchange place
    /// or into a new one named in the box.
    /// </summary>
    public class CSVImportForm : KernelForm
    {
        readonly List<QuoteRecord> _records;
        readonly int _skipped;
        ComboBox _comboExchangePlace;
        Button _btnImport;

        public CSVImportForm(string fileName)
        {
            _records = CSVReader.ReadQuotes(fileName, out _skipped);
        }

        public override void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            base.SetKernel(appManager, splittedControl, mainForm);
            InitializeComponent();
        }

        /// <summary>
        /// Grid columns exist only once binding completes, so ProductId is hidden in
        /// DataBindingComplete. Import stays disabled when no record was read.
        /// </summary>
        void InitializeComponent()
        {
            Text = _appManager.GetText(Localization.Form.FormCSVImport);
            Size = new Size(800, 500);
            DataGridView grid = FormLayout.Add(this, new DataGridView { Dock = DockStyle.Fill, DataSource = _records, ReadOnly = true, AllowUserToAddRows = false });
            grid.DataBindingComplete += (s, e) => grid.Columns[nameof(QuoteRecord.ProductId)].Visible = false;
            FlowLayoutPanel bar = FormLayout.Add(this, new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true });
            FormLayout.Add(bar, new Label(), string.Format(_appManager.GetText(Localization.Misc.LinesRead), _records.Count, _skipped));
            FormLayout.Add(bar, new Label(), _appManager.GetText(Localization.Misc.ExchangePlace));
            _comboExchangePlace = FormLayout.Add(bar, new ComboBox { Width = 250 });
            _comboExchangePlace.Items.AddRange(_appManager.DataManager.Data.ExchangePlaces.ToArray());
            _btnImport = AddButton(Localization.Misc.Import, _btnImport_Click);
            _btnImport.Enabled = _records.Count > 0;
            AddButton(Localization.Misc.Cancel, (s, e) => Close(AppManager.UserAction.Cancel));
        }

        /// <summary>
        /// The exchange place is found by its name, or made.
        /// </summary>
        void _btnImport_Click(object sender, EventArgs e)
        {
            string name = _comboExchangePlace.Text.Trim();
            if (name.Length == 0)
            {
                return;
            }
            // The match is by exact, case-sensitive name. A typed name with no match adds a new
            // place before the quotes are imported.
            ExchangePlace exchangePlace = _appManager.DataManager.Data.ExchangePlaces.FirstOrDefault(ep => ep.Name == name)
                ?? _appManager.DataManager.AddExchangePlace(name, "", name);
            _appManager.DataManager.ImportDailyQuotes(exchangePlace, _records);
            Close(AppManager.UserAction.Import);
        }
    }
}
