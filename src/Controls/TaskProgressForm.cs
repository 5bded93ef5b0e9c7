/*
 * Collects tasks with their parameter dictionaries through AddTask and runs them on the UI thread
 * from the Shown event, so every AddTask must come before ExecuteModal. Each task is named by its
 * type and parameter values for the detail label and the error list. The OK button is enabled only
 * after the last task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Adx.Data;
using Adx.Data.Import;

namespace App.Client.Controls
{
    /// <summary>
    /// Runs its tasks in order once shown, with a progress bar; a task that fails is listed with
    /// its error and the next one runs. It stays open at the end unless closeAtEnd.
    /// </summary>
    public class TaskProgressForm : Form
    {
        readonly DataManager _dataManager;
        readonly bool _closeAtEnd;
        readonly List<KeyValuePair<ImportTask, Dictionary<string, string>>> _tasks = new List<KeyValuePair<ImportTask, Dictionary<string, string>>>();
        Label _labelDetail;
        ProgressBar _progressBar;
        ListBox _listErrors;
        Button _btnClose;

        public TaskProgressForm(string title, string message, string detail, DataManager dataManager, bool closeAtEnd)
        {
            _dataManager = dataManager;
            _closeAtEnd = closeAtEnd;
            InitializeComponent(title, message, detail);
            Shown += (s, e) => RunTasks();
        }

        /// <summary>
        /// The Fill list is added first, then the Top controls and the Bottom button. Docking runs
        /// from the last-added control, so top to bottom the form shows the message, detail,
        /// progress bar, errors and OK.
        /// </summary>
        void InitializeComponent(string title, string message, string detail)
        {
            Text = title;
            Size = new Size(500, 300);
            _listErrors = FormLayout.Add(this, new ListBox { Dock = DockStyle.Fill });
            _progressBar = FormLayout.Add(this, new ProgressBar { Dock = DockStyle.Top });
            _labelDetail = FormLayout.Add(this, new Label { Dock = DockStyle.Top }, detail);
            FormLayout.Add(this, new Label { Dock = DockStyle.Top }, message);
            _btnClose = FormLayout.Add(this, new Button { Dock = DockStyle.Bottom, Enabled = false }, "OK", (s, e) => Close());
        }

        public void AddTask(ImportTask task, Dictionary<string, string> parameters)
        {
            _tasks.Add(new KeyValuePair<ImportTask, Dictionary<string, string>>(task, parameters));
        }

        public void ExecuteModal()
        {
            ShowDialog();
        }

        void RunTasks()
        {
            _progressBar.Maximum = _tasks.Count;
            foreach (KeyValuePair<ImportTask, Dictionary<string, string>> task in _tasks)
            {
                // For example, a task whose parameter values are X and Y is named by its type
                // followed by "X-Y".
                string name = task.Key.GetType().Name + " " + string.Join("-", task.Value.Values);
                _labelDetail.Text = name;
                // This lets the form repaint the detail label before the task blocks the UI
                // thread.
                Application.DoEvents();
                try
                {
                    task.Key.Run(_dataManager, task.Value);
                }
                catch (Exception ex)
                {
                    _listErrors.Items.Add(name + ": " + ex.Message);
                }
                // The bar advances for failed tasks too, so it reaches Maximum, the task count;
                // with no tasks the loop is skipped and OK is enabled at once.
                _progressBar.Value++;
            }
            _labelDetail.Text = "";
            _btnClose.Enabled = true;
            if (_closeAtEnd)
            {
                Close();
            }
        }
    }
}
