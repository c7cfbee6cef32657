/*
 * Starts the Windows Forms application. Logging is configured before anything else, so loggers
 * used while the main form runs already write to the file, and the message loop runs until the
 * main form closes.
 */
namespace PortretUnlocker2 {
    using System;
    using System.Text;
    using System.Windows.Forms;
    using NLog;
    using NLog.Config;
    using NLog.Targets;

    internal static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main() {
            configureLogging();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        private static void configureLogging() {
            LoggingConfiguration config = new LoggingConfiguration();
            FileTarget file = new FileTarget();
            config.AddTarget("logfile", file);
            // The colons inside the date format are escaped because NLog would otherwise read them
            // as the start of another layout option.
            file.Layout = "${date:format=yyyy-MM-dd HH\\:mm\\:ss} ${logger} ${level} ${message}";
            file.FileName = "logfile.txt";
            file.AutoFlush = true;
            file.Encoding = Encoding.UTF8;
            config.LoggingRules.Add(new LoggingRule("*", LogLevel.Warn, file));
            LogManager.Configuration = config;
        }
    }
}
