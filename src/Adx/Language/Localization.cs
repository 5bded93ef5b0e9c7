/*
 * Maps each interface text key to its English and French wording. The keys are members of four
 * nested enums, and a single dictionary keyed by Enum holds them all; since a boxed enum compares
 * equal only to the same type and value, members of different enums with the same number do not
 * clash. GetText picks the wording by the numeric value of Adx.Base.Language and falls back to the
 * key's name for any key not in the table.
 */
using System;
using System.Collections.Generic;

namespace Adx.Language
{
    /// <summary>
    /// The texts of the program in English and French.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Toolbar captions; the AdxScript and AdxMagic entries have the same text in both
        /// languages.
        /// </summary>
        public enum ToolBarButton { Home, DataSynchro, Markets, Bookmark, History, TechnicalSearch, AdxScript, AdxMagic, AdxSearch, Help, Refresh, Web, Registration, Settings, DataBrowser, LanguageEnglish, LanguageFrench }

        /// <summary>
        /// Labels, buttons, prompts and status messages used across the forms.
        /// </summary>
        public enum Misc
        {
            /// <summary>
            /// Misc.Close is the caption of the closing price (Clôture in French), not a button
            /// that closes a window.
            /// </summary>
            MsgErrorProposeSync, WarningNoSynchronizedExchangePlacesFound, ExchangePlace, Analyze, Expression, Email, SerialKey, Search, Edit, Save, New,
            Delete, Name, Parameters, Script, Import, Cancel, OK, Close, Calibrate, Parameter, From, To, Step, Code, Date, Open, High, Low, Volume, Gain,
            /// <summary>
            /// The LinesRead text is a composite format string: {0} takes the count of lines read
            /// and {1} the count skipped, so it must go through string.Format before display.
            /// </summary>
            Value, Table, Products, DailyQuotes, Analyzes, ExchangePlaces, Synchronization, FieldsRequired, Saved, LinesRead, CalibrationRangeInvalid
        }

        /// <summary>
        /// Window titles, one per form.
        /// </summary>
        public enum Form { FormSynchro, FormLicense, FormSettings, FormCSVImport, FormDataBrowser, FormCalibration }

        /// <summary>
        /// Texts shown while data is downloaded and imported.
        /// </summary>
        public enum Message { DownloadProgress }

        /// <summary>
        /// Each array holds the English text at index 0 and the French text at index 1, following
        /// Language; a new language needs a text added to every array, since GetText indexes the
        /// array by the language value.
        /// </summary>
        static readonly Dictionary<Enum, string[]> Texts = new Dictionary<Enum, string[]>
        {
            [ToolBarButton.Home] = new[] { "Home", "Accueil" },
            [ToolBarButton.DataSynchro] = new[] { "Update", "Mise à jour" },
            [ToolBarButton.Markets] = new[] { "Markets", "Marchés" },
            [ToolBarButton.Bookmark] = new[] { "Bookmark", "Favoris" },
            [ToolBarButton.History] = new[] { "History", "Historique" },
            [ToolBarButton.TechnicalSearch] = new[] { "TechnicalSearch", "Recherche technique" },
            [ToolBarButton.AdxScript] = new[] { "AdxScript", "AdxScript" },
            [ToolBarButton.AdxMagic] = new[] { "AdxMagic", "AdxMagic" },
            [ToolBarButton.AdxSearch] = new[] { "AdxSearch", "AdxRecherche" },
            [ToolBarButton.Help] = new[] { "Help", "Aide" },
            [ToolBarButton.Refresh] = new[] { "Refresh", "Actualiser" },
            [ToolBarButton.Web] = new[] { "Web site", "Site web" },
            [ToolBarButton.Registration] = new[] { "Key", "Clé" },
            [ToolBarButton.Settings] = new[] { "Settings", "Paramètres" },
            [ToolBarButton.DataBrowser] = new[] { "DataBrowser", "Données" },
            [ToolBarButton.LanguageEnglish] = new[] { "English", "Anglais" },
            [ToolBarButton.LanguageFrench] = new[] { "French", "Français" },
            [Misc.MsgErrorProposeSync] = new[] { "Some synchronized exchange places have no data yet. Synchronize now?", "Certaines places synchronisées n'ont pas encore de données. Synchroniser maintenant ?" },
            [Misc.WarningNoSynchronizedExchangePlacesFound] = new[] { "No synchronized exchange place was found. Choose them in the settings.", "Aucune place synchronisée n'a été trouvée. Choisissez-les dans les paramètres." },
            [Misc.ExchangePlace] = new[] { "Exchange place", "Place" },
            [Misc.Analyze] = new[] { "Analyze", "Analyse" },
            [Misc.Expression] = new[] { "Expression", "Expression" },
            [Misc.Email] = new[] { "Email", "Email" },
            [Misc.SerialKey] = new[] { "Serial key", "Numéro de série" },
            [Misc.Search] = new[] { "Search", "Rechercher" },
            [Misc.Edit] = new[] { "Edit", "Modifier" },
            [Misc.Save] = new[] { "Save", "Enregistrer" },
            [Misc.New] = new[] { "New", "Nouveau" },
            [Misc.Delete] = new[] { "Delete", "Supprimer" },
            [Misc.Name] = new[] { "Name", "Nom" },
            [Misc.Parameters] = new[] { "Parameters", "Paramètres" },
            [Misc.Script] = new[] { "Script", "Script" },
            [Misc.Import] = new[] { "Import", "Importer" },
            [Misc.Cancel] = new[] { "Cancel", "Annuler" },
            [Misc.OK] = new[] { "OK", "OK" },
            [Misc.Close] = new[] { "Close", "Clôture" },
            [Misc.Calibrate] = new[] { "Calibrate", "Calibrer" },
            [Misc.Parameter] = new[] { "Parameter", "Paramètre" },
            [Misc.From] = new[] { "From", "De" },
            [Misc.To] = new[] { "To", "À" },
            [Misc.Step] = new[] { "Step", "Pas" },
            [Misc.Code] = new[] { "Code", "Code" },
            [Misc.Date] = new[] { "Date", "Date" },
            [Misc.Open] = new[] { "Open", "Ouverture" },
            [Misc.High] = new[] { "High", "Haut" },
            [Misc.Low] = new[] { "Low", "Bas" },
            [Misc.Volume] = new[] { "Volume", "Volume" },
            [Misc.Gain] = new[] { "Gain", "Gain" },
            [Misc.Value] = new[] { "Value", "Valeur" },
            [Misc.Table] = new[] { "Table", "Table" },
            [Misc.Products] = new[] { "Products", "Produits" },
            [Misc.DailyQuotes] = new[] { "Daily quotes", "Cotations" },
            [Misc.Analyzes] = new[] { "Analyzes", "Analyses" },
            [Misc.ExchangePlaces] = new[] { "Exchange places", "Places" },
            [Misc.Synchronization] = new[] { "Synchronization", "Synchronisation" },
            [Misc.FieldsRequired] = new[] { "Every field is required.", "Tous les champs sont obligatoires." },
            [Misc.Saved] = new[] { "Saved.", "Enregistré." },
            [Misc.LinesRead] = new[] { "{0} lines read, {1} skipped", "{0} lignes lues, {1} ignorées" },
            [Misc.CalibrationRangeInvalid] = new[] { "From must not be greater than To, and Step must be positive.", "De ne doit pas dépasser À, et le pas doit être positif." },
            [Form.FormSynchro] = new[] { "Data synchronization", "Synchronisation des données" },
            [Form.FormLicense] = new[] { "Licence", "Licence" },
            [Form.FormSettings] = new[] { "Settings", "Paramètres" },
            [Form.FormCSVImport] = new[] { "CSV import", "Import CSV" },
            [Form.FormDataBrowser] = new[] { "Data browser", "Navigateur de données" },
            [Form.FormCalibration] = new[] { "Parameter calibration", "Calibrage des paramètres" },
            [Message.DownloadProgress] = new[] { "Downloading and importing data...", "Téléchargement et import des données..." },
        };

        /// <summary>
        /// English gives texts[0] and French texts[1]; for example GetText(Misc.Save,
        /// Language.French) returns "Enregistrer". A key missing from the table returns its member
        /// name, such as "Save", rather than throwing.
        /// </summary>
        public static string GetText(Enum key, Adx.Base.Language language)
        {
            return Texts.TryGetValue(key, out string[] texts) ? texts[(int)language] : key.ToString();
        }
    }
}
