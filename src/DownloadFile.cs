/*
 * Fetches a URL into a local path using one shared WebClient and checks the result by size.
 * DownloadFileAsync first sends a blocking HEAD request to learn the length. It then either
 * reports the HEAD error at once, sends an empty POST when the length is unknown, or downloads to
 * a new temp file. The same DownloadFileEventArgs object travels as the WebClient user state, so
 * each completion handler records its error, validates it and raises the public callbacks. Calls
 * must not overlap, because WebClient runs one operation at a time, and Cleanup must come last.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace ADLDownload
{
    public class DownloadFile
    {
        /// <summary>
        /// Raised for the download path and for HEAD failures; the args are null when the WebClient
        /// completion carried no DownloadFileEventArgs state.
        /// </summary>
        public EventHandler<DownloadFileEventArgs> DownloadFileCompleted;

        public DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// Raised only on the unknown-length path after the empty POST finishes; only Error is
        /// copied onto the args there, and Status is left as it was.
        /// </summary>
        public EventHandler<DownloadFileEventArgs> UploadStringCompleted;

        /// <summary>
        /// Destination file name whose HEAD failures are not logged, compared case-insensitively
        /// under the current culture.
        /// </summary>
        private const string UploadloadingFile = "Uploadloading.txt";

        private Log logger;

        private WebClient webClient;

        public DownloadFile(Log logger)
        {
            this.logger = logger;
            webClient = new WebClient();
            webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;
            webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;
            webClient.UploadStringCompleted += webClient_UploadStringCompleted;
        }

        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            onDownloadProgressChanged(e);
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadFileEventArgs downloadFileEventArgs = e.UserState as DownloadFileEventArgs;

            if (downloadFileEventArgs != null)
            {
                downloadFileEventArgs.Error = e.Error;
            }
 
            // The copy runs only when there is no error and the temp file length equals the HEAD
            // ContentLength; a null state object also fails here.
            if (validateCompletedDownload(downloadFileEventArgs))
            {
                this.copyTempToDestination(downloadFileEventArgs);
            }

            // The temp file is removed whether or not the copy ran.
            if (downloadFileEventArgs != null)
            {
                File.Delete(downloadFileEventArgs.TempFilePath);
            }

            onDownloadComplete(downloadFileEventArgs);
        }

        private void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            DownloadFileEventArgs downloadFileEventArgs = e.UserState as DownloadFileEventArgs;

            if (downloadFileEventArgs != null)
            {
                downloadFileEventArgs.Error = e.Error;
            }

            if (UploadStringCompleted != null)
            {
                UploadStringCompleted(this, downloadFileEventArgs);
            }
        }

        private void onDownloadComplete(DownloadFileEventArgs e)
        {
            if (DownloadFileCompleted != null)
            {
                DownloadFileCompleted(this, e);
            }
        }

        private void onDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }

        private bool validateCompletedDownload(DownloadFileEventArgs e)
        {
            if (e == null)
            {
                e = new DownloadFileEventArgs(string.Empty, string.Empty);
                e.Status = DownloadFileStatus.DownloadFile_ErrorOther;
                return false;
            }
            return ResponseValidater.ValidateDownloadFileEventArgs(e, logger);
        }

        /// <summary>
        /// On success Status becomes Successful; any exception from File.Copy becomes BadFileAccess
        /// and is logged, not rethrown, so DownloadFileCompleted still fires.
        /// </summary>
        private void copyTempToDestination(DownloadFileEventArgs e)
        {
            try
            {
                // Overwrites an existing destination.
                File.Copy(e.TempFilePath, e.Destination, true);
                e.Status = DownloadFileStatus.DownloadFile_Successful;
            }
            catch (Exception ex)
            {
                e.Status = DownloadFileStatus.DownloadFile_ErrorBadFileAccess;
                logger.Print(ex.Message, LogType.General, 0L);
            }
        }

        public void DownloadFileAsync(string url, string destinationPath)
        {
            Uri uri = new Uri(url);
            logger.Print(string.Format("DownloadFileMethod--> url:{0} dest:{1}", url, destinationPath), LogType.Debug, Program.id);
            DownloadFileEventArgs downloadFileEventArgs = new DownloadFileEventArgs(url, destinationPath);
            // Blocks the caller for the HEAD round trip; a failure is stored in e.Error instead of
            // being thrown, and the next line picks the path from it.
            getFileLengthAndType(uri, downloadFileEventArgs);
            if (ResponseValidater.validateError(downloadFileEventArgs))
            {
                // WebResponse reports -1 when the server sends no Content-Length; then no file is
                // fetched, and the request completes through UploadStringCompleted.
                if (downloadFileEventArgs.ContentLength == -1L)
                {
                    webClient.UploadStringAsync(uri, "POST", string.Empty, downloadFileEventArgs);
                    return;
                }
                // GetTempFileName creates an empty file with a unique name; WebClient writes over
                // it, and the completion handler deletes it afterwards.
                downloadFileEventArgs.TempFilePath = Path.GetTempFileName();
                logger.Print(string.Format("webClientDownloadFile--> url:{0} fileName:{1}", uri, downloadFileEventArgs.TempFilePath), LogType.Debug, Program.id);
                webClient.DownloadFileAsync(uri, downloadFileEventArgs.TempFilePath, downloadFileEventArgs);
                return;
            }
            else
            {
                // Here DownloadFileCompleted is raised synchronously, before DownloadFileAsync
                // returns, unlike the asynchronous paths above.
                if (logger != null && downloadFileEventArgs != null && !UploadloadingFile.Equals(Path.GetFileName(downloadFileEventArgs.Destination), StringComparison.CurrentCultureIgnoreCase))
                {
                    logger.Print(downloadFileEventArgs.Message, LogType.General, 0L);
                }
                onDownloadComplete(downloadFileEventArgs);
                return;
            }
        }

        /// <summary>
        /// Fills ContentLength and ContentType from the HEAD response, or stores the exception in
        /// e.Error; Status is left for validateError to set.
        /// </summary>
        public void getFileLengthAndType(Uri uri, DownloadFileEventArgs e)
        {
            logger.Print(string.Format("getFileLengthAndType--> HttpRequest url:{0} dest:{1}", e.URL, e.Destination), LogType.Debug, Program.id);
            try
            {
                WebRequest webRequest = WebRequest.Create(uri);
                webRequest.Method = "HEAD";
                using (WebResponse response = webRequest.GetResponse())
                {
                    e.ContentLength = response.ContentLength;
                    e.ContentType = response.ContentType;
                }
            }
            catch (Exception ex)
            {
                e.Error = ex;
            }
        }
        /// <summary>
        /// After this, webClient is null, so any later DownloadFileAsync call fails.
        /// </summary>
        public void Cleanup()
        {
            webClient.DownloadProgressChanged -= webClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted -= webClient_DownloadFileCompleted;
            webClient.Dispose();
            webClient = null;
        }
    }
}
