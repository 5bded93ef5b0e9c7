using System;
using System.Diagnostics;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data;
using Adx.Language;

namespace App.Client.Controls
{
    /// <summary>
    /// What the main form shares with every panel and dialog: the language and the data.
    /// </summary>
    public class AppManager
    {
        public enum UserAction { Cancel, OK, Import }

        public Language Language { get; set; } = Language.English;
        public DataManager DataManager { get; } = new DataManager();
        public long InstallExecutionId { get; set; }

        public string GetText(Enum key)
        {
            return Localization.GetText(key, Language);
        }

        public string GetLanguageForURL()
        {
            return Language == Language.French ? "fr" : "en";
        }

        public void OpenWeb()
        {
            Process.Start(Tool.WebSiteURL);
        }
    }

    public interface IMainForm
    {
        void ShowAnalyzeScriptEditor(Analyze analyze);
    }

    /// <summary>
    /// A panel of the main form.
    /// </summary>
    public class KernelControl : UserControl
    {
        protected AppManager _appManager;

        public void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            _appManager = appManager;
        }

        public virtual void Translate() { }

        public virtual void RefreshAll() { }
    }

    /// <summary>
    /// A dialog of the main form; m_UserAction tells how it was closed.
    /// </summary>
    public class KernelForm : Form
    {
        protected AppManager _appManager;
        protected SplittedControl _splittedControl;
        public AppManager.UserAction m_UserAction = AppManager.UserAction.Cancel;

        public virtual void SetKernel(AppManager appManager, SplittedControl splittedControl, IMainForm mainForm)
        {
            _appManager = appManager;
            _splittedControl = splittedControl;
        }

        protected void Close(AppManager.UserAction userAction)
        {
            m_UserAction = userAction;
            Close();
        }

        FlowLayoutPanel _buttonPanel;

        /// <summary>
        /// A button in the row at the bottom of the dialog, the first on the right.
        /// </summary>
        protected Button AddButton(Enum text, EventHandler click)
        {
            if (_buttonPanel == null)
            {
                _buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                Controls.Add(_buttonPanel);
            }
            return FormLayout.Add(_buttonPanel, new Button(), _appManager.GetText(text), click);
        }
    }

    public static class FormLayout
    {
        /// <summary>
        /// Adds control to parent, with its text and click handler when given.
        /// </summary>
        public static T Add<T>(Control parent, T control, string text = null, EventHandler click = null) where T : Control
        {
            if (text != null)
            {
                control.Text = text;
            }
            if (click != null)
            {
                control.Click += click;
            }
            if (control is Button || control is Label || control is CheckBox)
            {
                control.AutoSize = true;
            }
            parent.Controls.Add(control);
            return control;
        }
    }
}
