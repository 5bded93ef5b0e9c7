using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Adx.Base;

namespace Adx.Data.Import
{
    /// <summary>
    /// A line of a quotes file: Code;Name;Date;Open;High;Low;Close;Volume.
    /// </summary>
    public class QuoteRecord : DailyQuote
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Reads the ';'-separated files: a header line first, dates yyyy-MM-dd, invariant numbers.
    /// </summary>
    public static class CSVReader
    {
        /// <summary>
        /// Calls read on each line after the header; a line it cannot read is counted as skipped.
        /// </summary>
        static List<T> Read<T>(string fileName, Func<string[], T> read, out int skipped)
        {
            List<T> records = new List<T>();
            skipped = 0;
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    records.Add(read(lines[i].Split(';')));
                }
                catch (Exception)
                {
                    skipped++;
                }
            }
            return records;
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        public static List<QuoteRecord> ReadQuotes(string fileName, out int skipped)
        {
            return Read(fileName, f => new QuoteRecord
            {
                Code = f[0].Length > 0 ? f[0] : throw new FormatException(),
                Name = f[1],
                Date = DateTime.ParseExact(f[2], "yyyy-MM-dd", CultureInfo.InvariantCulture),
                Open = Number(f[3]),
                High = Number(f[4]),
                Low = Number(f[5]),
                Close = Number(f[6]),
                Volume = long.Parse(f[7], CultureInfo.InvariantCulture)
            }, out skipped);
        }

        /// <summary>
        /// Name;Parameters;Script, the script being the rest of the line.
        /// </summary>
        public static List<Analyze> ReadAnalyzes(string fileName)
        {
            return Read(fileName, f => new Analyze { Name = f[0], Parameters = f[1], Script = string.Join(";", f, 2, f.Length - 2) }, out int skipped);
        }

        public static List<ExchangePlacePublication> ReadIndex(string fileName)
        {
            return Read(fileName, f => new ExchangePlacePublication { ProviderGUID = f[0], InternalCode = f[1], Name = f[2] }, out int skipped);
        }
    }
}
