/*
 * Keeps a list of analyzes beside three text fields and a New/Save/Delete bar, and the list's
 * selection decides what the fields show. ShowAnalyze reloads the list from the shared data and
 * reselects an analyze by id. The list's SelectedIndexChanged handler then copies that analyze
 * into the fields. Save checks the script, writes the fields into an analyze, saves it and reloads
 * the list onto it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// The analyze editor: the list of analyzes and the Name, Parameters and Script of the one
    /// selected.
    /// </summary>
    public class AnalyzeScriptMainControl : KernelControl
    {
        ListBox _list;
        Label _labelName, _labelParameters, _labelScript, _labelStatus;
        TextBox _textName, _textParameters, _textScript;
        Button _btnNew, _btnSave, _btnDelete;

        public AnalyzeScriptMainControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Fill table is added first, then the Top bar, then the Left list. WinForms docks the
        /// later-added sibling first, so the list takes the full height on the left, the bar sits
        /// above the table, and the table fills the rest. Inside the table, controls fill two
        /// columns in pairs of label then box, and the third row takes all spare height for the
        /// script.
        /// </summary>
        void InitializeComponent()
        {
            TableLayoutPanel table = FormLayout.Add(this, new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 });
            table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle());
            table.RowStyles.Add(new RowStyle());
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _labelName = FormLayout.Add(table, new Label());
            _textName = FormLayout.Add(table, new TextBox { Dock = DockStyle.Fill });
            _labelParameters = FormLayout.Add(table, new Label());
            _textParameters = FormLayout.Add(table, new TextBox { Dock = DockStyle.Fill });
            _labelScript = FormLayout.Add(table, new Label());
            _textScript = FormLayout.Add(table, new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical });
            FlowLayoutPanel bar = FormLayout.Add(this, new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true });
            _btnNew = FormLayout.Add(bar, new Button(), null, _btnNew_Click);
            _btnSave = FormLayout.Add(bar, new Button(), null, _btnSave_Click);
            _btnDelete = FormLayout.Add(bar, new Button(), null, _btnDelete_Click);
            _labelStatus = FormLayout.Add(bar, new Label());
            _list = FormLayout.Add(this, new ListBox { Dock = DockStyle.Left, Width = 250 });
            _list.SelectedIndexChanged += _list_SelectedIndexChanged;
        }

        public override void Translate()
        {
            _labelName.Text = _appManager.GetText(Localization.Misc.Name);
            _labelParameters.Text = _appManager.GetText(Localization.Misc.Parameters);
            _labelScript.Text = _appManager.GetText(Localization.Misc.Script);
            _btnNew.Text = _appManager.GetText(Localization.Misc.New);
            _btnSave.Text = _appManager.GetText(Localization.Misc.Save);
            _btnDelete.Text = _appManager.GetText(Localization.Misc.Delete);
        }

        Analyze SelectedAnalyze
        {
            get { return _list.SelectedItem as Analyze; }
        }

        /// <summary>
        /// Reloads the list and keeps the analyze selected.
        /// </summary>
        public override void RefreshAll()
        {
            // With no selection this passes 0, the same id New uses, so the fields end up cleared.
            ShowAnalyze(SelectedAnalyze?.AnalyzeId ?? 0);
        }

        /// <summary>
        /// Reloads the list and selects the analyze; with no such analyze, the fields are cleared.
        /// </summary>
        public void ShowAnalyze(long analyzeId)
        {
            _list.Items.Clear();
            _list.Items.AddRange(_appManager.DataManager.Data.Analyzes.ToArray());
            // Assigning SelectedItem raises SelectedIndexChanged, which fills the fields. When
            // GetAnalyze finds nothing, the handler writes nothing, and the fields are cleared
            // below instead.
            _list.SelectedItem = _appManager.DataManager.GetAnalyze(analyzeId);
            _labelStatus.Text = "";
            if (SelectedAnalyze == null)
            {
                _textName.Text = _textParameters.Text = _textScript.Text = "";
            }
        }

        void _list_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedAnalyze != null)
            {
                _textName.Text = SelectedAnalyze.Name;
                _textParameters.Text = SelectedAnalyze.Parameters;
                _textScript.Text = SelectedAnalyze.Script;
            }
        }

        void _btnNew_Click(object sender, EventArgs e)
        {
            ShowAnalyze(0);
        }

        /// <summary>
        /// A script that the evaluator cannot parse is refused, with the parser's message.
        /// </summary>
        void _btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The evaluator is built only so that the parser runs; the object is dropped at
                // once.
                new AnalyzeEvaluator(_textScript.Text, _textParameters.Text);
            }
            catch (Exception ex)
            {
                _labelStatus.Text = ex.Message;
                return;
            }
            // With a selection, the analyze is edited in place. After New there is none, so a
            // fresh one is made, and ShowAnalyze reselects it by the id it carries after
            // SaveAnalyze.
            Analyze analyze = SelectedAnalyze ?? new Analyze();
            analyze.Name = _textName.Text;
            analyze.Parameters = _textParameters.Text;
            analyze.Script = _textScript.Text;
            _appManager.DataManager.SaveAnalyze(analyze);
            ShowAnalyze(analyze.AnalyzeId);
            // This is set after ShowAnalyze because ShowAnalyze clears the status.
            _labelStatus.Text = _appManager.GetText(Localization.Misc.Saved);
        }

        void _btnDelete_Click(object sender, EventArgs e)
        {
            if (SelectedAnalyze != null)
            {
                // The id is read before ShowAnalyze reloads the list and drops the selection.
                _appManager.DataManager.DeleteAnalyze(SelectedAnalyze.AnalyzeId);
                ShowAnalyze(0);
            }
        }
    }
}
