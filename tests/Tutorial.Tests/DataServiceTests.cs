/*
 * Tests DataService against a real HttpListener that the constructor starts on a loopback port and
 * Dispose closes, so each test instance has its own server. The serve loop answers TaskList.json
 * with a small JSON array, a.zip and chunked.zip with the same 300000 random bytes, and any other
 * path with 404.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Tutorial.Tutorial;
using Xunit;

namespace Tutorial.Tests
{
    /// <summary>
    /// DataService against an HttpListener on a free loopback port.
    /// </summary>
    public class DataServiceTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string strBaseUrl = "http://127.0.0.1:" + FreePort() + "/";
        private readonly byte[] bBinary = new byte[300000];

        public DataServiceTests()
        {
            // A fixed seed gives the same bytes on every run.
            new Random(1).NextBytes(bBinary);
            listener.Prefixes.Add(strBaseUrl);
            listener.Start();
            // Not awaited, so the loop serves requests in the background for the life of this
            // instance.
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Binding port 0 lets the OS choose a free port. The TcpListener is stopped at once so
        /// HttpListener can bind that port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int nPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return nPort;
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                byte[] bData = context.Request.Url.AbsolutePath switch
                {
                    "/TaskList.json" => System.Text.Encoding.UTF8.GetBytes("[{\"ID\":\"a\",\"Target\":2}]"),
                    "/a.zip" or "/chunked.zip" => bBinary,
                    _ => null,
                };
                if (bData == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    // chunked.zip is sent without a Content-Length, so the client must read to the
                    // end of the stream, while a.zip declares its length up front.
                    if (context.Request.Url.AbsolutePath == "/chunked.zip")
                    {
                        context.Response.SendChunked = true;
                    }
                    else
                    {
                        context.Response.ContentLength64 = bData.Length;
                    }
                    await context.Response.OutputStream.WriteAsync(bData);
                }
                // Close ends the response; a 404 gets no body.
                context.Response.Close();
            }
        }

        [Fact]
        public async Task GetDataFromServiceParsesJson()
        {
            JArray json = (JArray)await DataService.GetDataFromServiceAsync(strBaseUrl + "TaskList.json");

            Assert.Equal("a", (string)json[0]["ID"]);
            Assert.Equal(2, (int)json[0]["Target"]);
        }

        [Fact]
        public async Task GetBinaryFromServiceReturnsWholeBytes()
        {
            Assert.Equal(bBinary, await DataService.GetBinaryFromServiceAsync(strBaseUrl + "a.zip"));
            Assert.Equal(bBinary, await DataService.GetBinaryFromServiceAsync(strBaseUrl + "chunked.zip"));
        }

        [Fact]
        public async Task NotFoundOrNoServerGivesNull()
        {
            // A freshly freed port with nothing listening, so the connection fails.
            string strNoServer = "http://127.0.0.1:" + FreePort() + "/TaskList.json";

            // A 404 and a failed connection must both give null rather than throw.
            Assert.Null(await DataService.GetDataFromServiceAsync(strBaseUrl + "none.json"));
            Assert.Null(await DataService.GetBinaryFromServiceAsync(strBaseUrl + "none.zip"));
            Assert.Null(await DataService.GetDataFromServiceAsync(strNoServer));
            Assert.Null(await DataService.GetBinaryFromServiceAsync(strNoServer));
        }
    }
}
