/*
 * Drives the main form in two modes. Shown, an empty URL field and a click on the download button
 * must produce the message label's prompt. Hidden, the built executable is launched under mono
 * with one argument packing url, destination and 42, and the test reads the status it writes to a
 * listener file in the folder named by ADL_WINDOWS. The three hidden runs share that folder and
 * use three local servers: a served file, a 404, and a chunked answer with no length.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ADLDownload.Tests
{
    public class MainTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "ADLDownloadMainTests");

        [Fact]
        public void ShownModeAsksForTheUrlFirst()
        {
            using (Main main = new Main(new string[0], Log.InstanceUsingFolderAndFilePrefix(Folder, "Test_")))
            {
                main.Show();
                main.Controls["tURL"].Text = string.Empty;
                ((Button)main.Controls["bDownload"]).PerformClick();

                Assert.Equal("Must enter the url of the file to download", main.Controls["lMessage"].Text);
            }
        }

        /// <summary>
        /// Starts the built program as a host would, and returns what its listener window received.
        /// </summary>
        private static string RunHidden(string url, string destination)
        {
            // The 42 in this file name is the same number as the last field of the argument built
            // below. The file is emptied first, so only this run's output is read back.
            string listener = Path.Combine(Folder, "ADL_WM_Listener_42");
            File.WriteAllText(listener, string.Empty);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ADLDownload.exe");
            // Each argument is quoted so paths with spaces stay whole, and the second one joins
            // url, destination and 42 with pipes.
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}|{2}|42\"", exe, url, destination)) { UseShellExecute = false };
            start.EnvironmentVariables["ADL_WINDOWS"] = Folder;
            using (Process process = Process.Start(start))
            {
                // A process still running after 15 seconds is killed before the assert, so it does
                // not outlive the test.
                bool ended = process.WaitForExit(15000);
                if (!ended)
                {
                    process.Kill();
                }
                Assert.True(ended);
            }
            return File.ReadAllText(listener).Trim();
        }

        [Fact]
        public void HiddenModeReportsStatusToListenerAndCloses()
        {
            // The listener file is written here before the program starts, so the folder must
            // exist first.
            Directory.CreateDirectory(Folder);
            byte[] body = new byte[30000];
            new Random(2).NextBytes(body);
            string destination = Path.Combine(Folder, "hidden.bin");
            File.Delete(destination);
            bool emptyPost = false;
            using (TestServer served = new TestServer(TestServer.Serving(body)))
            using (TestServer missing = new TestServer(TestServer.Answering(404)))
            using (TestServer noLength = new TestServer(context =>
            {
                // A chunked answer carries no Content-Length.
                context.Response.SendChunked = true;
                // This handler writes no body, and it records whether any request was a POST with
                // an empty body.
                emptyPost |= context.Request.HttpMethod == "POST" && context.Request.ContentLength64 == 0;
            }))
            {
                Assert.Equal("DownloadFile_Successful", RunHidden(served.Url + "file.bin", destination));
                Assert.Equal(body, File.ReadAllBytes(destination));

                File.Delete(destination);
                Assert.Equal("DownloadFile_ErrorURLNotFound", RunHidden(missing.Url + "file.bin", destination));
                // A 404 must leave no destination file behind.
                Assert.False(File.Exists(destination));

                Assert.Equal("DownloadFile_Successful", RunHidden(noLength.Url + "file.bin", destination));
                Assert.True(emptyPost);
            }
        }
    }
}
