/*
 * Starts the Windows Forms application with its arguments regrouped on pipes, and logs startup,
 * exit and any exception thrown from the form loop.
 */
using System;
using System.Windows.Forms;

namespace ADLDownload
{
    internal static class Program
    {
        public static long id;

        [STAThread]
        private static void Main(string[] cmdArgs)
        {
            // Arguments are rejoined with spaces and then split on '|', so a|b c and d become "a"
            // and "b c d"; without a pipe the whole line is one argument.
            string commandLine = string.Join(" ", cmdArgs);
            string[] args = new string[] { commandLine };
            if (commandLine.Contains("|"))
            {
                args = commandLine.Split('|');
            }
            Log log = Log.InstanceUsingFolderAndFilePrefix(Application.StartupPath, "ADLDownload_Err_");
            log.Print("Starting ADLDownload: " + Utils.CommandLineArgsToString(cmdArgs), LogType.Debug);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new Main(args, log));
                log.Print("Closed", LogType.Debug, id);
            }
            catch (Exception ex)
            {
                log.Print(ex.Message, LogType.General, 0L);
            }
        }
    }
}
