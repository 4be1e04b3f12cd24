// Example: the library calls that the app does not make (Lorvolia.SD.PCL.Utils: ListHelper, QueryStringHelper,
// WebRequestHelper with EncodingHelper, FileDownloadHelper), made as a caller would, against a server of its own on
// 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lorvolia.SD.PCL.Utils;
using Lorvolia.SD.PCL.Utils.Extensions;
using Lorvolia.SD.PCL.Utils.Web;
using Lorvolia.SD.Win8.Enumerators;
using Lorvolia.SD.Win8.Interfaces;
using PCLStorage;

/// <summary>
/// Only Name goes into the XML and is read back; ColumnSpan and RowSpan, which the styling sets,
/// are not written.
/// </summary>
class Tile : IXmlSerializable, IResizableGridItem
{
    public string Name { get; set; }
    public int ColumnSpan { get; set; }
    public int RowSpan { get; set; }
    public string SerializeToXml() => new XElement("Tile", new XAttribute("Name", Name)).ToString();
    public void LoadFromXml(XElement element) => Name = (string)element.Attribute("Name");
}

static class Program
{
    static async Task Main()
    {
        // PCLStorage's local storage is the Personal folder ($HOME/Documents here, or the XDG documents folder):
        // point HOME at a temp folder of our own, drop the XDG settings, and make sure it lands there.
        var home = Directory.CreateTempSubdirectory("library-example-").FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        if (!Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create).StartsWith(home))
            throw new InvalidOperationException("Personal folder is outside " + home);
        // Only our own server is called; an HTTP_PROXY setting would otherwise route 127.0.0.1 through it.
        HttpClient.DefaultProxy = new WebProxy();
        var listener = Serve(out var root);
        try
        {
            // Grid needs no server. Web runs while the listener is up.
            Grid();
            await Web(root);
        }
        finally
        {
            // Closing the listener makes the pending GetContextAsync in Serve's loop throw, which
            // ends that unawaited task.
            listener.Close();
            // Removes the temporary home folder and the place.xml written into it.
            Directory.Delete(home, true);
        }
    }

    static void Grid()
    {
        // The tiles are typed as IXmlSerializable because ListHelper takes a list of that type.
        IList<IXmlSerializable> tiles = new[] { "Sé", "Castelo", "Rio", "Ponte" }.Select(n => (IXmlSerializable)new Tile { Name = n }).ToList();
        Print("Tiles before styling", tiles);
        ListHelper.StyleItemsForVariableGridViewById((int)EnuPredefinedList.StyleFullPaneClassifiedSquare, tiles);
        Print("ListHelper StyleFullPaneClassifiedSquare", tiles);
        ListHelper.StyleItemsForVariableGridViewById(0, tiles);
        Print("ListHelper id 0 (uniform)", tiles);
        var xml = ListHelper.ConvertListToXml(tiles);
        Console.WriteLine("ConvertListToXml: " + xml.Length + " chars, " + XElement.Parse(xml).Elements().Count() + " ItemWrapper elements");
        // ToDifferentType hands the loaded items back as Tile, so their type and Name can be
        // printed.
        var back = ListHelper.ConvertXmlToList(xml).ToDifferentType<Tile, IXmlSerializable>();
        Console.WriteLine("ConvertXmlToList: " + string.Join(", ", back.Select(t => t.GetType().Name + " " + t.Name)));
    }

    static void Print(string what, IList<IXmlSerializable> tiles) =>
        Console.WriteLine(what + ": " + string.Join(", ", tiles.Cast<Tile>().Select(t => t.Name + " " + t.ColumnSpan + "x" + t.RowSpan)));

    static async Task Web(string root)
    {
        // Gives root + "place" with id=7 and lang=pt; the printed url shows the separators and
        // encoding CreateQueryString produced.
        var url = QueryStringHelper.CreateQueryString(root + "place", new List<QueryStringHelper.Parameter> {
            new QueryStringHelper.Parameter { Name = "id", Value = "7" }, new QueryStringHelper.Parameter { Name = "lang", Value = "pt" } });
        Console.WriteLine("CreateQueryString: " + url);
        // Parsing the built url back into Url and Parameters shows the round trip.
        var parsed = new QueryStringHelper(url);
        Console.WriteLine("QueryStringHelper: Url " + parsed.Url + ", " + string.Join(", ", parsed.Parameters.Select(p => p.Name + " = " + p.Value)));

        var doc = await WebRequestHelper.GetResponseAsync(url);
        // The server declares ISO-8859-1 both in the header and in the XML declaration. "name" has
        // to be looked up in urn:teldalia, because the root's default namespace also applies to
        // it.
        Console.WriteLine("GetResponseAsync (declared " + doc.Declaration.Encoding + "): name " + doc.Root.ElementWithNamespace("name", "urn:teldalia").Value);
        Console.WriteLine("EncodingHelper.ConvertToUTF8: " + EncodingHelper.ConvertToUTF8("Teldália", "ISO-8859-1"));
        Console.WriteLine("GetRawResponseAsync: " + await WebRequestHelper.GetRawResponseAsync(root + "note"));

        var folder = FileSystem.Current.LocalStorage;
        var file = await folder.CreateFileAsync("place.xml", CreationCollisionOption.ReplaceExisting);
        // The file is created first because DownloadFile writes into an IFile, not to a path. It
        // fetches the same place url that GetResponseAsync read.
        await FileDownloadHelper.DownloadFile(url, file);
        // Joining the Personal folder with the file name shows the real location under the
        // temporary home, because LocalStorage is the Personal folder (see Main).
        Console.WriteLine("DownloadFile -> " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), file.Name) + ": " + await file.ReadAllTextAsync());
    }

    // Serves /place?id=..&lang=.. as an ISO-8859-1 XML document and /note as plain text.
    static HttpListener Serve(out string root)
    {
        // Port 0 lets the OS pick a free port. The probe is stopped at once so that HttpListener
        // can bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        Task.Run(async () =>
        {
            // Requests are handled one at a time, in the order they arrive.
            while (listener.IsListening)
            {
                var c = await listener.GetContextAsync();
                var q = c.Request.QueryString;
                // Any path other than /place gets the plain-text answer, so /note returns "plain
                // text from /note".
                var place = c.Request.Url.AbsolutePath == "/place";
                // id and lang are copied in exactly as sent, so the request from Web gets back
                // id="7" lang="pt".
                var body = place
                    ? Encoding.Latin1.GetBytes("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><place xmlns=\"urn:teldalia\" id=\"" + q["id"] + "\" lang=\"" + q["lang"] + "\"><name>Teldália</name></place>")
                    : Encoding.UTF8.GetBytes("plain text from " + c.Request.Url.AbsolutePath);
                // The charset in each header matches how that body was encoded: Latin1 for the
                // XML, UTF-8 for the text.
                c.Response.ContentType = place ? "text/xml; charset=ISO-8859-1" : "text/plain; charset=utf-8";
                c.Response.OutputStream.Write(body, 0, body.Length);
                // Close sends the response and ends it, which completes the client's request.
                c.Response.Close();
            }
        });
        return listener;
    }
}
