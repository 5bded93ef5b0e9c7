/*
 * Switches one bar and one pair of lists between six modes. SetMode shows the bar controls each
 * mode needs, retranslates, then refreshes the data. ListProducts fills the product list from
 * exchange places, bookmarks, history or a search. Selecting a product fills the quotes, records
 * it in the history and loads the bookmark box; the _loading guard keeps that load from writing
 * back. The shared _textBox holds the expression in a technical search and the email in
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// A product list on the left, the daily quotes of the selected product on the right, and a
    /// bar above them whose controls depend on the mode: markets, bookmarks, history, the two
    /// searches and registration.
    /// </summary>
    public class SplittedControl : KernelControl
    {
        enum Mode { Markets, Bookmarks, History, TechnicalSearch, AnalyzeSearch, Registration }

        /// <summary>
        /// These arrays fix the column order: NewList makes one column per entry, and Translate
        /// titles the columns by the same index.
        /// </summary>
        static readonly Enum[] ProductColumns = { Localization.Misc.Code, Localization.Misc.Name, Localization.Misc.Close, Localization.Misc.Date };
        static readonly Enum[] QuoteColumns = { Localization.Misc.Date, Localization.Misc.Open, Localization.Misc.High, Localization.Misc.Low, Localization.Misc.Close, Localization.Misc.Volume };

        Mode _mode = Mode.Markets;
        /// <summary>
        /// True while the bookmark box is being set from data, so its CheckedChanged handler does
        /// not save a bookmark.
        /// </summary>
        bool _loading;
        FlowLayoutPanel _bar;
        Label _label, _labelSerialKey, _labelStatus;
        ComboBox _comboBox;
        TextBox _textBox, _textBoxSerialKey;
        Button _btnSearch, _btnEdit, _btnHelp, _btnSave;
        SplitContainer _split;
        ListView _productList, _quoteList;
        CheckBox _checkBoxBookmark;

        public HelpControl HelpControl { get; set; }
        public IMainForm MainForm { get; set; }

        public SplittedControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Fill split is added before the Top bar, and in the right panel the Fill quote list
        /// comes before the Top bookmark box. WinForms docks the later-added sibling first, so the
        /// bar sits above the split and the box above the quotes.
        /// </summary>
        void InitializeComponent()
        {
            _split = new SplitContainer { Size = new Size(1200, 600), SplitterDistance = 450, FixedPanel = FixedPanel.Panel1, Dock = DockStyle.Fill };
            Controls.Add(_split);
            _bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Controls.Add(_bar);
            _label = FormLayout.Add(_bar, new Label());
            _comboBox = FormLayout.Add(_bar, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 });
            _comboBox.SelectedIndexChanged += _comboBox_SelectedIndexChanged;
            _textBox = FormLayout.Add(_bar, new TextBox { Width = 300 });
            _labelSerialKey = FormLayout.Add(_bar, new Label());
            _textBoxSerialKey = FormLayout.Add(_bar, new TextBox { Width = 200 });
            _btnSearch = FormLayout.Add(_bar, new Button(), null, _btnSearch_Click);
            _btnEdit = FormLayout.Add(_bar, new Button(), null, _btnEdit_Click);
            _btnSave = FormLayout.Add(_bar, new Button(), null, _btnSave_Click);
            _btnHelp = FormLayout.Add(_bar, new Button(), null, _btnHelp_Click);
            _labelStatus = FormLayout.Add(_bar, new Label());
            _productList = NewList(_split.Panel1, ProductColumns);
            _productList.SelectedIndexChanged += _productList_SelectedIndexChanged;
            _quoteList = NewList(_split.Panel2, QuoteColumns);
            _checkBoxBookmark = FormLayout.Add(_split.Panel2, new CheckBox { Dock = DockStyle.Top, Enabled = false });
            _checkBoxBookmark.CheckedChanged += _checkBoxBookmark_CheckedChanged;
        }

        static ListView NewList(Control parent, Enum[] columns)
        {
            ListView list = FormLayout.Add(parent, new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false });
            foreach (Enum column in columns)
            {
                list.Columns.Add("", 100);
            }
            return list;
        }

        public override void Translate()
        {
            for (int i = 0; i < ProductColumns.Length; i++)
            {
                _productList.Columns[i].Text = _appManager.GetText(ProductColumns[i]);
            }
            for (int i = 0; i < QuoteColumns.Length; i++)
            {
                _quoteList.Columns[i].Text = _appManager.GetText(QuoteColumns[i]);
            }
            // This array is indexed by (int)_mode, so its entries follow the order of Mode. The
            // zeros sit at Bookmarks and History, whose label SetMode hides. For example,
            // AnalyzeSearch is 4 and takes Localization.Misc.Analyze.
            Localization.Misc[] labels = { Localization.Misc.ExchangePlace, 0, 0, Localization.Misc.Expression, Localization.Misc.Analyze, Localization.Misc.Email };
            _label.Text = _appManager.GetText(labels[(int)_mode]);
            _labelSerialKey.Text = _appManager.GetText(Localization.Misc.SerialKey);
            _btnSearch.Text = _appManager.GetText(Localization.Misc.Search);
            _btnEdit.Text = _appManager.GetText(Localization.Misc.Edit);
            _btnSave.Text = _appManager.GetText(Localization.Misc.Save);
            _btnHelp.Text = _appManager.GetText(Localization.ToolBarButton.Help);
            _checkBoxBookmark.Text = _appManager.GetText(Localization.ToolBarButton.Bookmark);
        }

        void SetMode(Mode mode)
        {
            _mode = mode;
            // Markets shows the label and combo, while Bookmarks and History show neither.
            // TechnicalSearch shows the label and text box; AnalyzeSearch shows the label, combo
            // and Edit. Registration shows the label, text box, serial key and Save, and hides the
            // lists. Search and Help appear only in the two searches.
            bool search = mode == Mode.TechnicalSearch || mode == Mode.AnalyzeSearch;
            _label.Visible = mode != Mode.Bookmarks && mode != Mode.History;
            _comboBox.Visible = mode == Mode.Markets || mode == Mode.AnalyzeSearch;
            _textBox.Visible = mode == Mode.TechnicalSearch || mode == Mode.Registration;
            _labelSerialKey.Visible = _textBoxSerialKey.Visible = _btnSave.Visible = mode == Mode.Registration;
            _btnSearch.Visible = _btnHelp.Visible = search;
            _btnEdit.Visible = mode == Mode.AnalyzeSearch;
            _split.Visible = mode != Mode.Registration;
            // These are cleared before RefreshAll, which in Registration refills _textBox with the
            // stored email.
            _textBox.Text = _labelStatus.Text = "";
            // Translate runs first so the label fits the new mode before data loads.
            Translate();
            RefreshAll();
        }

        public void ShowMarkets() { SetMode(Mode.Markets); }

        public void ShowBookmarks() { SetMode(Mode.Bookmarks); }

        public void ShowProductHistory() { SetMode(Mode.History); }

        public void ShowTechnicalSearch() { SetMode(Mode.TechnicalSearch); }

        public void ShowAnalyzeSearch() { SetMode(Mode.AnalyzeSearch); }

        public void ShowRegistration() { SetMode(Mode.Registration); }

        /// <summary>
        /// Logs the exception and shows its message.
        /// </summary>
        public void ShowException(Exception ex)
        {
            // The full exception, stack trace included, goes to the log; the user sees only the
            // message.
            Tool.AddLog(MessageType.Exception, ex.ToString());
            MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public override void RefreshAll()
        {
            switch (_mode)
            {
                case Mode.Markets:
                    FillComboBox(_appManager.DataManager.Data.ExchangePlaces);
                    break;
                case Mode.AnalyzeSearch:
                    FillComboBox(_appManager.DataManager.Data.Analyzes);
                    // The product list is emptied on refresh; in this mode, products are listed
                    // only by the Search button.
                    ListProducts(new List<Product>());
                    break;
                case Mode.Bookmarks:
                    ListProducts(_appManager.DataManager.GetProducts(_appManager.DataManager.Data.Bookmarks));
                    break;
                case Mode.History:
                    ListProducts(_appManager.DataManager.GetProducts(_appManager.DataManager.Data.ProductHistory));
                    break;
                case Mode.TechnicalSearch:
                    ListProducts(new List<Product>());
                    break;
                case Mode.Registration:
                    _textBox.Text = _appManager.DataManager.GetEmail();
                    _textBoxSerialKey.Text = _appManager.DataManager.GetSerialKey();
                    break;
            }
        }

        /// <summary>
        /// Keeps the position of the selection.
        /// </summary>
        void FillComboBox(IEnumerable<object> items)
        {
            // Clamping keeps the old position when it still fits. Index 3 with two new items
            // becomes 1, no previous selection (-1) becomes 0, and an empty list gives -1. After
            // the clear, any valid index is a change, so it raises SelectedIndexChanged, which in
            // Markets mode lists the place's products.
            int index = _comboBox.SelectedIndex;
            _comboBox.Items.Clear();
            _comboBox.Items.AddRange(items.ToArray());
            _comboBox.SelectedIndex = Math.Min(Math.Max(index, 0), _comboBox.Items.Count - 1);
            // With nothing selected, no handler lists products, so the lists are emptied here.
            if (_comboBox.SelectedIndex < 0)
            {
                ListProducts(new List<Product>());
            }
        }

        void ListProducts(List<Product> products)
        {
            _productList.Items.Clear();
            _quoteList.Items.Clear();
            // The box stays disabled until a product is selected, since there is nothing to
            // bookmark yet.
            _checkBoxBookmark.Enabled = false;
            foreach (Product product in products)
            {
                // The last quote that GetDailyQuotes returns gives the Close and Date columns; a
                // product with no quotes shows them blank.
                DailyQuote last = _appManager.DataManager.GetDailyQuotes(product.ProductId).LastOrDefault();
                // The product goes in Tag so SelectedProduct can read it back from the selected
                // row.
                _productList.Items.Add(new ListViewItem(new[] { product.Code, product.Name, last?.Close.ToString(), last?.Date.ToString("yyyy-MM-dd") }) { Tag = product });
            }
        }

        Product SelectedProduct
        {
            get { return _productList.SelectedItems.Count > 0 ? (Product)_productList.SelectedItems[0].Tag : null; }
        }

        void _comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In AnalyzeSearch the combo holds analyzes, and products are listed only by Search.
            if (_mode == Mode.Markets && _comboBox.SelectedItem != null)
            {
                ListProducts(_appManager.DataManager.GetProducts(((ExchangePlace)_comboBox.SelectedItem).ExchangePlaceId));
            }
        }

        /// <summary>
        /// Shows the quotes of the product, newest first, and adds it to the history.
        /// </summary>
        void _productList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Product product = SelectedProduct;
            // SelectedIndexChanged also fires when the selection is cleared, which leaves no
            // product.
            if (product == null)
            {
                return;
            }
            _appManager.DataManager.AddProductHistory(product.ProductId);
            _quoteList.Items.Clear();
            foreach (DailyQuote q in Enumerable.Reverse(_appManager.DataManager.GetDailyQuotes(product.ProductId)))
            {
                _quoteList.Items.Add(new ListViewItem(new[] { q.Date.ToString("yyyy-MM-dd"), q.Open.ToString(), q.High.ToString(), q.Low.ToString(), q.Close.ToString(), q.Volume.ToString() }));
            }
            _loading = true;
            // This is set under _loading so the change is not saved back as a bookmark.
            _checkBoxBookmark.Checked = _appManager.DataManager.IsBookmark(product.ProductId);
            _checkBoxBookmark.Enabled = true;
            _loading = false;
        }

        void _checkBoxBookmark_CheckedChanged(object sender, EventArgs e)
        {
            if (_loading || SelectedProduct == null)
            {
                return;
            }
            _appManager.DataManager.SetBookmark(SelectedProduct.ProductId, _checkBoxBookmark.Checked);
            // In Bookmarks mode, an unbookmarked product is dropped by reloading the list, which
            // also clears the selection.
            if (_mode == Mode.Bookmarks && !_checkBoxBookmark.Checked)
            {
                RefreshAll();
            }
        }

        /// <summary>
        /// Lists the products whose latest day matches the expression or the chosen analyze; an
        /// expression that does not parse lists nothing and shows why.
        /// </summary>
        void _btnSearch_Click(object sender, EventArgs e)
        {
            // A technical search wraps the typed text in a throwaway Analyze with no Parameters.
            // An analyze search uses the combo's analyze, or null when none is chosen.
            Analyze analyze = _mode == Mode.TechnicalSearch ? new Analyze { Script = _textBox.Text } : _comboBox.SelectedItem as Analyze;
            _labelStatus.Text = "";
            // The list is emptied first so a failed parse or evaluation leaves no earlier results.
            ListProducts(new List<Product>());
            if (analyze == null)
            {
                return;
            }
            try
            {
                AnalyzeEvaluator evaluator = new AnalyzeEvaluator(analyze.Script, analyze.Parameters);
                // A product is listed when Matches accepts its full quote list. An exception from
                // parsing or evaluating lands in the catch.
                ListProducts(_appManager.DataManager.Data.Products.Where(p => evaluator.Matches(_appManager.DataManager.GetDailyQuotes(p.ProductId))).ToList());
            }
            catch (Exception ex)
            {
                _labelStatus.Text = ex.Message;
            }
        }

        void _btnEdit_Click(object sender, EventArgs e)
        {
            if (_comboBox.SelectedItem is Analyze analyze)
            {
                MainForm.ShowAnalyzeScriptEditor(analyze);
            }
        }

        void _btnHelp_Click(object sender, EventArgs e)
        {
            HelpControl.Show();
            HelpControl.ShowHelp();
        }

        /// <summary>
        /// Both fields are required. Registration only stores them: nothing checks a key here.
        /// </summary>
        void _btnSave_Click(object sender, EventArgs e)
        {
            // Whitespace-only fields count as empty, and the stored values are trimmed.
            if (_textBox.Text.Trim().Length == 0 || _textBoxSerialKey.Text.Trim().Length == 0)
            {
                _labelStatus.Text = _appManager.GetText(Localization.Misc.FieldsRequired);
                return;
            }
            _appManager.DataManager.SetRegistration(_textBox.Text.Trim(), _textBoxSerialKey.Text.Trim());
            _labelStatus.Text = _appManager.GetText(Localization.Misc.Saved);
        }
    }
}
