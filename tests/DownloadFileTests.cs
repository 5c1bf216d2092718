/*
 * Exercises the downloader against a local HTTP listener. A helper starts an asynchronous download
 * and blocks on a reset event until the completion callback hands back its event args. The tests
 * then check the status, the error and the written file. A separate test calls the length
 * validator directly on hand-built event args, so it needs no server.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace ADLDownload.Tests
{
    public class DownloadFileTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "ADLDownloadTests");

        private static DownloadFileEventArgs Download(TestServer server, string destination)
        {
            DownloadFile downloadFile = new DownloadFile(Log.InstanceUsingFolderAndFilePrefix(Folder, "Test_"));
            DownloadFileEventArgs result = null;
            // The completion event is raised away from the test thread, so this event lets the
            // helper block until it fires.
            ManualResetEventSlim completed = new ManualResetEventSlim();
            // result is assigned before Set, so it is already filled in when Wait returns true.
            downloadFile.DownloadFileCompleted += (sender, e) => { result = e; completed.Set(); };
            downloadFile.DownloadFileAsync(server.Url + "file.bin", destination);
            // A missing completion fails the test after ten seconds instead of hanging it.
            Assert.True(completed.Wait(10000));
            return result;
        }

        [Fact]
        public void DownloadsServedFileToDestination()
        {
            byte[] body = new byte[50000];
            // A fixed seed makes the 50000 bytes the same on every run.
            new Random(1).NextBytes(body);
            string destination = Path.Combine(Folder, "file.bin");
            // Removing any leftover from an earlier run means the byte comparison below can only
            // pass on this download's output.
            File.Delete(destination);
            using (TestServer server = new TestServer(TestServer.Serving(body)))
            {
                DownloadFileEventArgs e = Download(server, destination);

                Assert.Equal(DownloadFileStatus.DownloadFile_Successful, e.Status);
                Assert.Equal(body, File.ReadAllBytes(destination));
            }
        }

        /// <summary>
        /// 400 and 404 map to one status and 502 to 504 to another, while 500 falls through to the
        /// generic error.
        /// </summary>
        [Theory]
        [InlineData(400, DownloadFileStatus.DownloadFile_ErrorURLNotFound)]
        [InlineData(404, DownloadFileStatus.DownloadFile_ErrorURLNotFound)]
        [InlineData(408, DownloadFileStatus.DownloadFile_ErrorTimeout)]
        [InlineData(502, DownloadFileStatus.DownloadFile_ErrorNoConnection)]
        [InlineData(503, DownloadFileStatus.DownloadFile_ErrorNoConnection)]
        [InlineData(504, DownloadFileStatus.DownloadFile_ErrorNoConnection)]
        [InlineData(500, DownloadFileStatus.DownloadFile_ErrorOther)]
        public void MapsHttpErrorToStatus(int httpStatus, DownloadFileStatus expected)
        {
            using (TestServer server = new TestServer(TestServer.Answering(httpStatus)))
            {
                DownloadFileEventArgs e = Download(server, Path.Combine(Folder, "error.bin"));

                Assert.Equal(expected, e.Status);
                Assert.NotNull(e.Error);
            }
        }

        [Fact]
        public void DownloadedFileOfWrongLengthIsRejectedAndDeleted()
        {
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, "not what the server announced");
            // The file holds 29 bytes of text while ContentLength claims 1000, so validation must
            // see a size mismatch.
            DownloadFileEventArgs e = new DownloadFileEventArgs("http://127.0.0.1/file.bin", "file.bin") { TempFilePath = tempFile, ContentLength = 1000 };

            Assert.False(ResponseValidater.validateDownloadedFile(e));
            Assert.Equal(DownloadFileStatus.DownloadFile_ErrorOther, e.Status);
            Assert.False(File.Exists(tempFile));
            // The failure message quotes the rejected file's content.
            Assert.Contains("not what the server announced", e.Message);

            // The first call already deleted this path and no ContentLength is given, so this call
            // reports a file access error, not a length mismatch.
            e = new DownloadFileEventArgs("http://127.0.0.1/file.bin", "file.bin") { TempFilePath = tempFile };
            Assert.False(ResponseValidater.validateDownloadedFile(e));
            Assert.Equal(DownloadFileStatus.DownloadFile_ErrorBadFileAccess, e.Status);
        }
    }
}
