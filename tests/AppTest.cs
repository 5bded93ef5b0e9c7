/*
 * Base class of the UI tests. Each test gets a fresh data folder under the temp directory, and all
 * tests share one in-process site server on a fixed local port. Helpers reach private fields by
 * reflection, click buttons and toolbar items, and read ListView rows. They also answer modal
 * dialogs from a timer while the click that opened them is still waiting. Tests run one at a time,
 * since they set static settings and share the application's list of open forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Adx.Base;
using Adx.Data;
using Adx.Data.Import;
using App.Client.Calnotix;
using App.Client.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test has a data folder of its own and the stand-in site, started once in-process.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected const string SiteURL = "http://localhost:18642/";
        /// <summary>
        /// A static initializer, so the listener starts once, before the first test of any derived
        /// class, and keeps answering in the background for the rest of the run.
        /// </summary>
        static readonly object Site = global::Site.Program.Start(SiteURL);
        protected static readonly string SiteData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        protected MainForm _form;

        protected AppTest()
        {
            Tool.DataFolder = Path.Combine(Path.GetTempPath(), "AppTest-" + Guid.NewGuid());
            Tool.WebSiteURL = SiteURL;
        }

        public void Dispose()
        {
            _form?.Dispose();
            // Copied to a list first, since disposing a form removes it from Application.OpenForms
            // while it is being walked. This also disposes any dialog a test left open.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
        }

        protected MainForm StartForm()
        {
            _form = new MainForm();
            _form.Show();
            Application.DoEvents();
            return _form;
        }

        protected AppManager AppManager => Field<AppManager>(_form, "_appManager");
        protected DataManager DataManager => AppManager.DataManager;

        protected static T Field<T>(object o, string name)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared in a base class. Throws MissingFieldException when no level has the
            // name.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(o);
                }
            }
            throw new MissingFieldException(name);
        }

        protected void Click(object o, string name)
        {
            object item = Field<object>(o, name);
            if (item is ToolStripItem toolStripItem) toolStripItem.PerformClick(); else ((Button)item).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Clicks the button of a dialog's bottom row, or of a bar, that has this text.
        /// </summary>
        protected static void Press(Control parent, string text)
        {
            // Only buttons inside FlowLayoutPanels directly under parent count. Single throws when
            // no button, or more than one, has the text.
            parent.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == text).PerformClick();
            Application.DoEvents();
        }

        protected ExchangePlace ImportSiteFile(string providerGUID, string internalCode)
        {
            ExchangePlace place = DataManager.AddExchangePlace(internalCode, providerGUID, internalCode);
            DataManager.ImportDailyQuotes(place, CSVReader.ReadQuotes(Path.Combine(SiteData, providerGUID + "-" + internalCode + ".csv"), out int skipped));
            return place;
        }

        protected SplittedControl Splitted => Field<SplittedControl>(_form, "_mainSplittedControl");

        protected List<string[]> Rows(object o, string listName)
        {
            // The first subitem of a ListViewItem is the item's own text, so r[0] is the first
            // column.
            return Field<ListView>(o, listName).Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
        }

        protected void Select(object o, string listName, int index)
        {
            ListView list = Field<ListView>(o, listName);
            list.SelectedIndices.Clear();
            list.Items[index].Selected = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Hands each dialog that opens, in order, to its step; a step returns true when it took
        /// the dialog (and closed it).
        /// </summary>
        protected void OnDialogs(params Func<Form, bool>[] steps)
        {
            Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(steps);
            // A Forms timer ticks on the UI thread, and its ticks are still dispatched while a
            // modal dialog runs its own message loop. That lets a step act on a dialog opened by a
            // later Click.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != _form);
                // Only the step at the head of the queue sees the topmost visible form other than
                // the main one. A step that returns false is asked again on the next tick.
                if (top != null && queue.Count > 0 && queue.Peek()(top))
                {
                    queue.Dequeue();
                }
                if (queue.Count == 0)
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        protected static bool IsMessageBox(Form form, string caption)
        {
            if (form.GetType().Name != "MessageBoxForm" || form.Text != caption)
            {
                return false;
            }
            form.Close();
            return true;
        }
    }
}
