/*
 * Main application window: a toolbar switches among four panels placed at the same position with
 * the same anchors (web browser, help, split control and script editor), and which one the user
 * sees depends only on which is visible. Most toolbar handlers highlight one button out of a fixed
 * set of nine and then call a Show method that shows one panel and hides the others. Settings,
 * data browser, CSV import and calibration open as modal dialogs, and most of them call RefreshAll
 * afterwards. One AppManager instance is shared with every panel and dialog through SetKernel.
 * Construction builds the controls, wires the panels, applies the language, asks the server for an
 * install execution id, and then loads the home page with that id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

using Adx.Base;
using Adx.Language;
using App.Client.Controls;

namespace App.Client.Calnotix
{
    /// <summary>
    /// Its only public method besides the constructor is ShowAnalyzeScriptEditor(Analyze);
    /// everything else runs from toolbar clicks or from Initialize.
    /// </summary>
    public class MainForm : Form, IMainForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip _toolStripMain;
        private System.Windows.Forms.ToolStripButton _toolStripBtnHome;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _toolStripBtnMarkets;
        private System.Windows.Forms.ToolStripButton _toolStripBtnBookmark;
        private System.Windows.Forms.ToolStripButton _toolStripBtnHistory;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _toolStripBtnTechnicalSearch;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton _toolStripBtnAdxScript;
        private System.Windows.Forms.ToolStripButton _toolStripBtnAdxMagic;
        private System.Windows.Forms.ToolStripButton _toolStripBtnAdxSearch;
        private App.Client.Controls.WebBrowserControl _webBrowserControl;
        /// <summary>
        /// Hosts the markets, bookmarks, history, technical search, analyze search and registration
        /// views. It is also the second argument passed to every SetKernel call, for panels and
        /// dialogs alike.
        /// </summary>
        private App.Client.Controls.SplittedControl _mainSplittedControl;
        /// <summary>
        /// A separate field from _toolStripSeparator1; the two names differ only by the leading
        /// underscore, and both separators appear in the toolbar.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _toolStripBtnHelp;
        private App.Client.Controls.HelpControl _helpControl;
        private App.Client.Controls.AnalyzeScriptMainControl _analyzeScriptMainControl;
        private System.Windows.Forms.ToolStripButton _toolStripBtnDataSyncho;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton _toolStripBtnWeb;
        private System.Windows.Forms.ToolStripButton _toolStripBtnRegistration;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _toolStripBtnSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripDropDownButton _toolStripDDBtnLanguage;
        private System.Windows.Forms.ToolStripMenuItem _toolStripMenuItemLanguageEnglish;
        private System.Windows.Forms.ToolStripMenuItem _toolStripMenuItemLanguageFrench;
        private System.Windows.Forms.ToolStripButton _toolStripBtnDataBrowser;
        private System.Windows.Forms.ToolStripButton _toolStripBtnRefresh;
        private System.Windows.Forms.ToolStripButton _toolStripButtonCSVImport;
        private System.Windows.Forms.OpenFileDialog _openTxtFileDialog;

        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor body runs
        /// InitializeComponent and Initialize. It holds the current language, the
        /// InstallExecutionId and the DataManager, and every panel and dialog receives this same
        /// instance.
        /// </summary>
        AppManager _appManager = new AppManager();

        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
        {
            // Must run before Initialize, which calls SetKernel and Translate on the controls
            // created here.
            InitializeComponent();
            Initialize();
            // Initialize has already reached _toolStripBtnHome_Click through Translate, so this
            // sets the Home highlight a second time and changes nothing visible.
            UpdateToolStripBtnStyle(_toolStripBtnHome, true);
        }

        #region event managment

        /// <summary>
        /// Wired to the Load event in InitializeComponent and intentionally does nothing; all setup
        /// happens in the constructor.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {

        }

        private void _toolStripMenuItemLanguageEnglish_Click(object sender, EventArgs e)
        {
            Translate(Adx.Base.Language.English);
        }

        private void _toolStripMenuItemLanguageFrench_Click(object sender, EventArgs e)
        {
            Translate(Adx.Base.Language.French);
        }

        private void _toolStripMenuItemWeb_Click(object sender, EventArgs e)
        {
            _appManager.OpenWeb();
        }

        /// <summary>
        /// Active buttons get a DeepSkyBlue background and inactive ones white, and the text stays
        /// black either way. The page handlers restyle only Home, Markets, Bookmark, History,
        /// TechnicalSearch, AdxScript, AdxMagic, AdxSearch and Help. A new page button must
        /// therefore be added to every one of those lists, and to _helpControl_VisibleChanged, or
        /// its highlight will stay on after the user leaves its page.
        /// </summary>
        private void UpdateToolStripBtnStyle(ToolStripButton toolStripBtn, bool isActive)
        {
            if (isActive)
            {
                toolStripBtn.BackColor = Color.DeepSkyBlue;
                toolStripBtn.ForeColor = Color.Black;
            }
            else
            {
                toolStripBtn.BackColor = Color.White;
                toolStripBtn.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Translate also calls this handler with null arguments. That is harmless because neither
        /// sender nor e is read.
        /// </summary>
        private void _toolStripBtnHome_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, true);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowHome();
        }

        /// <summary>
        /// ShowAnalyzeScriptEditor(Analyze) also calls this handler with null arguments, so an
        /// editor opened from code gets the same highlight and panels as a user click.
        /// </summary>
        private void _toolStripBtnAdxScript_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, true);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowAnalyzeScriptEditor();
        }

        private void _toolStripBtnMarkets_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, true);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);
           
            ShowMarkets();
        }

        private void _toolStripBtnBookmark_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, true);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowBookmark();
        }

        private void _toolStripBtnHelp_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, true);

            ShowHelp();
        }

        private void _toolStripBtnHistory_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, true);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowProductHistory();
        }
       
        private void _toolStripMenuItemSettingsCenter_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }

        private void toolStripMenuItemRegistration_Click(object sender, EventArgs e)
        {
            ShowRegistration();
        }

        private void _toolStripBtnTechnicalSearch_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, true);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowTechnicalSearch();
        }

        /// <summary>
        /// Changes no button style. The calibration form is modal, so after it closes the
        /// previously highlighted page and panel are still in place.
        /// </summary>
        private void _toolStripBtnAdxMagic_Click(object sender, EventArgs e)
        {
            ShowAnalyzeMagic();
        }

        private void _toolStripBtnAdxSearch_Click(object sender, EventArgs e)
        {
            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, true);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, false);

            ShowAnalyzeSearch();
        }

        /// <summary>
        /// Like AdxMagic, this leaves the highlight alone. It runs the synchronization, which may
        /// show a progress dialog or the settings dialog.
        /// </summary>
        private void _toolStripBtnDataSyncho_Click(object sender, EventArgs e)
        {
            ShowDataSynchronization();
        }

        private void toolStripBtnWeb_Click(object sender, EventArgs e)
        {
            OpenWeb();
        }

        private void _toolStripBtnRegistration_Click(object sender, EventArgs e)
        {
            ShowRegistration();
        }

        private void _toolStripBtnSettings_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }

        /// <summary>
        /// These _1 handlers are the ones InitializeComponent attaches to the two language menu
        /// items.
        /// </summary>
        private void _toolStripMenuItemLanguageFrench_Click_1(object sender, EventArgs e)
        {
            Translate(Adx.Base.Language.French);
        }

        private void _toolStripMenuItemLanguageEnglish_Click_1(object sender, EventArgs e)
        {
            Translate(Adx.Base.Language.English);
        }

        private void _toolStripBtnDataBrowser_Click(object sender, EventArgs e)
        {
            ShowDataBrowser();
        }

        /// <summary>
        /// Refresh all views
        /// </summary>
        private void _refreshToolStripButton_Click(object sender, EventArgs e)
        {
            RefreshAll();
        }

        /// <summary>
        /// The open dialog filters on .txt and .csv, with an "All" fallback. Cancelling the dialog
        /// skips the import form entirely.
        /// </summary>
        private void _toolStripButtonCSVImport_Click(object sender, EventArgs e)
        {
            if (_openTxtFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CSVImportForm f = new CSVImportForm(_openTxtFileDialog.FileName);
                f.SetKernel(_appManager, _mainSplittedControl, this);
                f.ShowDialog();

                // The views are refreshed only when the import form reports the Import action; any
                // other outcome leaves the displayed data untouched.
                if (f.m_UserAction == AppManager.UserAction.Import)
                {
                    RefreshAll();
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is released
                // here once its m_UserAction has been read.
                f.Dispose();
            }
        }
       #endregion

        /// <summary>
        /// Disposes the designer container only during explicit disposal, then lets Form release
        /// the controls it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. All four panels sit at (0, 47), directly under the 42-pixel-high
        /// toolbar, and are anchored on all sides so they resize together and cover each other. The
        /// toolbar order differs from the field order: AdxSearch comes before AdxScript. The
        /// language drop-down shows only an image, and Translate replaces that image.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._toolStripMain = new System.Windows.Forms.ToolStrip();
            this._toolStripBtnHome = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnMarkets = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnBookmark = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnHistory = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnTechnicalSearch = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnAdxSearch = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnAdxScript = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnAdxMagic = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnRefresh = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnSettings = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnDataBrowser = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnRegistration = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnDataSyncho = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonCSVImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripDDBtnLanguage = new System.Windows.Forms.ToolStripDropDownButton();
            this._toolStripMenuItemLanguageEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripMenuItemLanguageFrench = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripBtnWeb = new System.Windows.Forms.ToolStripButton();
            this._toolStripBtnHelp = new System.Windows.Forms.ToolStripButton();
            this._analyzeScriptMainControl = new App.Client.Controls.AnalyzeScriptMainControl();
            this._helpControl = new App.Client.Controls.HelpControl();
            this._mainSplittedControl = new App.Client.Controls.SplittedControl();
            this._webBrowserControl = new App.Client.Controls.WebBrowserControl();
            this._openTxtFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._toolStripMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStripMain
            // 
            this._toolStripMain.BackColor = System.Drawing.Color.White;
            this._toolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripBtnHome,
            this._toolStripSeparator1,
            this._toolStripBtnMarkets,
            this._toolStripBtnBookmark,
            this._toolStripBtnHistory,
            this._toolStripSeparator2,
            this._toolStripBtnTechnicalSearch,
            this._toolStripBtnAdxSearch,
            this._toolStripSeparator3,
            this._toolStripBtnAdxScript,
            this._toolStripBtnAdxMagic,
            this.toolStripSeparator1,
            this._toolStripBtnRefresh,
            this._toolStripBtnSettings,
            this._toolStripBtnDataBrowser,
            this._toolStripBtnRegistration,
            this.toolStripSeparator4,
            this._toolStripBtnDataSyncho,
            this._toolStripButtonCSVImport,
            this.toolStripSeparator5,
            this._toolStripDDBtnLanguage,
            this.toolStripSeparator3,
            this._toolStripBtnWeb,
            this._toolStripBtnHelp});
            this._toolStripMain.Location = new System.Drawing.Point(2, 2);
            this._toolStripMain.Name = "_toolStripMain";
            this._toolStripMain.Size = new System.Drawing.Size(1246, 42);
            this._toolStripMain.TabIndex = 0;
            // 
            // _toolStripBtnHome
            // 
            this._toolStripBtnHome.BackColor = System.Drawing.Color.White;
            this._toolStripBtnHome.ForeColor = System.Drawing.SystemColors.ControlText;
            this._toolStripBtnHome.Image = global::App.Client.Calnotix.Properties.Resources.BtnHome;
            this._toolStripBtnHome.Name = "_toolStripBtnHome";
            this._toolStripBtnHome.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnHome.Size = new System.Drawing.Size(48, 39);
            this._toolStripBtnHome.Text = "Home";
            this._toolStripBtnHome.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnHome.Click += new System.EventHandler(this._toolStripBtnHome_Click);
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            this._toolStripSeparator1.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnMarkets
            // 
            this._toolStripBtnMarkets.BackColor = System.Drawing.Color.White;
            this._toolStripBtnMarkets.Image = global::App.Client.Calnotix.Properties.Resources.BtnMarkets;
            this._toolStripBtnMarkets.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnMarkets.Name = "_toolStripBtnMarkets";
            this._toolStripBtnMarkets.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnMarkets.Size = new System.Drawing.Size(57, 39);
            this._toolStripBtnMarkets.Text = "Markets";
            this._toolStripBtnMarkets.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnMarkets.Click += new System.EventHandler(this._toolStripBtnMarkets_Click);
            // 
            // _toolStripBtnBookmark
            // 
            this._toolStripBtnBookmark.Image = global::App.Client.Calnotix.Properties.Resources.BtnBookmark;
            this._toolStripBtnBookmark.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnBookmark.Name = "_toolStripBtnBookmark";
            this._toolStripBtnBookmark.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnBookmark.Size = new System.Drawing.Size(69, 39);
            this._toolStripBtnBookmark.Text = "Bookmark";
            this._toolStripBtnBookmark.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnBookmark.Click += new System.EventHandler(this._toolStripBtnBookmark_Click);
            // 
            // _toolStripBtnHistory
            // 
            this._toolStripBtnHistory.Image = global::App.Client.Calnotix.Properties.Resources.BtnHistory;
            this._toolStripBtnHistory.Name = "_toolStripBtnHistory";
            this._toolStripBtnHistory.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnHistory.Size = new System.Drawing.Size(53, 39);
            this._toolStripBtnHistory.Text = "History";
            this._toolStripBtnHistory.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnHistory.Click += new System.EventHandler(this._toolStripBtnHistory_Click);
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            this._toolStripSeparator2.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnTechnicalSearch
            // 
            this._toolStripBtnTechnicalSearch.Image = global::App.Client.Calnotix.Properties.Resources.BtnTechnicalSearch;
            this._toolStripBtnTechnicalSearch.Name = "_toolStripBtnTechnicalSearch";
            this._toolStripBtnTechnicalSearch.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnTechnicalSearch.Size = new System.Drawing.Size(99, 39);
            this._toolStripBtnTechnicalSearch.Text = "TechnicalSearch";
            this._toolStripBtnTechnicalSearch.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnTechnicalSearch.Click += new System.EventHandler(this._toolStripBtnTechnicalSearch_Click);
            // 
            // _toolStripBtnAdxSearch
            // 
            this._toolStripBtnAdxSearch.Image = global::App.Client.Calnotix.Properties.Resources.BtnAdxSearch;
            this._toolStripBtnAdxSearch.Name = "_toolStripBtnAdxSearch";
            this._toolStripBtnAdxSearch.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnAdxSearch.Size = new System.Drawing.Size(71, 39);
            this._toolStripBtnAdxSearch.Text = "AdxSearch";
            this._toolStripBtnAdxSearch.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnAdxSearch.Click += new System.EventHandler(this._toolStripBtnAdxSearch_Click);
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            this._toolStripSeparator3.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnAdxScript
            // 
            this._toolStripBtnAdxScript.Image = global::App.Client.Calnotix.Properties.Resources.BtnAdxScript;
            this._toolStripBtnAdxScript.Name = "_toolStripBtnAdxScript";
            this._toolStripBtnAdxScript.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnAdxScript.Size = new System.Drawing.Size(66, 39);
            this._toolStripBtnAdxScript.Text = "AdxScript";
            this._toolStripBtnAdxScript.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnAdxScript.Click += new System.EventHandler(this._toolStripBtnAdxScript_Click);
            // 
            // _toolStripBtnAdxMagic
            // 
            this._toolStripBtnAdxMagic.BackColor = System.Drawing.Color.White;
            this._toolStripBtnAdxMagic.Image = global::App.Client.Calnotix.Properties.Resources.BtnAdxMagic;
            this._toolStripBtnAdxMagic.Name = "_toolStripBtnAdxMagic";
            this._toolStripBtnAdxMagic.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnAdxMagic.Size = new System.Drawing.Size(69, 39);
            this._toolStripBtnAdxMagic.Text = "AdxMagic";
            this._toolStripBtnAdxMagic.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnAdxMagic.Click += new System.EventHandler(this._toolStripBtnAdxMagic_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnRefresh
            // 
            this._toolStripBtnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripBtnRefresh.Image")));
            this._toolStripBtnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnRefresh.Name = "_toolStripBtnRefresh";
            this._toolStripBtnRefresh.Size = new System.Drawing.Size(50, 39);
            this._toolStripBtnRefresh.Text = "Refresh";
            this._toolStripBtnRefresh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnRefresh.Click += new System.EventHandler(this._refreshToolStripButton_Click);
            // 
            // _toolStripBtnSettings
            // 
            this._toolStripBtnSettings.Image = global::App.Client.Calnotix.Properties.Resources.BtnSettings;
            this._toolStripBtnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnSettings.Name = "_toolStripBtnSettings";
            this._toolStripBtnSettings.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnSettings.Size = new System.Drawing.Size(57, 39);
            this._toolStripBtnSettings.Text = "Settings";
            this._toolStripBtnSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnSettings.Click += new System.EventHandler(this._toolStripBtnSettings_Click);
            // 
            // _toolStripBtnDataBrowser
            // 
            this._toolStripBtnDataBrowser.Image = global::App.Client.Calnotix.Properties.Resources.BtnDataBase;
            this._toolStripBtnDataBrowser.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnDataBrowser.Name = "_toolStripBtnDataBrowser";
            this._toolStripBtnDataBrowser.Size = new System.Drawing.Size(77, 39);
            this._toolStripBtnDataBrowser.Text = "DataBrowser";
            this._toolStripBtnDataBrowser.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnDataBrowser.Click += new System.EventHandler(this._toolStripBtnDataBrowser_Click);
            // 
            // _toolStripBtnRegistration
            // 
            this._toolStripBtnRegistration.Image = global::App.Client.Calnotix.Properties.Resources.BtnRegistration;
            this._toolStripBtnRegistration.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnRegistration.Name = "_toolStripBtnRegistration";
            this._toolStripBtnRegistration.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnRegistration.Size = new System.Drawing.Size(34, 39);
            this._toolStripBtnRegistration.Text = "Key";
            this._toolStripBtnRegistration.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnRegistration.Click += new System.EventHandler(this._toolStripBtnRegistration_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnDataSyncho
            // 
            this._toolStripBtnDataSyncho.Image = global::App.Client.Calnotix.Properties.Resources.BtnDataSynchro;
            this._toolStripBtnDataSyncho.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnDataSyncho.Name = "_toolStripBtnDataSyncho";
            this._toolStripBtnDataSyncho.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnDataSyncho.Size = new System.Drawing.Size(53, 39);
            this._toolStripBtnDataSyncho.Text = "Update";
            this._toolStripBtnDataSyncho.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnDataSyncho.Click += new System.EventHandler(this._toolStripBtnDataSyncho_Click);
            // 
            // _toolStripButtonCSVImport
            // 
            this._toolStripButtonCSVImport.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripButtonCSVImport.Image")));
            this._toolStripButtonCSVImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripButtonCSVImport.Name = "_toolStripButtonCSVImport";
            this._toolStripButtonCSVImport.Size = new System.Drawing.Size(47, 39);
            this._toolStripButtonCSVImport.Text = "Import";
            this._toolStripButtonCSVImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripButtonCSVImport.Click += new System.EventHandler(this._toolStripButtonCSVImport_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripDDBtnLanguage
            // 
            this._toolStripDDBtnLanguage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripDDBtnLanguage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripMenuItemLanguageEnglish,
            this._toolStripMenuItemLanguageFrench});
            this._toolStripDDBtnLanguage.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripDDBtnLanguage.Image")));
            this._toolStripDDBtnLanguage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripDDBtnLanguage.Name = "_toolStripDDBtnLanguage";
            this._toolStripDDBtnLanguage.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripDDBtnLanguage.Size = new System.Drawing.Size(33, 39);
            // 
            // _toolStripMenuItemLanguageEnglish
            // 
            this._toolStripMenuItemLanguageEnglish.Image = global::App.Client.Calnotix.Properties.Resources.BtnLanguageEn;
            this._toolStripMenuItemLanguageEnglish.Name = "_toolStripMenuItemLanguageEnglish";
            this._toolStripMenuItemLanguageEnglish.Size = new System.Drawing.Size(164, 22);
            this._toolStripMenuItemLanguageEnglish.Text = "LanguageEnglish";
            this._toolStripMenuItemLanguageEnglish.Click += new System.EventHandler(this._toolStripMenuItemLanguageEnglish_Click_1);
            // 
            // _toolStripMenuItemLanguageFrench
            // 
            this._toolStripMenuItemLanguageFrench.Image = global::App.Client.Calnotix.Properties.Resources.BtnLanguageFr;
            this._toolStripMenuItemLanguageFrench.Name = "_toolStripMenuItemLanguageFrench";
            this._toolStripMenuItemLanguageFrench.Size = new System.Drawing.Size(164, 22);
            this._toolStripMenuItemLanguageFrench.Text = "LanguageFrench";
            this._toolStripMenuItemLanguageFrench.Click += new System.EventHandler(this._toolStripMenuItemLanguageFrench_Click_1);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 42);
            // 
            // _toolStripBtnWeb
            // 
            this._toolStripBtnWeb.Image = global::App.Client.Calnotix.Properties.Resources.BtnWeb;
            this._toolStripBtnWeb.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnWeb.Name = "_toolStripBtnWeb";
            this._toolStripBtnWeb.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnWeb.Size = new System.Drawing.Size(81, 39);
            this._toolStripBtnWeb.Text = "Calnotix.com";
            this._toolStripBtnWeb.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnWeb.Click += new System.EventHandler(this.toolStripBtnWeb_Click);
            // 
            // _toolStripBtnHelp
            // 
            this._toolStripBtnHelp.Image = global::App.Client.Calnotix.Properties.Resources.BtnHelp;
            this._toolStripBtnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripBtnHelp.Name = "_toolStripBtnHelp";
            this._toolStripBtnHelp.Padding = new System.Windows.Forms.Padding(2);
            this._toolStripBtnHelp.Size = new System.Drawing.Size(40, 39);
            this._toolStripBtnHelp.Text = "Help";
            this._toolStripBtnHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this._toolStripBtnHelp.Click += new System.EventHandler(this._toolStripBtnHelp_Click);
            // 
            // _analyzeScriptMainControl
            // 
            this._analyzeScriptMainControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._analyzeScriptMainControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this._analyzeScriptMainControl.Location = new System.Drawing.Point(0, 47);
            this._analyzeScriptMainControl.Name = "_analyzeScriptMainControl";
            this._analyzeScriptMainControl.Size = new System.Drawing.Size(1245, 698);
            this._analyzeScriptMainControl.TabIndex = 5;
            // 
            // _helpControl
            // 
            this._helpControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._helpControl.AutoScroll = true;
            this._helpControl.BrowserUri = new System.Uri("about:blank", System.UriKind.Absolute);
            this._helpControl.Location = new System.Drawing.Point(0, 47);
            this._helpControl.Name = "_helpControl";
            this._helpControl.Size = new System.Drawing.Size(1248, 705);
            this._helpControl.TabIndex = 4;
            // 
            // _mainSplittedControl
            // 
            this._mainSplittedControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._mainSplittedControl.HelpControl = null;
            this._mainSplittedControl.Location = new System.Drawing.Point(0, 47);
            this._mainSplittedControl.MainForm = null;
            this._mainSplittedControl.Name = "_mainSplittedControl";
            this._mainSplittedControl.Size = new System.Drawing.Size(1248, 698);
            this._mainSplittedControl.TabIndex = 3;
            // 
            // _webBrowserControl
            // 
            this._webBrowserControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._webBrowserControl.AutoScroll = true;
            this._webBrowserControl.BrowserUri = new System.Uri("about:blank", System.UriKind.Absolute);
            this._webBrowserControl.Location = new System.Drawing.Point(0, 47);
            this._webBrowserControl.Name = "_webBrowserControl";
            this._webBrowserControl.Size = new System.Drawing.Size(1248, 698);
            this._webBrowserControl.TabIndex = 2;
            // 
            // _openTxtFileDialog
            // 
            this._openTxtFileDialog.Filter = "Text (*.txt), CSV (*.csv) |*.txt;*.csv| All (*.*) | *.*";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1250, 750);
            this.Controls.Add(this._analyzeScriptMainControl);
            this.Controls.Add(this._helpControl);
            this.Controls.Add(this._mainSplittedControl);
            this.Controls.Add(this._webBrowserControl);
            this.Controls.Add(this._toolStripMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(850, 600);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calnotix";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this._toolStripMain.ResumeLayout(false);
            this._toolStripMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region Init functions

        /// <summary>
        /// Exceptions from the wiring or from Translate are logged and rethrown, which makes the
        /// constructor fail. The install-execution request has its own catch, so a failure there
        /// never stops startup.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Each panel receives the same manager, the split control and this form. The split
                // control passes itself as its own second argument.
                _webBrowserControl.SetKernel(_appManager, _mainSplittedControl, this);
                _helpControl.SetKernel(_appManager, _mainSplittedControl, this);
                // MainForm and HelpControl are null in the designer and are set here, before the
                // split control's SetKernel.
                _mainSplittedControl.MainForm = this;
                _mainSplittedControl.HelpControl = _helpControl;
                _mainSplittedControl.SetKernel(_appManager, _mainSplittedControl, this);
                _analyzeScriptMainControl.SetKernel(_appManager, _mainSplittedControl, this);

                // Translate ends by calling RefreshAll and the Home click handler. The home page
                // is therefore first loaded before the InstallExecutionId below has been fetched.
                Translate(_appManager.Language);

                try
                {
                    // The request is built from the GUID, email, serial key and URL language code.
                    // The whole response is read as one string.
                    using (System.IO.Stream s = Adx.Base.Tool.GetInstallExecutionWebRequest(_appManager.DataManager.GetGUID(), _appManager.DataManager.GetEmail(), _appManager.DataManager.GetSerialKey(), _appManager.GetLanguageForURL()).GetResponse().GetResponseStream())
                    {
                        System.IO.StreamReader sr = new System.IO.StreamReader(s);
                        string webReturn = sr.ReadToEnd();

                        // Parse throws if the body is not a JSON array. The empty catch below then
                        // swallows it, and InstallExecutionId keeps its previous value.
                        JArray ja = JArray.Parse(webReturn);
                        // For example, the response [{"InstallExecutionId": 42}] sets the id to
                        // 42. An empty array, an array with two elements, or an element without
                        // that property leaves the id unchanged.
                        if (ja.Count == 1)
                        {
                            JToken jToken = ja[0];

                            if (jToken["InstallExecutionId"] != null)
                            {
                                // long.Parse throws on a non-numeric value, and that exception is
                                // also swallowed by the catch below.
                                _appManager.InstallExecutionId = long.Parse(jToken["InstallExecutionId"].ToString());
                            }
                        }
                    }
                }
                catch (Exception) { }

                // Loads the home page a second time, now with whatever InstallExecutionId the
                // request produced.
                ShowHome();

                //Refresh help when "visible" change
                _helpControl.VisibleChanged += new EventHandler(_helpControl_VisibleChanged);
            }
            catch (Exception ex)
            {
                // The message goes to the application log before the exception propagates to the
                // caller that constructs the form.
                Adx.Base.Tool.AddLog(MessageType.Exception, ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// _mainSplittedControl also holds _helpControl, so help can become visible without the
        /// Help button being clicked. Whenever help becomes visible, this handler hides the
        /// other three panels and marks Help as the active button; hiding help does nothing here.
        /// </summary>
        void _helpControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!_helpControl.Visible)
            {
                return;
            }

            // ShowHelp triggers this handler through _helpControl.Show(), so on that path these
            // hides run before ShowHelp hides the split control and the script editor again
            // itself.
            _webBrowserControl.Hide();
            _mainSplittedControl.Hide();
            _analyzeScriptMainControl.Hide();

            UpdateToolStripBtnStyle(_toolStripBtnHome, false);
            UpdateToolStripBtnStyle(_toolStripBtnMarkets, false);
            UpdateToolStripBtnStyle(_toolStripBtnBookmark, false);
            UpdateToolStripBtnStyle(_toolStripBtnHistory, false);
            UpdateToolStripBtnStyle(_toolStripBtnTechnicalSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxScript, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxMagic, false);
            UpdateToolStripBtnStyle(_toolStripBtnAdxSearch, false);
            UpdateToolStripBtnStyle(_toolStripBtnHelp, true);
        }

        /// <summary>
        /// Translate texts
        /// </summary>
        private void Translate(Adx.Base.Language language)
        {
            // The new language is stored first, so the manager already holds it when the texts are
            // fetched below and when each panel's Translate runs.
            _appManager.Language = language;

            // Whatever language is current, its own menu item is disabled, so the user can only
            // pick the other one. Any value other than French takes the English branch.
            if (language == Adx.Base.Language.French)
            {
                _toolStripDDBtnLanguage.Image = App.Client.Calnotix.Properties.Resources.BtnLanguageFr;
                _toolStripMenuItemLanguageEnglish.Enabled = true;
                _toolStripMenuItemLanguageFrench.Enabled = false;
            }
            else
            {
                _toolStripDDBtnLanguage.Image = App.Client.Calnotix.Properties.Resources.BtnLanguageEn;
                _toolStripMenuItemLanguageEnglish.Enabled = false;
                _toolStripMenuItemLanguageFrench.Enabled = true;
            }

            // Only the buttons listed here are relabeled. The Import button keeps its designer
            // text "Import", and the language drop-down shows only the image set above.
            _toolStripBtnHome.Text = _appManager.GetText(Localization.ToolBarButton.Home);
            _toolStripBtnDataSyncho.Text = _appManager.GetText(Localization.ToolBarButton.DataSynchro);
            _toolStripBtnMarkets.Text = _appManager.GetText(Localization.ToolBarButton.Markets);
            _toolStripBtnBookmark.Text = _appManager.GetText(Localization.ToolBarButton.Bookmark);
            _toolStripBtnHistory.Text = _appManager.GetText(Localization.ToolBarButton.History);
            _toolStripBtnTechnicalSearch.Text = _appManager.GetText(Localization.ToolBarButton.TechnicalSearch);
            _toolStripBtnAdxScript.Text = _appManager.GetText(Localization.ToolBarButton.AdxScript);
            _toolStripBtnAdxMagic.Text = _appManager.GetText(Localization.ToolBarButton.AdxMagic);
            _toolStripBtnAdxSearch.Text = _appManager.GetText(Localization.ToolBarButton.AdxSearch);
            _toolStripBtnHelp.Text = _appManager.GetText(Localization.ToolBarButton.Help);
            _toolStripBtnRefresh.Text = _appManager.GetText(Localization.ToolBarButton.Refresh);
            _toolStripBtnWeb.Text = _appManager.GetText(Localization.ToolBarButton.Web);
            _toolStripBtnRegistration.Text = _appManager.GetText(Localization.ToolBarButton.Registration);
            _toolStripBtnSettings.Text = _appManager.GetText(Localization.ToolBarButton.Settings);
            _toolStripBtnDataBrowser.Text = _appManager.GetText(Localization.ToolBarButton.DataBrowser);
            _toolStripMenuItemLanguageEnglish.Text = _appManager.GetText(Localization.ToolBarButton.LanguageEnglish);
            _toolStripMenuItemLanguageFrench.Text = _appManager.GetText(Localization.ToolBarButton.LanguageFrench);

            // Each panel translates its own texts after the manager's language has changed.
            _webBrowserControl.Translate();
            _helpControl.Translate();
            _mainSplittedControl.Translate();
            _analyzeScriptMainControl.Translate();

            // A language change always refreshes every panel and returns to the Home page,
            // whatever page was active before.
            RefreshAll();
            _toolStripBtnHome_Click(null, null);
        }

        #endregion
        #region Displays

        /// <summary>
        /// Refreshes all four panels, including the hidden ones, so a panel shows current data when
        /// it is next made visible.
        /// </summary>
        private void RefreshAll()
        {
            _webBrowserControl.RefreshAll();
            _helpControl.RefreshAll();
            _mainSplittedControl.RefreshAll();
            _analyzeScriptMainControl.RefreshAll();
        }

        /// <summary>
        /// Open browser with website
        /// </summary>
        private void OpenWeb()
        {
            _appManager.OpenWeb();
        }

        /// <summary>
        /// The home URL combines the GUID, the InstallExecutionId and the language code. new Uri
        /// throws if the returned string is not a valid absolute URI.
        /// </summary>
        private void ShowHome()
        {
            _webBrowserControl.Show();
            _helpControl.Hide();
            _mainSplittedControl.Hide();
            _analyzeScriptMainControl.Hide();

            String homeWebPageFilePath = Tool.GetHomePageURL(_appManager.DataManager.GetGUID(), _appManager.InstallExecutionId, _appManager.GetLanguageForURL());
            _webBrowserControl.BrowserUri = new Uri(homeWebPageFilePath);
        }

        private void ShowMarkets()
        {
            // Hiding help raises VisibleChanged, whose handler acts only when help becomes
            // visible, so the order of these calls does not matter.
            _webBrowserControl.Hide();
            _helpControl.Hide();
            // The split control is shown before it switches to its markets view. Bookmark,
            // history, technical search and analyze search follow the same pattern and differ only
            // in the view they select.
            _mainSplittedControl.Show();
            _mainSplittedControl.ShowMarkets();
            _analyzeScriptMainControl.Hide();
        }

        private void ShowBookmark()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Show();
            _mainSplittedControl.ShowBookmarks();
            _analyzeScriptMainControl.Hide();
        }

        private void ShowProductHistory()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Show();
            _mainSplittedControl.ShowProductHistory();
            _analyzeScriptMainControl.Hide();
        }

        private void ShowTechnicalSearch()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Show();
            _mainSplittedControl.ShowTechnicalSearch();
            _analyzeScriptMainControl.Hide();
        }

        private void ShowAnalyzeSearch()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Show();
            _mainSplittedControl.ShowAnalyzeSearch();
            _analyzeScriptMainControl.Hide();
        }

        /// <summary>
        /// Unlike the settings and data browser dialogs, this one is judged by the form's own
        /// DialogResult rather than by m_UserAction. The views are refreshed only when it returns
        /// OK.
        /// </summary>
        private void ShowAnalyzeMagic()
        {
            AnalyzeParamsCalibrationForm f = new AnalyzeParamsCalibrationForm();
            f.SetKernel(_appManager, _mainSplittedControl, this);
            f.ShowDialog();

            if (f.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                RefreshAll();
            }
        }

        /// <summary>
        /// This goes through the AdxScript click handler so that button styles and panel visibility
        /// match a user click, and then loads the analyze by its id. A null analyze throws when
        /// AnalyzeId is read, after the panels have already switched.
        /// </summary>
        public void ShowAnalyzeScriptEditor(Analyze analyze)
        {
            //Prepare analyze editor
            _toolStripBtnAdxScript_Click(null, null);

            _analyzeScriptMainControl.ShowAnalyze(analyze.AnalyzeId);
        }

        /// <summary>
        /// Shows only the script editor panel; it does not change which analyze the editor holds.
        /// </summary>
        private void ShowAnalyzeScriptEditor()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Hide();
            _analyzeScriptMainControl.Show();
        }

        /// <summary>
        /// Help is shown before it is asked to display its content, and showing it raises
        /// _helpControl_VisibleChanged.
        /// </summary>
        private void ShowHelp()
        {
            _webBrowserControl.Hide();
            _helpControl.Show();
            _mainSplittedControl.Hide();
            _analyzeScriptMainControl.Hide();
            _helpControl.ShowHelp();
        }

        /// <summary>
        /// The sync tab is preselected only when showSyncTab is true, which is how
        /// ShowDataSynchronization calls it after finding nothing to synchronize.
        /// </summary>
        private void ShowSettings(bool showSyncTab = false)
        {
            SettingsForm f = new SettingsForm();
            f.SetKernel(_appManager, _mainSplittedControl, this);

            if (showSyncTab)
            {
                f.SelectSyncTab();
            }

            f.ShowDialog();

            // The views are refreshed only on the OK action, and the form is disposed here because
            // ShowDialog does not dispose it.
            if (f.m_UserAction == AppManager.UserAction.OK)
            {
                RefreshAll();
            }
            f.Dispose();

            //Propose data synchronization
            bool hasSynchronizedData = false;
            // Despite its name, the flag becomes true when a synchronized place either has no
            // local ExchangePlace or has no daily quote yet. For example, with places A (has
            // quotes) and B (not stored locally), A leaves the flag false, B sets it true, and the
            // loop stops.
            List<ExchangePlaceBase> synchronizedExchangePlaces = _appManager.DataManager.GetAllSynchronizedExchangePlaces();
            foreach (ExchangePlaceBase epb in synchronizedExchangePlaces)
            {
                ExchangePlace ep = _appManager.DataManager.GetExchangePlace(epb.ProviderGUID, epb.InternalCode);
                if (ep != null)
                {
                    // IsDateTimeNull on the latest daily quote date marks a place that exists
                    // locally but has never received quotes.
                    if (Adx.Base.Convention.IsDateTimeNull(_appManager.DataManager.GetLatestDailyQuoteByExchangePlace(ep.ExchangePlaceId)))
                    {
                        hasSynchronizedData = true;
                    }
                }
                else
                {
                    hasSynchronizedData = true;
                }

                // Stops at the first place that qualifies; one is enough to propose
                // synchronization.
                if (hasSynchronizedData)
                {
                    break;
                }
            }

            // Thanks to the short-circuit, the question is asked only when the flag is true. A Yes
            // opens the synchronization, which can open this settings dialog again when it finds
            // nothing to import. Each further Yes nests another modal round.
            if (hasSynchronizedData
                && MessageBox.Show(_appManager.GetText(Localization.Misc.MsgErrorProposeSync), _appManager.GetText(Localization.Form.FormSynchro),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                ShowDataSynchronization();
            }
        }

        /// <summary>
        /// Registration is displayed inside _mainSplittedControl, which is shown while the other
        /// panels are hidden. The button styles are not changed.
        /// </summary>
        private void ShowRegistration()
        {
            _webBrowserControl.Hide();
            _helpControl.Hide();
            _mainSplittedControl.Show();
            _analyzeScriptMainControl.Hide();
            _mainSplittedControl.ShowRegistration();
        }

        private void ShowDataBrowser()
        {
            DataBrowserForm f = new DataBrowserForm();
            f.SetKernel(_appManager, _mainSplittedControl, this);
            f.ShowDialog();

            if (f.m_UserAction == AppManager.UserAction.OK)
            {
                RefreshAll();
            }
        }

        private void ShowDataSynchronization()
        {
            try
            {
                // This is the locally synchronized list; the index below is filtered against it.
                List<ExchangePlaceBase> synchronizedExchangePlaces = _appManager.DataManager.GetAllSynchronizedExchangePlaces();

                //Test all exchangePlace to update from CSV Index File
                string tempFolderPath = System.IO.Path.Combine(Adx.Base.Tool.GetTempFolder(), "ImportTmp-" + DateTime.Now.Ticks);
                // The folder name ends with the current tick count, so it is normally new. Any
                // existing folder with that name is removed so the download starts empty.
                if (System.IO.Directory.Exists(tempFolderPath))
                {
                    System.IO.Directory.Delete(tempFolderPath, true);
                }
                System.IO.Directory.CreateDirectory(tempFolderPath);

                // The CSV index is downloaded into the temporary folder and parsed into records.
                // The folder is deleted right after parsing.
                List<ExchangePlacePublication> indexEntries = Adx.Data.Import.HTTPExchangePlaceImportTask.GetIndexRecords(Adx.Base.Tool.GetCSVIndexFileURL(), tempFolderPath);//Get CSV Index
                System.IO.Directory.Delete(tempFolderPath, true);

                // Keys have the form ProviderGUID-InternalCode, so provider "abc" with code "X1"
                // becomes "abc-X1". The key stops a place listed twice in the index from being
                // imported twice.
                Dictionary<string, ExchangePlacePublication> exchPlaceToImport = new Dictionary<string, ExchangePlacePublication>();
                foreach (ExchangePlacePublication ep in indexEntries)
                {
                    // An index entry is kept only when IsPublicExchangePlace accepts it for this
                    // GUID, email and serial key, and when it matches a locally synchronized place
                    // on both provider and internal code.
                    if (Adx.Base.Tool.IsPublicExchangePlace(_appManager.DataManager.GetGUID(), _appManager.DataManager.GetEmail(), _appManager.DataManager.GetSerialKey(), "", ep.ProviderGUID, ep.InternalCode))
                    {
                        string key = ep.ProviderGUID + "-" + ep.InternalCode;
                        if (!exchPlaceToImport.ContainsKey(key))
                        {
                            foreach (ExchangePlaceBase epb in synchronizedExchangePlaces)
                            {
                                if (epb.ProviderGUID == ep.ProviderGUID && epb.InternalCode == ep.InternalCode)
                                {
                                    exchPlaceToImport.Add(key, ep);
                                }
                            }
                        }
                    }
                }

                if (exchPlaceToImport != null
                        && exchPlaceToImport.Count > 0)
                {
                    // A single progress form collects every task and runs them together when
                    // ExecuteModal is called.
                    TaskProgressForm f = new TaskProgressForm(_appManager.GetText(Localization.Form.FormSynchro), _appManager.GetText(Localization.Message.DownloadProgress), "", _appManager.DataManager, false);

                    // Each place gets two tasks with identical parameters, queued in this order:
                    // the exchange place import first, then its analyze import.
                    foreach (ExchangePlacePublication ep in exchPlaceToImport.Values)
                    {
                        Adx.Data.Import.HTTPExchangePlaceImportTask httpTask = new Adx.Data.Import.HTTPExchangePlaceImportTask();
                        Dictionary<string, string> httpParam = new Dictionary<string, string>();
                        httpParam.Add("ProviderGUID", ep.ProviderGUID);
                        httpParam.Add("InternalCode", ep.InternalCode);
                        f.AddTask(httpTask, httpParam);

                        Adx.Data.Import.HTTPExchangePlaceAnalyzeImportTask httpAnalyzeTask = new Adx.Data.Import.HTTPExchangePlaceAnalyzeImportTask();
                        httpParam = new Dictionary<string, string>();
                        httpParam.Add("ProviderGUID", ep.ProviderGUID);
                        httpParam.Add("InternalCode", ep.InternalCode);
                        f.AddTask(httpAnalyzeTask, httpParam);
                    }

                    f.ExecuteModal();
                }
                else if (exchPlaceToImport.Count == 0)
                {
                    // Nothing qualified for import. The user is warned under the license form
                    // title, and the settings dialog then opens on its sync tab.
                    MessageBox.Show(_appManager.GetText(Localization.Misc.WarningNoSynchronizedExchangePlacesFound),
                                    _appManager.GetText(Localization.Form.FormLicense), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    ShowSettings(true);
                }

                // Runs after either branch, so the views reflect whatever the import or the
                // settings dialog changed.
                RefreshAll();
            }
            catch (Exception ex)
            {
                // Failures in the download, the parsing or the queued tasks are shown in the split
                // control instead of propagating, so the click handler itself never throws.
                _mainSplittedControl.ShowException(ex);
            }
        }

        #endregion
    }
}
