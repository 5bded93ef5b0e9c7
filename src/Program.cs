/*
 * Starts the client: enables visual styles and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace App.Client.Calnotix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
