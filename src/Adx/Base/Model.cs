/*
 * Plain data types shared by the storage, import, analysis and interface code, plus the convention
 * that DateTime.MinValue stands for no date. ExchangePlace and ExchangePlacePublication share the
 * ProviderGUID and InternalCode pair through their common base, which is how a local exchange
 * place is matched to one published by the site.
 */
using System;

namespace Adx.Base
{
    /// <summary>
    /// The numeric value of each member is the index into every two-text array of Localization, so
    /// English is 0 and French 1; reordering the members changes which text is shown.
    /// </summary>
    public enum Language { English, French }

    public enum MessageType { Information, Exception }

    public static class Convention
    {
        /// <summary>
        /// Marks an absent date, such as the latest quote date of an exchange place that has no
        /// quotes.
        /// </summary>
        public static readonly DateTime NullDate = DateTime.MinValue;

        public static bool IsDateTimeNull(DateTime date)
        {
            return date == NullDate;
        }
    }

    public class ExchangePlaceBase
    {
        public string ProviderGUID { get; set; }
        public string InternalCode { get; set; }
    }

    public class ExchangePlace : ExchangePlaceBase
    {
        public long ExchangePlaceId { get; set; }
        public string Name { get; set; }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// A row of the site's index of exchange places.
    /// </summary>
    public class ExchangePlacePublication : ExchangePlaceBase
    {
        public string Name { get; set; }
        public override string ToString() { return Name + " (" + ProviderGUID + "-" + InternalCode + ")"; }
    }

    public class Product
    {
        public long ProductId { get; set; }
        public long ExchangePlaceId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class DailyQuote
    {
        public long ProductId { get; set; }
        public DateTime Date { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        /// <summary>
        /// Volume is a whole number while the prices are double; AnalyzeEvaluator widens it to
        /// double for scripts.
        /// </summary>
        public long Volume { get; set; }
    }

    public class Analyze
    {
        public long AnalyzeId { get; set; }
        public string Name { get; set; }
        public string Parameters { get; set; }
        public string Script { get; set; }
        public override string ToString() { return Name; }
    }
}
