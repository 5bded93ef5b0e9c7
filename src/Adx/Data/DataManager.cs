/*
 * Keeps all of the program's local state in one object that is read from a JSON file when a
 * DataManager is built and written back by Save. Each mutating method changes the in-memory lists
 * and then saves the whole file, so the change is on disk when the call returns. Exchange places,
 * products and analyzes all take their ids from one counter stored in the same file. Import tasks
 * feed quote and analyze records in, and the query methods filter and sort the lists for the
 * interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Adx.Base;
using Adx.Data.Import;

namespace Adx.Data
{
    /// <summary>
    /// What the data file holds.
    /// </summary>
    public class DataFile
    {
        public string GUID { get; set; }
        public string Email { get; set; }
        public string SerialKey { get; set; }
        /// <summary>
        /// Last id handed out by NewId; it is zero in a new file, so the first id is 1, and an id
        /// of zero marks an object that has not been given one yet.
        /// </summary>
        public long LastId { get; set; }
        public List<ExchangePlace> ExchangePlaces { get; set; } = new List<ExchangePlace>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<DailyQuote> DailyQuotes { get; set; } = new List<DailyQuote>();
        public List<Analyze> Analyzes { get; set; } = new List<Analyze>();
        public List<long> Bookmarks { get; set; } = new List<long>();
        public List<long> ProductHistory { get; set; } = new List<long>();
        /// <summary>
        /// Only the provider GUID and internal code of each chosen exchange place are kept, not the
        /// local ExchangePlace records.
        /// </summary>
        public List<ExchangePlaceBase> SynchronizedExchangePlaces { get; set; } = new List<ExchangePlaceBase>();
    }

    /// <summary>
    /// All local data, in one JSON file of the data folder, loaded once and saved on every change.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// Evaluated when an instance is built, so Tool.DataFolder is read, and the folder created,
        /// at that time.
        /// </summary>
        readonly string _filePath = Path.Combine(Tool.DataFolder, "Data.json");

        public DataFile Data { get; set; }

        public DataManager()
        {
            // A missing file gives an empty DataFile whose lists start empty through their
            // initializers; an existing file is read whole into memory.
            Data = File.Exists(_filePath) ? JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(_filePath)) : new DataFile();
        }

        public void Save()
        {
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        long NewId()
        {
            // Pre-increment, so the first id is 1 and 0 stays free as the "not yet added" marker
            // that SaveAnalyze tests. The new counter reaches the file only through the caller's
            // later Save.
            return ++Data.LastId;
        }

        public string GetGUID()
        {
            // Created once and saved at once, so the same installation id is sent with every later
            // request.
            if (Data.GUID == null)
            {
                Data.GUID = Guid.NewGuid().ToString();
                Save();
            }
            return Data.GUID;
        }

        public string GetEmail() { return Data.Email ?? ""; }

        public string GetSerialKey() { return Data.SerialKey ?? ""; }

        public void SetRegistration(string email, string serialKey)
        {
            Data.Email = email;
            Data.SerialKey = serialKey;
            Save();
        }

        public List<ExchangePlaceBase> GetAllSynchronizedExchangePlaces()
        {
            // Keeps the first entry for each provider GUID and internal code pair, in list order;
            // entries (P,A), (P,B), (P,A) give (P,A), (P,B).
            return Data.SynchronizedExchangePlaces.GroupBy(e => e.ProviderGUID + "-" + e.InternalCode).Select(g => g.First()).ToList();
        }

        public void SetSynchronizedExchangePlaces(IEnumerable<ExchangePlaceBase> exchangePlaces)
        {
            // Copies into new base objects, so the name or id of an ExchangePlacePublication or
            // ExchangePlace passed in is not stored.
            Data.SynchronizedExchangePlaces = exchangePlaces.Select(e => new ExchangePlaceBase { ProviderGUID = e.ProviderGUID, InternalCode = e.InternalCode }).ToList();
            Save();
        }

        public ExchangePlace GetExchangePlace(string providerGUID, string internalCode)
        {
            return Data.ExchangePlaces.FirstOrDefault(e => e.ProviderGUID == providerGUID && e.InternalCode == internalCode);
        }

        public ExchangePlace AddExchangePlace(string name, string providerGUID, string internalCode)
        {
            ExchangePlace exchangePlace = new ExchangePlace { ExchangePlaceId = NewId(), Name = name, ProviderGUID = providerGUID, InternalCode = internalCode };
            Data.ExchangePlaces.Add(exchangePlace);
            Save();
            return exchangePlace;
        }

        public List<Product> GetProducts(long exchangePlaceId)
        {
            return Data.Products.Where(p => p.ExchangePlaceId == exchangePlaceId).OrderBy(p => p.Code).ToList();
        }

        /// <summary>
        /// The products of ids in that order; ids of deleted products are left out.
        /// </summary>
        public List<Product> GetProducts(IEnumerable<long> productIds)
        {
            return productIds.Select(id => Data.Products.FirstOrDefault(p => p.ProductId == id)).Where(p => p != null).ToList();
        }

        /// <summary>
        /// The quotes of a product, oldest first.
        /// </summary>
        public List<DailyQuote> GetDailyQuotes(long productId)
        {
            return Data.DailyQuotes.Where(q => q.ProductId == productId).OrderBy(q => q.Date).ToList();
        }

        public DateTime GetLatestDailyQuoteByExchangePlace(long exchangePlaceId)
        {
            HashSet<long> products = new HashSet<long>(GetProducts(exchangePlaceId).Select(p => p.ProductId));
            // DefaultIfEmpty lets Max work when the exchange place has no products or no quotes,
            // returning Convention.NullDate instead of throwing.
            return Data.DailyQuotes.Where(q => products.Contains(q.ProductId)).Select(q => q.Date).DefaultIfEmpty(Convention.NullDate).Max();
        }

        public bool IsBookmark(long productId)
        {
            return Data.Bookmarks.Contains(productId);
        }

        public void SetBookmark(long productId, bool isBookmark)
        {
            // Removing first keeps at most one entry per product, so setting a bookmark twice does
            // not add it twice.
            Data.Bookmarks.Remove(productId);
            if (isBookmark)
            {
                Data.Bookmarks.Add(productId);
            }
            Save();
        }

        /// <summary>
        /// The product goes first in the history, viewed last.
        /// </summary>
        public void AddProductHistory(long productId)
        {
            // Remove then insert at 0 moves an already viewed product to the front instead of
            // listing it twice; history [3, 5, 7] after viewing 5 becomes [5, 3, 7].
            Data.ProductHistory.Remove(productId);
            Data.ProductHistory.Insert(0, productId);
            Save();
        }

        public Analyze GetAnalyze(long analyzeId)
        {
            return Data.Analyzes.FirstOrDefault(a => a.AnalyzeId == analyzeId);
        }

        /// <summary>
        /// An analyze with no id is added.
        /// </summary>
        public void SaveAnalyze(Analyze analyze)
        {
            // An analyze that already has an id is neither looked up nor copied; only edits made
            // on the object held in Data.Analyzes reach the file.
            if (analyze.AnalyzeId == 0)
            {
                analyze.AnalyzeId = NewId();
                Data.Analyzes.Add(analyze);
            }
            Save();
        }

        public void DeleteAnalyze(long analyzeId)
        {
            Data.Analyzes.RemoveAll(a => a.AnalyzeId == analyzeId);
            Save();
        }

        /// <summary>
        /// Adds analyzes, or updates those of the same name.
        /// </summary>
        public void ImportAnalyzes(IEnumerable<Analyze> analyzes)
        {
            foreach (Analyze record in analyzes)
            {
                // Names are compared exactly, so case matters; when several stored analyzes share
                // the name, only the first is updated.
                Analyze analyze = Data.Analyzes.FirstOrDefault(a => a.Name == record.Name);
                if (analyze == null)
                {
                    record.AnalyzeId = NewId();
                    Data.Analyzes.Add(record);
                }
                else
                {
                    analyze.Parameters = record.Parameters;
                    analyze.Script = record.Script;
                }
            }
            Save();
        }

        /// <summary>
        /// Products are found by Code in the exchange place, or made; a quote of an existing date
        /// is replaced.
        /// </summary>
        public void ImportDailyQuotes(ExchangePlace exchangePlace, IEnumerable<QuoteRecord> records)
        {
            foreach (QuoteRecord record in records)
            {
                // A product made earlier in this loop is already in Data.Products, so later
                // records with the same code reuse it; the name of an existing product is not
                // updated.
                Product product = Data.Products.FirstOrDefault(p => p.ExchangePlaceId == exchangePlace.ExchangePlaceId && p.Code == record.Code);
                if (product == null)
                {
                    product = new Product { ProductId = NewId(), ExchangePlaceId = exchangePlace.ExchangePlaceId, Code = record.Code, Name = record.Name };
                    Data.Products.Add(product);
                }
                // Removing any quote of the same product and date before adding keeps one quote
                // per day, so importing the same file again replaces quotes rather than
                // duplicating them.
                Data.DailyQuotes.RemoveAll(q => q.ProductId == product.ProductId && q.Date == record.Date);
                Data.DailyQuotes.Add(new DailyQuote { ProductId = product.ProductId, Date = record.Date, Open = record.Open, High = record.High, Low = record.Low, Close = record.Close, Volume = record.Volume });
            }
            Save();
        }
    }
}
