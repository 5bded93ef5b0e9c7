using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DynamicExpresso;

namespace Adx.Base
{
    /// <summary>
    /// Evaluates an analyze script: one boolean expression over Open, High, Low, Close, Volume of
    /// one day, the parameters by name, and SMA(n), the average Close of the n days ending that day.
    /// The constructor throws the parser's exception when the script does not parse.
    /// </summary>
    public class AnalyzeEvaluator
    {
        static readonly string[] DayNames = { "Open", "High", "Low", "Close", "Volume" };
        readonly Lambda _lambda;
        readonly Dictionary<string, double> _parameters;
        IList<DailyQuote> _quotes;
        int _index;

        public AnalyzeEvaluator(string script, string parameters)
        {
            _parameters = ParseParameters(parameters);
            Interpreter interpreter = new Interpreter();
            interpreter.SetFunction("SMA", (Func<double, double>)Sma);
            List<Parameter> declared = DayNames.Concat(_parameters.Keys).Select(n => new Parameter(n, typeof(double))).ToList();
            _lambda = interpreter.Parse(script ?? "", typeof(bool), declared.ToArray());
        }

        /// <summary>
        /// "Name=Value,Name=Value" with invariant numbers.
        /// </summary>
        public static Dictionary<string, double> ParseParameters(string parameters)
        {
            Dictionary<string, double> result = new Dictionary<string, double>();
            foreach (string pair in (parameters ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nameValue = pair.Split('=');
                result[nameValue[0].Trim()] = double.Parse(nameValue[1], CultureInfo.InvariantCulture);
            }
            return result;
        }

        public static string FormatParameters(Dictionary<string, double> parameters)
        {
            return string.Join(",", parameters.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }

        double Sma(double n)
        {
            int first = Math.Max(0, _index - (int)n + 1);
            return _quotes.Skip(first).Take(_index - first + 1).Average(q => q.Close);
        }

        /// <summary>
        /// The script on day index of quotes, which are in date order.
        /// </summary>
        public bool IsTrue(IList<DailyQuote> quotes, int index)
        {
            _quotes = quotes;
            _index = index;
            DailyQuote q = quotes[index];
            double[] day = { q.Open, q.High, q.Low, q.Close, q.Volume };
            IEnumerable<Parameter> values = DayNames.Select((n, i) => new Parameter(n, day[i])).Concat(_parameters.Select(p => new Parameter(p.Key, p.Value)));
            return (bool)_lambda.Invoke(values);
        }

        /// <summary>
        /// A product matches when the script is true on its latest day.
        /// </summary>
        public bool Matches(IList<DailyQuote> quotes)
        {
            return quotes.Count > 0 && IsTrue(quotes, quotes.Count - 1);
        }

        /// <summary>
        /// Buys at Close on a true day when not holding, sells at Close on a false day when
        /// holding and on the last day; the product of the sell/buy ratios, minus 1.
        /// </summary>
        public double Gain(IList<DailyQuote> quotes)
        {
            double gain = 1, buy = 0;
            for (int i = 0; i < quotes.Count; i++)
            {
                bool signal = IsTrue(quotes, i);
                if (buy == 0 && signal)
                {
                    buy = quotes[i].Close;
                }
                else if (buy != 0 && !signal)
                {
                    gain *= quotes[i].Close / buy;
                    buy = 0;
                }
            }
            if (buy != 0)
            {
                gain *= quotes[quotes.Count - 1].Close / buy;
            }
            return gain - 1;
        }
    }
}
