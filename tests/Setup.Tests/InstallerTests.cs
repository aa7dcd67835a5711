/*
 * Tests the installer's download and 7z extraction against local resources: a one-shot HTTP
 * listener on a free loopback port, and a sample archive read from the Data folder under the
 * test's base directory. Each test instance gets its own random folder in the temp path. The
 * constructor creates it and Dispose deletes it with its contents. Since xUnit makes a fresh
 * instance for each test, runs do not share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Install.Utilites;
using Install.Utilites.ZIP;
using Xunit;

namespace Setup.Tests
{
    public class InstallerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public InstallerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task DownloadFileSavesWhatIsServedAndReportsProgressUpTo100()
        {
            // Seeded, so the 5000 bytes are the same on every run; the response sends
            // Content-Length so the client knows the total size.
            var served = new byte[5000];
            new Random(7).NextBytes(served);
            int port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // GetContext blocks until one request arrives, so serving runs on another thread
                // while DownloadFile blocks this one; awaiting it at the end surfaces any error it
                // hit.
                var serving = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.ContentLength64 = served.Length;
                    context.Response.OutputStream.Write(served, 0, served.Length);
                    context.Response.Close();
                });
                var progress = new List<double>();
                string savePath = Path.Combine(folder, "app.7z");

                bool result = new DownloadManager().DownloadFile($"http://127.0.0.1:{port}/app.7z", savePath, (value, total, speed, unit) => progress.Add(value));

                Assert.True(result);
                Assert.Equal(served, File.ReadAllBytes(savePath));
                // Only the last progress report is checked, and it must be exactly 100.
                Assert.Equal(100, progress[progress.Count - 1]);
                await serving;
            }
        }

        [Fact]
        public void DownloadFileThrowsWhenTheAddressDoesNotAnswer()
        {
            // The port was free a moment ago, so nothing answers there and the connection is
            // refused.
            string url = $"http://127.0.0.1:{FreePort()}/app.7z";

            // The failure must come out as a WebException rather than as a false result.
            Assert.ThrowsAny<WebException>(() => new DownloadManager().DownloadFile(url, Path.Combine(folder, "app.7z"), null));
        }

        [Fact]
        public void DeCompressExtractsEveryEntryWithItsFolders()
        {
            string target = Path.Combine(folder, "app");
            Directory.CreateDirectory(target);

            Assert.True(new ZIP_7z().DeCompress(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.7z"), target, 1));
            Assert.Equal("hello top\n", File.ReadAllText(Path.Combine(target, "readme.txt")));
            Assert.Equal("nested content\n", File.ReadAllText(Path.Combine(target, "sub", "data.txt")));
        }

        [Fact]
        public void DeCompressFailsWithoutAnArchive()
        {
            // A missing archive must give false rather than an exception.
            Assert.False(new ZIP_7z().DeCompress(Path.Combine(folder, "missing.7z"), folder, 1));
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a free port, which is released at once so the
        /// test can bind it.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
