using System.Collections.Generic;
using System.IO;
using System.Net;
using Adx.Base;

namespace Adx.Data.Import
{
    /// <summary>
    /// A task that TaskProgressForm runs on a DataManager with its parameters.
    /// </summary>
    public abstract class ImportTask
    {
        public abstract void Run(DataManager dataManager, Dictionary<string, string> parameters);

        /// <summary>
        /// Downloads a file of the site's Data folder into the temp folder.
        /// </summary>
        protected static string Download(string url, string folder, string fileName)
        {
            string filePath = Path.Combine(folder, fileName);
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, filePath);
            }
            return filePath;
        }

        protected static string FileName(Dictionary<string, string> parameters, string suffix)
        {
            return parameters["ProviderGUID"] + "-" + parameters["InternalCode"] + suffix + ".csv";
        }
    }

    /// <summary>
    /// Imports the quotes file of one exchange place of the site.
    /// </summary>
    public class HTTPExchangePlaceImportTask : ImportTask
    {
        public static List<ExchangePlacePublication> GetIndexRecords(string url, string tempFolder)
        {
            return CSVReader.ReadIndex(Download(url, tempFolder, "Index.csv"));
        }

        public override void Run(DataManager dataManager, Dictionary<string, string> parameters)
        {
            string fileName = FileName(parameters, "");
            List<QuoteRecord> records = CSVReader.ReadQuotes(Download(Tool.GetDataFileURL(fileName), Tool.GetTempFolder(), fileName), out int skipped);
            ExchangePlace exchangePlace = dataManager.GetExchangePlace(parameters["ProviderGUID"], parameters["InternalCode"])
                ?? dataManager.AddExchangePlace(parameters["InternalCode"], parameters["ProviderGUID"], parameters["InternalCode"]);
            dataManager.ImportDailyQuotes(exchangePlace, records);
        }
    }

    /// <summary>
    /// Imports the analyzes file of one exchange place of the site.
    /// </summary>
    public class HTTPExchangePlaceAnalyzeImportTask : ImportTask
    {
        public override void Run(DataManager dataManager, Dictionary<string, string> parameters)
        {
            string fileName = FileName(parameters, "-Analyzes");
            dataManager.ImportAnalyzes(CSVReader.ReadAnalyzes(Download(Tool.GetDataFileURL(fileName), Tool.GetTempFolder(), fileName)));
        }
    }
}
