/*
 * Tests the library's helpers. They cover grid styling of list items and an XML round trip,
 * query-string building and parsing, fetching XML in its declared encoding, downloading to a file,
 * cancelling a request, and the async lock. The network tests share a loopback HttpListener from
 * Serve, which also wraps the process-wide default proxies so these requests go direct. Tile is a
 * minimal item that the list helpers can style and serialize, and TempFile adapts a temporary path
 * to IFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lorvolia.SD.PCL.Utils;
using Lorvolia.SD.PCL.Utils.Extensions;
using Lorvolia.SD.PCL.Utils.Threading;
using Lorvolia.SD.PCL.Utils.Web;
using Lorvolia.SD.Win8.Enumerators;
using Lorvolia.SD.Win8.Interfaces;
using PCLStorage;
using Xunit;

namespace Descubra.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Only Name is written to and read from XML, so after a round trip a Tile keeps its name
        /// but its spans are back to zero.
        /// </summary>
        public class Tile : IXmlSerializable, IResizableGridItem
        {
            public string Name { get; set; }
            public int ColumnSpan { get; set; }
            public int RowSpan { get; set; }
            public string SerializeToXml() => new XElement("Tile", new XAttribute("Name", Name)).ToString();
            public void LoadFromXml(XElement element) => Name = (string)element.Attribute("Name");
        }

        /// <summary>
        /// The list is typed as IList&lt;IXmlSerializable&gt; because that is the element type the
        /// ListHelper calls take.
        /// </summary>
        static IList<IXmlSerializable> Tiles(params string[] names) => names.Select(n => (IXmlSerializable)new Tile { Name = n }).ToList();

        /// <summary>
        /// Renders each tile as "ColumnSpanxRowSpan", e.g. "60x60"; the cast throws if the list
        /// holds anything other than Tile.
        /// </summary>
        static string[] Spans(IList<IXmlSerializable> list) => list.Cast<Tile>().Select(t => t.ColumnSpan + "x" + t.RowSpan).ToArray();

        [Fact]
        public void Job26_StylesAGridByPresetAndRoundTripsTheListThroughXml()
        {
            var list = Tiles("Sé", "Castelo", "Rio");
            ListHelper.StyleItemsForVariableGridViewById((int)EnuPredefinedList.StyleFullPaneClassifiedSquare, list);
            Assert.Equal(new[] { "60x60", "30x40", "30x20" }, Spans(list));
            // Only names are compared after the round trip, since Tile does not serialize its
            // spans.
            var back = ListHelper.ConvertXmlToList(ListHelper.ConvertListToXml(list)).ToDifferentType<Tile, IXmlSerializable>();
            Assert.Equal(new[] { "Sé", "Castelo", "Rio" }, back.Select(t => t.Name));
        }

        [Fact]
        public void ListHelper_LaterRuleWins_SoAnIndexedRuleBeforeTheCatchAllLoses()
        {
            var list = Tiles("a", "b");
            // Rules apply in list order: item 0 gets 90x90 and is then overwritten by the
            // catch-all's 30x20, while item 1 gets 30x20 and then 60x40.
            ListHelper.StyleItemsForVariableGridView(list, new List<ListHelper.ListItemStyle> {
                new ListHelper.ListItemStyle { Index = 0, ColumnSpan = 90, RowSpan = 90 },
                new ListHelper.ListItemStyle { ColumnSpan = 30, RowSpan = 20 },
                new ListHelper.ListItemStyle { Index = 1, ColumnSpan = 60, RowSpan = 40 } });
            Assert.Equal(new[] { "30x20", "60x40" }, Spans(list));
        }

        [Fact]
        public void ListHelper_UnknownIdGivesUniformTiles()
        {
            var list = Tiles("a", "b");
            // 99 matches no predefined list, so both items get the 30x20 the assertion expects.
            ListHelper.StyleItemsForVariableGridViewById(99, list);
            Assert.Equal(new[] { "30x20", "30x20" }, Spans(list));
        }

        [Fact]
        public void ListHelper_XmlOfATypeNotImplementingIXmlSerializableThrows()
        {
            // The wrapper names System.Object, which does not implement IXmlSerializable, and the
            // test expects ConvertXmlToList to reject it.
            Assert.Throws<InvalidOperationException>(() => ListHelper.ConvertXmlToList(
                "<LISTHELPER_COLLECTION><ItemWrapper AssemblyQualifiedName='System.Object'><x/></ItemWrapper></LISTHELPER_COLLECTION>"));
        }

        [Fact]
        public async Task Job27_FetchesXmlInItsDeclaredEncodingAndDownloadsIt()
        {
            // ConnectedToInternet is static and shared by every test, so the finally puts the old
            // value back.
            var was = ConnectivityHelper.ConnectedToInternet;
            ConnectivityHelper.ConnectedToInternet = false;
            try { Assert.False(ConnectivityHelper.IsAppConnectedToInternet()); }
            finally { ConnectivityHelper.ConnectedToInternet = was; }

            using (var server = Serve(out var root))
            {
                // Builds root + "place?id=7"; the server copies the id into the root element's id
                // attribute.
                var url = QueryStringHelper.CreateQueryString(root + "place", new List<QueryStringHelper.Parameter> { new QueryStringHelper.Parameter { Name = "id", Value = "7" } });
                var doc = await WebRequestHelper.GetResponseAsync(url);
                Assert.Equal("7", (string)doc.Root.Attribute("id"));
                // The server's root declares the default namespace urn:t, so the name element must
                // be looked up in that namespace; the á checks that the Latin-1 body was decoded
                // correctly.
                Assert.Equal("Teldália", doc.Root.ElementWithNamespace("name", "urn:t").Value);

                var file = new TempFile();
                try
                {
                    // The download is checked through TempFile's ReadAllTextAsync, which reads the
                    // whole file at Path.
                    Assert.Contains("<name>Teldália</name>", await (await FileDownloadHelper.DownloadFile(url, file)).ReadAllTextAsync());
                    // An error status fails the download and leaves the file as it was.
                    await Assert.ThrowsAsync<HttpRequestException>(() => FileDownloadHelper.DownloadFile(root + "missing", file));
                    Assert.Contains("<name>Teldália</name>", await file.ReadAllTextAsync());
                }
                finally { File.Delete(file.Path); }

                // Cancelling the token ends a request that the server has not answered yet.
                var slow = WebRequestHelper.GetResponseAsync(root + "slow", new CancellationTokenSource(200).Token);
                // The server holds /slow for 10 s and the token cancels after 200 ms; the 5 s
                // Task.Delay stops the test from hanging if cancellation had no effect.
                Assert.Same(slow, await Task.WhenAny(slow, Task.Delay(5000)));
                await Assert.ThrowsAsync<WebException>(() => slow);
            }
        }

        [Fact]
        public void QueryStringHelper_ParsesUrlAndParametersAndWritesThemBack()
        {
            // "all" has no '=' and comes back with an empty value, which is why it is written back
            // as "all=".
            var q = new QueryStringHelper("http://h/list?parish=2&all");
            Assert.Equal("http://h/list", q.Url);
            Assert.Equal(new[] { "parish=2", "all=" }, q.Parameters.Select(p => p.Name + "=" + p.Value));
            Assert.Equal("http://h/list?parish=2&all=", QueryStringHelper.CreateQueryString(q.Url, q.Parameters));
        }

        [Fact]
        public void WebRequestHelper_TakesTheEncodingFromTheDeclarationElseUtf8()
        {
            // A code page beyond Latin-1: byte 0x80 is the euro sign in windows-1252.
            var cp1252 = new MemoryStream(Encoding.Latin1.GetBytes("<?xml version=\"1.0\" encoding=\"windows-1252\"?><p>Sé \u0080</p>"));
            var declared = WebRequestHelper.GetXmlEncondingFromStream(cp1252);
            Assert.Equal("windows-1252", declared);
            Assert.Equal("<p>Sé €</p>", XDocument.Parse(EncodingHelper.ConvertToUTF8(new StreamReader(cp1252, Encoding.GetEncoding(declared)).ReadToEnd(), declared)).Root.ToString());
            // With no XML declaration the expected result is "utf-8".
            Assert.Equal("utf-8", WebRequestHelper.GetXmlEncondingFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<p/>"))));
        }

        [Fact]
        public async Task AsyncLock_SecondLockWaitsUntilTheFirstIsDisposed()
        {
            var gate = new AsyncLock();
            var first = await gate.LockAsync();
            var second = gate.LockAsync();
            // The first lease is still held, so the second request must still be pending.
            Assert.False(second.IsCompleted);
            first.Dispose();
            // Disposing the first lease should release the second; the 5 s delay keeps a failure
            // from hanging the test.
            Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
            (await second).Dispose();
        }

        /// <summary>
        /// GetTempFileName creates an empty file on construction, and the caller deletes it;
        /// OpenAsync always throws NotSupportedException.
        /// </summary>
        class TempFile : IFile
        {
            public string Path { get; } = System.IO.Path.GetTempFileName();
            public string Name => System.IO.Path.GetFileName(Path);
            public Task<string> ReadAllTextAsync() => File.ReadAllTextAsync(Path);
            public Task WriteAllTextAsync(string contents) => File.WriteAllTextAsync(Path, contents);
            public Task<Stream> OpenAsync(PCLStorage.FileAccess fileAccess) => throw new NotSupportedException();
        }

        // .NET's HTTP_PROXY proxy does not bypass loopback, so requests to this server go direct.
        class LoopbackDirect : IWebProxy
        {
            readonly IWebProxy proxy;
            public LoopbackDirect(IWebProxy proxy) { this.proxy = proxy; }
            public ICredentials Credentials { get => proxy.Credentials; set => proxy.Credentials = value; }
            public Uri GetProxy(Uri uri) => proxy.GetProxy(uri);
            /// <summary>
            /// Loopback addresses always bypass the proxy; every other URI defers to the wrapped
            /// proxy.
            /// </summary>
            public bool IsBypassed(Uri uri) => uri.IsLoopback || proxy.IsBypassed(uri);
        }

        static HttpListener Serve(out string root)
        {
            // Locking makes the check-and-wrap atomic across tests running in parallel, and the
            // is-checks keep a default that is already wrapped from being wrapped again.
            lock (typeof(LoopbackDirect))
            {
                if (!(HttpClient.DefaultProxy is LoopbackDirect)) HttpClient.DefaultProxy = new LoopbackDirect(HttpClient.DefaultProxy);
                if (!(WebRequest.DefaultWebProxy is LoopbackDirect)) WebRequest.DefaultWebProxy = new LoopbackDirect(WebRequest.DefaultWebProxy);
            }
            // Binding to port 0 lets the OS choose a free port; the probe is stopped so that the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            // Serves one request at a time until the listener stops listening, so a /slow request
            // holds up any requests queued behind it.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var c = await listener.GetContextAsync();
                    if (c.Request.Url.AbsolutePath == "/slow") await Task.Delay(10000);
                    // A 404 still gets the normal body; only the status code marks it as an error.
                    if (c.Request.Url.AbsolutePath == "/missing") c.Response.StatusCode = 404;
                    // The body is encoded in Latin-1 to match both its declaration and the charset
                    // header. A missing id query value concatenates as an empty string, giving
                    // id="".
                    var body = Encoding.Latin1.GetBytes("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><place xmlns=\"urn:t\" id=\"" + c.Request.QueryString["id"] + "\"><name>Teldália</name></place>");
                    c.Response.ContentType = "text/xml; charset=ISO-8859-1";
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    // Close completes the response so that the client's read returns.
                    c.Response.Close();
                }
            });
            return listener;
        }
    }
}
