/*
 * Decides whether a request succeeded and, if not, records why in the Message and Status of its
 * DownloadFileEventArgs. An error from an earlier step is checked first and mapped from the HTTP
 * status code. Only error-free results go on to the temp file check, and failures are logged when
 * a logger is given.
 */
using System;
using System.IO;
using System.Net;

namespace ADLDownload
{
    public class ResponseValidater
    {
        public static bool ValidateDownloadFileEventArgs(DownloadFileEventArgs e, Log logger)
        {
            bool result = validateError(e);
            if (result)
            {
                result = validateDownloadedFile(e);
            }
            if (!result && logger != null)
            {
                logger.Print(e.Message, LogType.General, 0L);
            }
            return result;
        }

        /// <summary>
        /// Returns true only when Error is null; any error yields false, with Message built from
        /// the URL, the destination and the error text.
        /// </summary>
        public static bool validateError(DownloadFileEventArgs e)
        {
            if (e.Error == null)
            {
                return true;
            }
            e.Message = string.Format("url:{0}  --  dest:{1}  --  Msg:{2}", e.URL, e.Destination, e.Error.Message);
            e.Status = DownloadFileStatus.DownloadFile_ErrorOther;
            WebException webException = e.Error as WebException;
            if (webException == null)
            {
                return false;
            }
            // Without an HTTP response, as with a name resolution or connection failure, Status
            // stays ErrorOther.
            HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
            if (httpWebResponse != null)
            {
                // 400 and 404 map to URLNotFound, 408 to Timeout, 502, 503 and 504 to
                // NoConnection, and anything else to ErrorOther.
                switch (httpWebResponse.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                    case HttpStatusCode.NotFound:
                        e.Status = DownloadFileStatus.DownloadFile_ErrorURLNotFound;
                        break;
                    case HttpStatusCode.RequestTimeout:
                        e.Status = DownloadFileStatus.DownloadFile_ErrorTimeout;
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.GatewayTimeout:
                        e.Status = DownloadFileStatus.DownloadFile_ErrorNoConnection;
                        break;
                    default:
                        e.Status = DownloadFileStatus.DownloadFile_ErrorOther;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty TempFilePath ends in BadFileAccess, either through this check or through
        /// the FileInfo constructor's exception caught below.
        /// </summary>
        public static bool validateDownloadedFile(DownloadFileEventArgs e)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(e.TempFilePath);
                if (string.IsNullOrEmpty(e.TempFilePath) || !fileInfo.Exists)
                {
                    e.Message = "Downloaded File could not be found --> " + e.TempFilePath;
                    e.Status = DownloadFileStatus.DownloadFile_ErrorBadFileAccess;
                    return false;
                }
                // Compares bytes on disk with the HEAD ContentLength: if HEAD said 2048 and 1500
                // bytes arrived, up to 100000 characters are read into Message first, and only
                // then is the file deleted.
                if (fileInfo.Length != e.ContentLength)
                {
                    e.Message = "Contents of File does not match that of server. File Maybe corrupt. Partial Contents --> " + Utils.ReadFileUpToLength(e.TempFilePath, 100000);
                    e.Status = DownloadFileStatus.DownloadFile_ErrorOther;
                    fileInfo.Delete();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                e.Message = ex.Message;
                e.Status = DownloadFileStatus.DownloadFile_ErrorBadFileAccess;
            }
            return false;
        }
    }
}
