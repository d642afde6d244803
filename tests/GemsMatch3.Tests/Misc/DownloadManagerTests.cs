/*
 * Runs DownloadManager end to end against an HttpListener on loopback, then checks the files on
 * disk and the log of requests. The server thread logs each request as path, buildid and file. It
 * answers the list request, which has no file parameter, with three name~length~checksum entries.
 * It fails the first request for sub/new.txt with 500 and serves bzip2 data on the retry. The test
 * steps the engine until the manager destroys itself or sixty seconds pass. It then expects the
 * new and changed files written, the unchanged file never requested, an error message seen on the
 * way and the list saved as hdon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;
using UnityEngine;
using Xunit;

// DownloadManager against an HTTP server on this machine: `serveraddress` is the component's
// setting (a serialized field), set here as a scene would set it.
public class DownloadManagerTests
{
    /// <summary>
    /// The BZip2Stream is disposed before ToArray so the compressor flushes its last block into ms;
    /// ToArray still works after the MemoryStream is closed.
    /// </summary>
    static byte[] BZip2(string text)
    {
        MemoryStream ms = new MemoryStream();
        using (BZip2Stream bz = new BZip2Stream(ms, CompressionMode.Compress, false))
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            bz.Write(data, 0, data.Length);
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Builds one list entry, for example Entry("keep.txt", "kept!") gives keep.txt~5~ followed by
    /// the checksum of those five bytes.
    /// </summary>
    static string Entry(string name, string content)
    {
        byte[] data = Encoding.ASCII.GetBytes(content);
        return name + "~" + data.Length + "~" + CChecksumCalculator.Instance.ComputeChecksum(data);
    }

    [Fact]
    public void DownloadsMissingAndChangedFiles_RetriesErrors_WritesHdon()
    {
        // Binding port 0 lets the OS pick a free port, which is released at once so the
        // HttpListener can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        string root = Path.Combine(Path.GetTempPath(), "misc_dl_" + Guid.NewGuid().ToString("N"));
        string data = Path.Combine(root, "Assets/Data");
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "keep.txt"), "kept!");
        File.WriteAllText(Path.Combine(data, "changed.txt"), "old content");
        // One entry is missing locally, one differs from the local copy and one matches it, so
        // only the first two should be fetched.
        string list = Entry("sub/new.txt", "fresh file") + "|" + Entry("changed.txt", "new content") + "|" + Entry("keep.txt", "kept!");

        List<string> requests = new List<string>();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        Thread serving = new Thread(delegate ()
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives; server.Stop in finally makes it
                    // throw, and the empty catch then ends the thread.
                    HttpListenerContext ctx = server.GetContext();
                    string file = ctx.Request.QueryString["file"];
                    // A request without a file parameter leaves a trailing space in the key, as in
                    // the first expected entry below.
                    string key = ctx.Request.Url.AbsolutePath + " " + ctx.Request.QueryString["buildid"] + " " + file;
                    bool first;
                    // first is true only for a key not yet logged, so the 500 below hits only the
                    // first request for sub/new.txt.
                    lock (requests) { first = !requests.Contains(key); requests.Add(key); }
                    byte[] body = null;
                    if (file == null) body = Encoding.ASCII.GetBytes(list);
                    else if (file == "sub/new.txt" && first) ctx.Response.StatusCode = 500;
                    else if (file == "sub/new.txt") body = BZip2("fresh file");
                    else if (file == "changed.txt") body = BZip2("new content");
                    else ctx.Response.StatusCode = 404;
                    if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        });
        // A background thread cannot keep the test process alive if the listener loop never exits.
        serving.IsBackground = true;
        serving.Start();

        try
        {
            EngineHost.Reset();
            EngineHost.AssetsRoot = root;
            // This value comes back as buildid in every request, per the expected keys.
            DownloadManager.ForcedDownload = "7_1";
            DownloadManager.HDDownloadFinished = false;
            DownloadManager.ErrorMessage = "";
            DownloadManager dm = new GameObject("Downloader").AddComponent<DownloadManager>();
            dm.serveraddress = "127.0.0.1:" + port + "/cc_data";

            bool errorReported = false;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            // dm compares equal to null once the component has destroyed itself; the deadline
            // keeps a hang from blocking the run forever.
            while (dm != null && DateTime.Now < deadline)
            {
                EngineHost.Step();
                // The flag is latched so that an error message visible for only some frames still
                // counts.
                if (DownloadManager.ErrorMessage != "") errorReported = true;
                // No wait while the CRC-check thread runs: the next frame polls it at once.
                if (dm == null || dm.ActState != DownloadManager.DownloadState.WaitForCheckFiles) Thread.Sleep(2);
            }

            Assert.True(dm == null, "the manager ends by destroying itself");
            Assert.True(DownloadManager.HDDownloadFinished);
            Assert.True(errorReported);
            Assert.Equal("fresh file", File.ReadAllText(Path.Combine(data, "sub/new.txt")));
            Assert.Equal("new content", File.ReadAllText(Path.Combine(data, "changed.txt")));
            Assert.Equal("kept!", File.ReadAllText(Path.Combine(data, "keep.txt")));
            Assert.Equal(list, File.ReadAllText(Path.Combine(data, "hdon")));
            lock (requests)
            {
                // Four requests in order: the list, the failed and retried sub/new.txt, and
                // changed.txt; keep.txt is absent because its length and checksum match.
                Assert.Equal(new string[] {
                    "/cc_data/download.php 7_1 ",
                    "/cc_data/download.php 7_1 sub/new.txt",
                    "/cc_data/download.php 7_1 sub/new.txt",
                    "/cc_data/download.php 7_1 changed.txt" }, requests.ToArray());
            }
        }
        finally
        {
            server.Stop();
            DownloadManager.ForcedDownload = "";
            DownloadManager.ErrorMessage = "";
            EngineHost.Reset();
            EngineHost.AssetsRoot = null;
            Directory.Delete(root, true);
        }
    }
}
