/*
 * The start of the program. It parses the command line into CommandLineArgs and creates the one
 * Main window. With /epid, /spkmode or /speaker the window applies those settings without showing
 * and the program ends with the exit code OnLoaded set; otherwise the window shows and a tray icon
 * brings it back after it was closed to the tray, and its Exit item ends the program.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;

namespace TalbeTor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// One entry per argument that starts with '/': the text up to its first ':' is the key,
        /// compared without case, and the rest is the value, or null for a bare switch such as /r.
        /// </summary>
        public static Hashtable CommandLineArgs = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The executable's name without extension, which names the .ini and .bff files beside it.
        /// </summary>
        public static String ExeName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
        public static String AppFriendlyName = "TalbeTor";
        public static String AppID = "TalbeTor";
        public static Int32 AppLangID = CultureInfo.CurrentUICulture.LCID;

        private System.Windows.Forms.NotifyIcon trayIcon = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            foreach (String Arg in e.Args)
            {
                if (Arg.StartsWith("/"))
                {
                    int nColon = Arg.IndexOf(':');
                    CommandLineArgs[(nColon < 0) ? Arg : Arg.Substring(0, nColon)] = (nColon < 0) ? null : Arg.Substring(nColon + 1);
                }
            }

            Main mainWindow = new Main();
            if (CommandLineArgs.ContainsKey(Util.CmdLineEpID) || CommandLineArgs.ContainsKey(Util.CmdLineSpkMode)
                || CommandLineArgs.ContainsKey(Util.CmdLineSpeaker))
            {
                // Added after the window's own Loaded handler, so it runs once OnLoaded has set
                // the exit code.
                mainWindow.Loaded += (sender, args) => Shutdown(Environment.ExitCode);
                mainWindow.ShowAsCmdLine();
                return;
            }

            trayIcon = new System.Windows.Forms.NotifyIcon();
            trayIcon.Icon = System.Drawing.SystemIcons.Application;
            trayIcon.Text = AppFriendlyName;
            trayIcon.MouseClick += (sender, args) =>
            {
                if (args.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    mainWindow.ShowApp();
                }
            };
            trayIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            trayIcon.ContextMenuStrip.Items.Add("Exit", null, (sender, args) => Shutdown());
            trayIcon.Visible = true;
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (trayIcon != null)
            {
                trayIcon.Dispose();
            }
            base.OnExit(e);
        }
    }
}
