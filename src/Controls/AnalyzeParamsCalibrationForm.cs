/*
 * Calibrates one parameter of a saved analyze by trying each value in a range. Calibrate reads the
 * range, loads the quotes of every product of the chosen exchange place once, then for each value
 * builds a new AnalyzeEvaluator with that parameter replaced, averages Gain over the products and
 * lists the value with its gain. The value with the highest average is remembered, and OK writes
 * it into the analyze's parameter string and saves it through DataManager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Adx.Base;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// Tries the values From, From + Step, ... To of one parameter of an analyze, and lists for
    /// each the gain of its script averaged over the products of an exchange place. OK stores the
    /// best value into the analyze.
    /// </summary>
    public class AnalyzeParamsCalibrationForm : KernelForm
    {
        ComboBox _comboAnalyze, _comboParameter, _comboExchangePlace;
        TextBox _textFrom, _textTo, _textStep;
        ListView _results;
        Label _labelStatus;
        /// <summary>
        /// Reset to null at the start of each calibration run; while it is null, OK does nothing.
        /// </summary>
        double? _bestValue;

        public override void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            base.SetKernel(appManager, splittedControl, mainForm);
            InitializeComponent();
        }

        /// <summary>
        /// Selecting an analyze refills the parameter list with the names found in its parameter
        /// string.
        /// </summary>
        void InitializeComponent()
        {
            Text = _appManager.GetText(Localization.Form.FormCalibration);
            Size = new Size(700, 450);
            _results = FormLayout.Add(this, new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true });
            _results.Columns.Add(_appManager.GetText(Localization.Misc.Value), 150);
            _results.Columns.Add(_appManager.GetText(Localization.Misc.Gain), 150);
            FlowLayoutPanel bar = FormLayout.Add(this, new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true });
            _comboAnalyze = AddField(bar, Localization.Misc.Analyze, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 });
            _comboParameter = AddField(bar, Localization.Misc.Parameter, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 });
            _comboExchangePlace = AddField(bar, Localization.Misc.ExchangePlace, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 });
            _textFrom = AddField(bar, Localization.Misc.From, new TextBox { Width = 60 });
            _textTo = AddField(bar, Localization.Misc.To, new TextBox { Width = 60 });
            _textStep = AddField(bar, Localization.Misc.Step, new TextBox { Width = 60 });
            FormLayout.Add(bar, new Button(), _appManager.GetText(Localization.Misc.Calibrate), _btnCalibrate_Click);
            _labelStatus = FormLayout.Add(bar, new Label());
            _comboAnalyze.SelectedIndexChanged += (s, e) =>
            {
                _comboParameter.Items.Clear();
                _comboParameter.Items.AddRange(AnalyzeEvaluator.ParseParameters(((Analyze)_comboAnalyze.SelectedItem).Parameters).Keys.ToArray());
            };
            _comboAnalyze.Items.AddRange(_appManager.DataManager.Data.Analyzes.ToArray());
            _comboExchangePlace.Items.AddRange(_appManager.DataManager.Data.ExchangePlaces.ToArray());
            AddButton(Localization.Misc.Cancel, (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            AddButton(Localization.Misc.OK, _btnOK_Click);
        }

        T AddField<T>(Control bar, Enum label, T control) where T : Control
        {
            FormLayout.Add(bar, new Label(), _appManager.GetText(label));
            return FormLayout.Add(bar, control);
        }

        static double Number(TextBox textBox)
        {
            return double.Parse(textBox.Text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Any parse failure, missing selection or script error ends the run and shows its message
        /// in the status label; rows listed before the failure stay.
        /// </summary>
        void _btnCalibrate_Click(object sender, EventArgs e)
        {
            _results.Items.Clear();
            _bestValue = null;
            _labelStatus.Text = "";
            try
            {
                double from = Number(_textFrom), to = Number(_textTo), step = Number(_textStep);
                if (from > to || step <= 0)
                {
                    _labelStatus.Text = _appManager.GetText(Localization.Misc.CalibrationRangeInvalid);
                    return;
                }
                Analyze analyze = (Analyze)_comboAnalyze.SelectedItem;
                string parameter = (string)_comboParameter.SelectedItem;
                Dictionary<string, double> parameters = AnalyzeEvaluator.ParseParameters(analyze.Parameters);
                List<List<DailyQuote>> quotes = _appManager.DataManager.GetProducts(((ExchangePlace)_comboExchangePlace.SelectedItem).ExchangePlaceId)
                    .Select(p => _appManager.DataManager.GetDailyQuotes(p.ProductId)).ToList();
                // Starts at the lowest double so that a finite gain of the first value tried beats
                // it.
                double bestGain = double.MinValue;
                // Each value is computed as from + i * step rather than by repeated adding, so
                // rounding errors do not build up; from 10, to 20, step 5 tries 10, 15 and 20.
                for (int i = 0; from + i * step <= to; i++)
                {
                    parameters[parameter] = from + i * step;
                    AnalyzeEvaluator evaluator = new AnalyzeEvaluator(analyze.Script, AnalyzeEvaluator.FormatParameters(parameters));
                    // An exchange place with no products gives a gain of 0 instead of throwing; a
                    // gain of 0.05 is shown as 5.00% in the current culture.
                    double gain = quotes.Select(q => evaluator.Gain(q)).DefaultIfEmpty(0).Average();
                    _results.Items.Add(new ListViewItem(new[] { parameters[parameter].ToString(CultureInfo.InvariantCulture), gain.ToString("P2") }));
                    // Strict comparison keeps the earlier value when two gains are equal.
                    if (gain > bestGain)
                    {
                        bestGain = gain;
                        _bestValue = parameters[parameter];
                    }
                }
            }
            catch (Exception ex)
            {
                _labelStatus.Text = ex.Message;
            }
        }

        void _btnOK_Click(object sender, EventArgs e)
        {
            if (_bestValue == null)
            {
                return;
            }
            Analyze analyze = (Analyze)_comboAnalyze.SelectedItem;
            Dictionary<string, double> parameters = AnalyzeEvaluator.ParseParameters(analyze.Parameters);
            // The stored parameters are read again and only the calibrated one is replaced, so the
            // others keep their saved values.
            parameters[(string)_comboParameter.SelectedItem] = _bestValue.Value;
            analyze.Parameters = AnalyzeEvaluator.FormatParameters(parameters);
            _appManager.DataManager.SaveAnalyze(analyze);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
