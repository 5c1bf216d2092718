/*
 * Carries one request's URL, destination, HEAD results, temp path and outcome between the
 * DownloadFile steps and out to subscribers. Status starts at DownloadFile_Successful, the zero
 * value, and stays there unless a validation or copy step changes it.
 */
using System;

namespace ADLDownload
{
    public enum DownloadFileStatus
    {
        DownloadFile_Successful,
        DownloadFile_ErrorURLNotFound,
        DownloadFile_ErrorTimeout,
        DownloadFile_ErrorNoConnection,
        DownloadFile_ErrorBadFileAccess,
        DownloadFile_ErrorOther
    }

    public class DownloadFileEventArgs : EventArgs
    {
        public DownloadFileStatus Status { get; set; }

        public string URL { get; set; }

        public string Destination { get; set; }

        public Exception Error { get; set; }

        public string Message { get; set; }

        public long ContentLength { get; set; }

        public string ContentType { get; set; }

        public string TempFilePath { get; set; }

        public DownloadFileEventArgs(string url, string destination)
        {
            URL = url;
            Destination = destination;
        }
    }
}
