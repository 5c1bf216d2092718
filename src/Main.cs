using System;
using System.IO;
using System.Windows.Forms;
using System.Security;
using System.Net;
using System.Timers;

namespace ADLDownload
{
    public partial class Main : Form
    {
        /// <summary>
        /// The third argument is appended to this prefix: an ID of "42" targets
        /// "ADL_WM_Listener_42".
        /// </summary>
        private const String WINDOWS_MESSAGE_ID = "ADL_WM_Listener_";

        /// <summary>
        /// IsShown is set in the constructor, which runs before Load, so the mode is already known
        /// here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (IsShown == false)
            {
                // To avoid visible in taskbar as well when we hide Winforms' window  
                this.Visible = false;
                ShowInTaskbar = false;
            }
            base.OnLoad(e);
        }

        private DownloadFile downloadFile;
        private String windowID = string.Empty;
        private Log logger;
        private bool IsShown;

        /// <summary>
        /// Arguments are positional: URL, destination, window ID. Passing a window ID selects
        /// hidden mode. Without one, the form is interactive.
        /// </summary>
        public Main(string[] args, Log logger)
        {
            string url = string.Empty;
            string downloadDest = string.Empty;

            // parameter must at least contain a valid URL that the file is located at
            parseArgs(args, ref url, ref downloadDest, ref windowID);
            this.logger = logger;

            downloadFile = new DownloadFile(logger);
            downloadFile.DownloadFileCompleted += new EventHandler<DownloadFileEventArgs>(DownloadFileCompleted);
            downloadFile.UploadStringCompleted += new EventHandler<DownloadFileEventArgs>(UploadStringCompleted);
            
            
            InitializeComponent();
            // Reading Handle creates the window handle. The hidden-mode download starts later in
            // this constructor, and its completion is marshalled with Invoke, which needs a
            // handle.
            Program.id = this.Handle.ToInt64();

            this.WindowState = FormWindowState.Minimized;
            lMessage.Text = string.Empty;

            logger.Print(String.Format("Init Main\t args: {0}", String.Join(" ",args)), LogType.Debug, Program.id);

            // if URL was specificed in parameter, place it in the URL textbox
            if (!string.IsNullOrEmpty(url))
            {
                tURL.Text = url;
            }

            // if the windowID was passed in, start the download and hide the UI
            if (!string.IsNullOrEmpty(windowID))
            {
                // this means the app was run in 'hidden mode'. This is used by
                // the Host Client Side plug-in
                IsShown = false;
                // No progress handler is attached in this mode, because the form is never shown.
                downloadFile.DownloadFileAsync(url, downloadDest);
            }
            else
            {
                // this means run in 'shown mode UI is shown. This is mode
                // is used for quick and dirty downloading of files
                IsShown = true;
                this.WindowState = FormWindowState.Normal;
                downloadFile.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadFileProgressChanged);
            }
        }

        private void initDelayedClose()
        {
            // Use a Timer (System.Timers) because that way I can call Thread.Sleep
            // and it won't lock up the application and will also allow the Invokes 
            // to occur. Attempting to do the Thread.Sleep in the current thread or 
            // in an invoke will cause the thread to lockup and prevent 'Host' from 
            // receive the message back

            // http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/0d69c92b-913a-428b-a0a1-6d51bd3ec34a
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler(OnDelayedCloseElapsed);
            
            // AutoReset false makes this a single 500 ms shot. Elapsed runs on a thread-pool
            // thread, which is why shutDown re-invokes itself.
            timer.Interval = 500;
            timer.Enabled = true;
            timer.AutoReset = false;

            GC.KeepAlive(timer);    // be prepared for any GC
        }

        private void OnDelayedCloseElapsed(object source, ElapsedEventArgs e)
        {
            System.Timers.Timer t = source as System.Timers.Timer;

            if (t != null)
            {
                // Stopping the timer and detaching the handler keeps shutDown from running twice.
                // Removing a new delegate works because delegates compare by target and method.
                t.Enabled = false; // stop
                t.Elapsed -= new ElapsedEventHandler(OnDelayedCloseElapsed);
            }
            
            shutDown();
        }

        /// <summary>
        /// The URL is normalized before the dialog opens, because the dialog proposes a file name
        /// taken from tURL.Text.
        /// </summary>
        private void bDownload_Click(object sender, EventArgs e)
        {
            lMessage.Text = string.Empty;

            // 1. test if the url is valid
            if (!validateURLTextbox())
                return;

            // 2. ask user to confirm the filename and Path to get file
            string path = saveFileTo();

            // 3. check if valid filename
            if (!validatedestPath(path))
                return;
             
            resetProgressBar();

            // Disable button to prevent multiple 'click' events
            bDownload.Enabled = false;

            // 4. Run the download in an async process
            downloadFile.DownloadFileAsync(tURL.Text, path);
        }

        private void resetProgressBar()
        {
            prog1.Value = 0;
            prog1.Visible = true;
        }

        private bool validateURLTextbox()
        {
            if (string.IsNullOrEmpty(tURL.Text.Replace("http://", string.Empty).Trim()))
            {
                lMessage.Text = "Must enter the url of the file to download";
                return false;
            }

            if (!tURL.Text.StartsWith("http://") && !tURL.Text.StartsWith("https://"))
            {
                tURL.Text = "http://" + tURL.Text;
            }
            
            return true;
        }

        private bool validatedestPath(string destPath)
        {
            // A cancelled save dialog arrives here as an empty string.
            if (string.IsNullOrEmpty(destPath))
            {
                lMessage.Text = "Must specify the location to save the file to";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Missing arguments leave the ref values unchanged. Arguments beyond the third are
        /// ignored.
        /// </summary>
        private void parseArgs(string[] args, ref string url, ref string downloadDest, ref string wmID)
        {
            int len = args.Length;

            if (len > 0)
            {
                url = args[0].Trim();
            }

            if (len > 1)
            {
                downloadDest = args[1].Trim();
            }

            if (len > 2)
            {
                wmID = args[2].Trim();
            }
        }

        /// <summary>
        /// Prompt the use where to save a file, and what name to use. By default
        /// the filename of the URL is displayed.
        /// </summary>
        /// <returns></returns>
        private string saveFileTo()
        {
            SaveFileDialog sfd = new SaveFileDialog();

            // set default directory to current local directory
            sfd.InitialDirectory = Application.StartupPath;
            sfd.FileName = Utils.FileNameFromURL(this.tURL.Text);

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                return sfd.FileName;
            }

            // An empty string means the user cancelled.
            return string.Empty;
        }

        private void DownloadFileCompleted(object sender, DownloadFileEventArgs e)
        {
            fileCompleted(e);
        }

        private void DownloadFileProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            prog1.Value = e.ProgressPercentage;
        }


        private void fileCompleted(DownloadFileEventArgs e)
        {
            // This is called from a background thread, must Invoke on main thread
            // to perform UI work
            if (this.InvokeRequired)
            {
                // Invoke blocks the background thread until the UI work has finished.
                this.Invoke(new fileCompletedDelegate(fileCompleted), new object[] { e });
                return;
            }

            prog1.Visible = false;
            bDownload.Enabled = true; // re-enable the download button

            logger.Print(String.Format("DownloadFileCompleted--> url:{0} dest:{1} status:{2}",
                e.URL,
                e.Destination,
                e.Status), LogType.Debug, Program.id);

            // In hidden mode the caller gets the status whether or not the download failed, and
            // the app always closes afterwards.
            if (!string.IsNullOrEmpty(windowID))
            {
                WindowsMessage.SendMessage(WINDOWS_MESSAGE_ID + windowID, e.Status.ToString());

                // Use a delayed close time to give the UploadString
                // a chance to finish. If I don't, the call to UploadString
                // will immediately fail after the window is closed
                initDelayedClose();
            }
            else
            {
                // On failure the form stays open with the button re-enabled, so the user can try
                // again.
                if (e.Status == DownloadFileStatus.DownloadFile_Successful)
                {
                    MessageBox.Show("File downloaded to: " + e.Destination);
                    shutDown();
                }
                else
                {
                    lMessage.Text = "Error downloading file: refer to log file for more information";
                }
            }
        }

        /// <summary>
        /// This is only acted on in hidden mode. In shown mode it is ignored.
        /// </summary>
        private void UploadStringCompleted(object sender, DownloadFileEventArgs e)
        {
            if (!string.IsNullOrEmpty(windowID))
            {
                WindowsMessage.SendMessage(WINDOWS_MESSAGE_ID + windowID, e.Status.ToString());

                // Use a delayed close time to give the UploadString
                // a chance to finish. If I don't, the call to UploadString
                // will immediately fail after the window is closed
                initDelayedClose(); 
                return;
            }
        }

        private void shutDown()
        {
            // The timer thread reaches this too. Re-invoking puts handler removal and Close on the
            // UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new callbackDelegate(shutDown));
                return;
            }

            logger.Print("Closing ADLDownload", LogType.Debug, Program.id);

            // remove listeners
            downloadFile.DownloadFileCompleted -= DownloadFileCompleted;
            downloadFile.DownloadProgressChanged -= DownloadFileProgressChanged;
            downloadFile.UploadStringCompleted -= UploadStringCompleted;

            downloadFile.Cleanup();
            downloadFile = null;
            
            // Closing the main form ends Application.Run and with it the process.
            this.Close();            
        }

        #region Delegates

        private delegate void callbackDelegate();
        private delegate void fileCompletedDelegate(DownloadFileEventArgs e);

        #endregion
    }
}
