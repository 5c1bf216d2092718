/*
 * Returns up to length characters of a text file, trimmed, decoded as UTF-8 unless a byte order
 * mark says otherwise; a missing or unreadable file yields an empty string.
 */
using System;
using System.IO;
using System.Text;

namespace ADLDownload
{
    public static partial class Utils
    {
        public static string ReadFileUpToLength(string filePath, int length)
        {
            string result = string.Empty;
            try
            {
                char[] buffer = new char[length];
                int count;
                using (StreamReader streamReader = new StreamReader(filePath, Encoding.UTF8, true))
                {
                    count = streamReader.ReadBlock(buffer, 0, length);
                }
                result = new string(buffer, 0, count).Trim();
            }
            catch
            {
            }
            return result;
        }
    }
}
