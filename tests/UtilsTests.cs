/*
 * Checks the URL helpers and the logger. isValidHTTPUri is tried on a served file, a 404, a
 * relative path and a file URI, FileNameFromURL on a URL with a path, and Log.Print by reading
 * back the log file it writes for the day.
 */
using System;
using System.IO;
using Xunit;

namespace ADLDownload.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void IsValidHTTPUriNeedsAnAbsoluteUrlThatAnswersOK()
        {
            using (TestServer served = new TestServer(TestServer.Serving(new byte[10])))
            using (TestServer missing = new TestServer(TestServer.Answering(404)))
            {
                Assert.True(Utils.isValidHTTPUri(served.Url + "file.bin"));
                Assert.False(Utils.isValidHTTPUri(missing.Url + "file.bin"));
                // A relative path and a file scheme both fail, so only an absolute http URL whose
                // server answers passes.
                Assert.False(Utils.isValidHTTPUri("folder/file.bin"));
                Assert.False(Utils.isValidHTTPUri("file:///tmp/file.bin"));
            }
        }

        [Fact]
        public void FileNameFromURLIsTheLastSegment()
        {
            Assert.Equal("file.bin", Utils.FileNameFromURL("http://127.0.0.1:8080/files/file.bin"));
        }

        [Fact]
        public void LogPrintWritesHandleAndMessageToDailyFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ADLDownloadLogTest");
            Log log = Log.InstanceUsingFolderAndFilePrefix(folder, "Test_");

            log.Print("written", LogType.General, 42);

            // The path is the Logs folder under the log folder, then the prefix and today's date
            // as day-month-year, with a .log extension.
            string file = Path.Combine(folder, "Logs", "Test_" + DateTime.Now.ToString("dd-MM-yyyy") + ".log");
            // Each entry carries the handle as ID: 42, then a tab, then the message.
            Assert.Contains("ID: 42\twritten", File.ReadAllText(file));
        }
    }
}
