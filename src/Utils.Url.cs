using System;
using System.Linq;
using System.Net;

namespace ADLDownload
{
    /// <summary>
    /// Various helper utilities specific to the application domain.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Joins the arguments with single spaces for logging. An empty array gives an empty
        /// string, and Trim drops the trailing space.
        /// </summary>
        public static string CommandLineArgsToString(string[] args)
        {
            string output = string.Empty;
            foreach (string s in args)
            {
                output += s + " ";
            }

            return output.Trim();
        }

        /// <summary>
        /// Test if a string is a valid URI
        /// </summary>
        /// <param name="uri">Check for valid URI</param>
        /// <returns>True if the string is a valid URI, False otherwise</returns>
        public static bool isValidHTTPUri(string uri)
        {
            Uri uriTest;

            // Relative or malformed strings fail here without any network request.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out uriTest))
                return false;

            // A well-formed URI still counts as invalid unless the server answers a HEAD request
            // with 200, so this call can block for up to the timeout.
            return urlExists(uri);
        }

        /// <summary>
        /// Get name of file from a URI
        /// </summary>
        /// <param name="url">URI of file</param>
        /// <returns>Name of file</returns>
        public static string FileNameFromURL(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;

            return url.Substring(url.LastIndexOf("/") + 1);
        }
        /// <summary>
        /// Checks if a URL exists by seeing if an HTTP request gets a 200 response code
        /// </summary>
        /// <param name="url">The URL</param>
        /// <returns>True if the URL exists</returns>
        static public bool urlExists(string url)
        {
            bool result = false;

            HttpWebResponse webResponse;
            try
            {
                // A scheme other than http or https gives no HttpWebRequest, and so false too.
                HttpWebRequest webRequest = HttpWebRequest.Create(url) as HttpWebRequest;
                webRequest.Timeout = 5000; // miliseconds
                webRequest.Method = "HEAD";

                // Non-success statuses throw WebException and end up false. Other 2xx codes such
                // as 204 also give false.
                webResponse = webRequest.GetResponse() as HttpWebResponse;
                result = webResponse.StatusCode == HttpStatusCode.OK;
                webResponse.Close();
            }
            catch 
            {/* Any exception will returns false.*/  }

            return result;
        }
    }
}
