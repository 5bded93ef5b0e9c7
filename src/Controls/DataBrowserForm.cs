/*
 * SetKernel copies the shared data and then builds the grid. Picking a table in the combo rebinds
 * the grid to that list of the copy.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Adx.Data;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// Edits a copy of the data in a grid, one table at a time; OK saves the copy, Cancel drops it.
    /// </summary>
    public class DataBrowserForm : KernelForm
    {
        static readonly Enum[] Tables = { Localization.Misc.ExchangePlaces, Localization.Misc.Products, Localization.Misc.DailyQuotes, Localization.Misc.Analyzes };
        DataFile _data;
        ComboBox _comboTable;
        DataGridView _grid;

        public override void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            base.SetKernel(appManager, splittedControl, mainForm);
            // A JSON round trip makes a deep copy, so grid edits and row deletions change only
            // _data until OK.
            _data = JsonConvert.DeserializeObject<DataFile>(JsonConvert.SerializeObject(_appManager.DataManager.Data));
            InitializeComponent();
        }

        /// <summary>
        /// SelectedIndex is set last, once the grid and the handler exist, so the first table is
        /// bound as the form opens.
        /// </summary>
        void InitializeComponent()
        {
            Text = _appManager.GetText(Localization.Form.FormDataBrowser);
            Size = new Size(800, 500);
            _grid = FormLayout.Add(this, new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = true });
            FlowLayoutPanel bar = FormLayout.Add(this, new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true });
            FormLayout.Add(bar, new Label(), _appManager.GetText(Localization.Misc.Table));
            _comboTable = FormLayout.Add(bar, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 });
            _comboTable.SelectedIndexChanged += _comboTable_SelectedIndexChanged;
            foreach (Enum table in Tables)
            {
                _comboTable.Items.Add(_appManager.GetText(table));
            }
            AddButton(Localization.Misc.Cancel, (s, e) => Close(AppManager.UserAction.Cancel));
            AddButton(Localization.Misc.OK, _btnOK_Click);
            _comboTable.SelectedIndex = 0;
        }

        void _comboTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // These lists stay in the same order as Tables, since the combo index selects from
            // both.
            IList[] lists = { _data.ExchangePlaces, _data.Products, _data.DailyQuotes, _data.Analyzes };
            _grid.DataSource = new BindingSource(lists[_comboTable.SelectedIndex], null);
        }

        void _btnOK_Click(object sender, EventArgs e)
        {
            _appManager.DataManager.Data = _data;
            _appManager.DataManager.Save();
            Close(AppManager.UserAction.OK);
        }
    }
}
