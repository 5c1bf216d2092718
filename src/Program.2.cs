using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ADLDownload
{
    static class Program
    {
        /// <summary>
        /// Stays 0 until Main reads its window handle. Log entries pass it as a tag.
        /// </summary>
        public static long id = 0;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The form receives this same instance, so startup and download entries share one log.
            Log logger = new Log();
            logger.Print("Starting ADLDownload: " + Utils.CommandLineArgsToString(args),LogType.Debug);
            
            Application.EnableVisualStyles();
            Application.Run(new Main(args, logger));
        }
    }
}
