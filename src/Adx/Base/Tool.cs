/*
 * Holds process-wide settings and builds the site's request addresses. DataFolder and WebSiteURL
 * read the application settings lazily on first use, fall back to defaults, and can be overridden
 * by their setters. Every URL helper prefixes WebSiteURL, so a value set there redirects all later
 * requests. AddLog writes into the same data folder that holds the program's other files.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace Adx.Base
{
    /// <summary>
    /// Folders, log and the addresses of the web site, all built on the WebSiteURL setting.
    /// </summary>
    public static class Tool
    {
        static string _dataFolder, _webSiteURL;

        public static string DataFolder
        {
            get
            {
                // An empty or unset cached value causes the DataFolder setting to be read again;
                // an empty setting falls back to an App folder under the user's local application
                // data.
                if (string.IsNullOrEmpty(_dataFolder))
                {
                    _dataFolder = ConfigurationManager.AppSettings["DataFolder"];
                    if (string.IsNullOrEmpty(_dataFolder))
                    {
                        _dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "App");
                    }
                }
                // Runs on every read, so the folder exists before any caller writes into it;
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(_dataFolder);
                return _dataFolder;
            }
            set { _dataFolder = value; }
        }

        public static string WebSiteURL
        {
            // The setting is read once and cached, including the default local address. Paths such
            // as Home are appended with no separator, so the value must end with '/'.
            get { return _webSiteURL ?? (_webSiteURL = ConfigurationManager.AppSettings["WebSiteURL"] ?? "http://localhost:8080/"); }
            set { _webSiteURL = value; }
        }

        public static string GetTempFolder()
        {
            return Path.GetTempPath();
        }

        public static void AddLog(MessageType type, string message)
        {
            // Each entry is one line: the local time in the sortable 's' format, the type name,
            // then the message.
            File.AppendAllText(Path.Combine(DataFolder, "log.txt"), DateTime.Now.ToString("s") + " " + type + " " + message + Environment.NewLine);
        }

        /// <summary>
        /// Takes alternating names and values; values are escaped and a null value becomes empty,
        /// while names are used as they are. For ("guid", "a b", "language", "en") the result is
        /// "?guid=a%20b&amp;language=en".
        /// </summary>
        static string Query(params string[] namesAndValues)
        {
            string query = "";
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                query += (i == 0 ? "?" : "&") + namesAndValues[i] + "=" + Uri.EscapeDataString(namesAndValues[i + 1] ?? "");
            }
            return query;
        }

        public static string GetHomePageURL(string guid, long installExecutionId, string language)
        {
            return WebSiteURL + "Home" + Query("guid", guid, "installExecutionId", installExecutionId.ToString(), "language", language);
        }

        public static WebRequest GetInstallExecutionWebRequest(string guid, string email, string serialKey, string language)
        {
            return WebRequest.Create(WebSiteURL + "InstallExecution" + Query("guid", guid, "email", email, "serialKey", serialKey, "language", language));
        }

        public static string GetDataFileURL(string fileName)
        {
            return WebSiteURL + "Data/" + fileName;
        }

        public static string GetCSVIndexFileURL()
        {
            return GetDataFileURL("Index.csv");
        }

        /// <summary>
        /// Asks the site whether this installation may synchronize the exchange place.
        /// </summary>
        public static bool IsPublicExchangePlace(string guid, string email, string serialKey, string password, string providerGUID, string internalCode)
        {
            using (WebClient client = new WebClient())
            {
                string answer = client.DownloadString(WebSiteURL + "IsPublicExchangePlace" + Query("guid", guid, "email", email, "serialKey", serialKey,
                    "password", password, "providerGUID", providerGUID, "internalCode", internalCode));
                // Any other answer after trimming, including "True", means not allowed; errors of
                // the download reach the caller.
                return answer.Trim() == "true";
            }
        }
    }
}
