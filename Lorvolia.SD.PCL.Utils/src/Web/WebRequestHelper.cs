/*
 * Fetches HTTP resources as raw strings or as parsed XDocuments over two transports: WebRequest,
 * which yields HttpWebResponse, and a per-call HttpClient, which yields HttpResponseMessage and
 * can add a User-agent header. Overloads without a credential read the static
 * COMMON_NETWORK_CREDENTIAL when called, and each operation has a variant that takes a
 * CancellationToken. The XML paths buffer the body with CreateMemoryStream, get the declared
 * encoding from GetXmlEncondingFromStream, reread the text with that encoding, pass it through
 * EncodingHelper.ConvertToUTF8 and parse it inside a task started by Task.Factory.StartNew. The
 * raw paths skip encoding detection and return the decoded body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Threading;
using Lorvolia.SD.PCL.Utils.Extensions;

namespace Lorvolia.SD.PCL.Utils.Web
{
    public class WebRequestHelper
    {
        /// <summary>
        /// Shared by every thread and every overload without a credential; it is read when each
        /// call starts, so changing it affects only later requests, and null sends requests without
        /// credentials.
        /// </summary>
        public static NetworkCredential COMMON_NETWORK_CREDENTIAL { get; set; }
        /// <summary>
        /// Awaits the response, then hands it to a StartNew task as state; an exception from the
        /// request, buffering, encoding lookup or parsing surfaces through the awaited task.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url, NetworkCredential credential)
        {
            HttpWebResponse response = await GetHttpWebResponseAsync(url, credential);

            return await Task.Factory.StartNew(state =>
            {
                Stream stream = (state as HttpWebResponse).GetResponseStream();
                // The body is copied into memory because the encoding lookup reads it once and the
                // decoder must read it again from the start, which a network stream cannot do.
                MemoryStream memStream = CreateMemoryStream(stream);
                string encondingXML = GetXmlEncondingFromStream(memStream);
                // Encoding.GetEncoding throws for a declared name the platform does not know, so
                // such a document fails here instead of being parsed.
                StreamReader streamReader = new StreamReader(memStream, System.Text.Encoding.GetEncoding(encondingXML));
                string contentAsString = streamReader.ReadToEnd();
                string contentAsUTF8 = EncodingHelper.ConvertToUTF8(contentAsString, encondingXML);
                XDocument xDocument = XDocument.Parse(contentAsUTF8);
                stream.Dispose();
                memStream.Dispose();

                return xDocument;
            }, response);
        }
        /// <summary>
        /// Same pipeline as the overload above; the token aborts the request in flight, while
        /// StartNew honours it only if it is cancelled before the parsing task begins.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url, NetworkCredential credential, CancellationToken cancellationToken)
        {
            HttpWebResponse response = await GetHttpWebResponseAsync(url, credential, cancellationToken);

            return await Task.Factory.StartNew(state =>
            {
                Stream stream = (state as HttpWebResponse).GetResponseStream();
                MemoryStream memStream = CreateMemoryStream(stream);
                string encondingXML = GetXmlEncondingFromStream(memStream);
                StreamReader streamReader = new StreamReader(memStream, System.Text.Encoding.GetEncoding(encondingXML));
                string contentAsString = streamReader.ReadToEnd();
                string contentAsUTF8 = EncodingHelper.ConvertToUTF8(contentAsString, encondingXML);
                XDocument xDocument = XDocument.Parse(contentAsUTF8);
                stream.Dispose();
                memStream.Dispose();

                return xDocument;
            }, response, cancellationToken);
        }
        /// <summary>
        /// Copies the stream into a new MemoryStream in 1024-byte reads until a read returns 0, and
        /// leaves the result positioned at its end and the source undisposed; a 2500-byte body read
        /// in full chunks takes reads of 1024, 1024, 452 and 0.
        /// </summary>
        public static MemoryStream CreateMemoryStream(Stream stream)
        {
            MemoryStream memStream = new MemoryStream();
            int bytesRead = 0;
            do
            {
                byte[] buffer = new byte[1024];
                bytesRead = stream.Read(buffer, 0, 1024);
                memStream.Write(buffer, 0, bytesRead);
            } while (stream.CanRead && bytesRead > 0);

            return memStream;
        }
        /// <summary>
        /// Reads the whole stream from position 0 and parses it only to get the XML declaration, so
        /// the stream must be seekable and malformed XML throws here. The first seek is needed
        /// because CreateMemoryStream leaves the position at the end; the second lets the caller's
        /// reader start at the beginning.
        /// </summary>
        public static string GetXmlEncondingFromStream(Stream stream)
        {
            StreamReader sReader = new StreamReader(stream);
            stream.Seek(0, SeekOrigin.Begin);
            string content = sReader.ReadToEnd();
            stream.Seek(0, SeekOrigin.Begin);
            XDocument xDocument = XDocument.Parse(content);
            // A declaration of encoding="ISO-8859-1" returns that name; no declaration, or one
            // without an encoding attribute, falls back to utf-8.
            if (xDocument.Declaration != null && xDocument.Declaration.Encoding != null)
            {
                return xDocument.Declaration.Encoding;
            }
            return "utf-8";
        }
        /// <summary>
        /// Uses COMMON_NETWORK_CREDENTIAL as it stands at the moment of the call.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url)
        {
            return await GetResponseAsync(url, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<XDocument> GetResponseAsync(string url, CancellationToken cancellationToken)
        {
            return await GetResponseAsync(url, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
        /// <summary>
        /// HttpClient path with an optional user agent. The body is buffered from the stream, which
        /// supplies the declared encoding; the text read with it is what gets converted and parsed.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url, string userAgent, NetworkCredential credential)
        {
            HttpResponseMessage response = await GetHttpResponseMessageAsync(url, userAgent, credential);
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                // State is an object[] holding the stream. The task is awaited inside the using
                // block, so the stream stays open while the task reads it.
                return await Task.Factory.StartNew(state =>
                    {
                        Stream s = (state as object[])[0] as Stream;

                        using (MemoryStream memStream = CreateMemoryStream(s))
                        {
                            // Returns with memStream rewound to position 0, so the reader below
                            // decodes the full body with the declared encoding.
                            string encondingXML = GetXmlEncondingFromStream(memStream);
                            StreamReader streamReader = new StreamReader(memStream, System.Text.Encoding.GetEncoding(encondingXML));
                            string contentAsUTF8 = EncodingHelper.ConvertToUTF8(streamReader.ReadToEnd(), encondingXML);
                            return XDocument.Parse(contentAsUTF8);
                        }
                    }, new object[] { stream });
            }
        }
        /// <summary>
        /// Token overload of the HttpClient XML path: the token reaches GetAsync and the StartNew
        /// call, which skips the parse only if cancellation comes before the task starts.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url, string userAgent, NetworkCredential credential, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await GetHttpResponseMessageAsync(url, userAgent, credential, cancellationToken);
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                return await Task.Factory.StartNew(state =>
                {
                    Stream s = (state as object[])[0] as Stream;

                    using (MemoryStream memStream = CreateMemoryStream(s))
                    {
                        string encondingXML = GetXmlEncondingFromStream(memStream);
                        StreamReader streamReader = new StreamReader(memStream, System.Text.Encoding.GetEncoding(encondingXML));
                        string contentAsUTF8 = EncodingHelper.ConvertToUTF8(streamReader.ReadToEnd(), encondingXML);
                        return XDocument.Parse(contentAsUTF8);
                    }
                }, new object[] { stream }, cancellationToken);
            }
        }
        /// <summary>
        /// Sends the given user agent with COMMON_NETWORK_CREDENTIAL.
        /// </summary>
        public static async Task<XDocument> GetResponseAsync(string url, string userAgent)
        {
            return await GetResponseAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<XDocument> GetResponseAsync(string url, string userAgent, CancellationToken cancellationToken)
        {
            return await GetResponseAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
        /// <summary>
        /// Returns the body as text without looking at any XML declaration; the StreamReader
        /// decodes it as UTF-8 unless a byte order mark says otherwise.
        /// </summary>
        public static async Task<string> GetRawResponseAsync(string url, NetworkCredential credential)
        {
            HttpWebResponse response = await GetHttpWebResponseAsync(url, credential);
            return await Task.Factory.StartNew(state =>
                {
                    // The using block disposes the response stream once it has been read to the
                    // end.
                    using (Stream stream = (state as HttpWebResponse).GetResponseStream())
                    {
                        return new StreamReader(stream).ReadToEnd();
                    }
                }, response);
        }
        public static async Task<string> GetRawResponseAsync(string url, NetworkCredential credential, CancellationToken cancellationToken)
        {
            HttpWebResponse response = await GetHttpWebResponseAsync(url, credential, cancellationToken);
            return await Task.Factory.StartNew(state =>
            {
                using (Stream stream = (state as HttpWebResponse).GetResponseStream())
                {
                    return new StreamReader(stream).ReadToEnd();
                }
            }, response, cancellationToken);
        }
        public static async Task<string> GetRawResponseAsync(string url)
        {
            return await GetRawResponseAsync(url, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<string> GetRawResponseAsync(string url, CancellationToken cancellationToken)
        {
            return await GetRawResponseAsync(url, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
        /// <summary>
        /// Decoding is left to HttpContent.ReadAsStringAsync, which takes the charset from the
        /// response headers and not from the body.
        /// </summary>
        public static async Task<string> GetRawResponseAsync(string url, string userAgent, NetworkCredential credential)
        {
            HttpResponseMessage response = await GetHttpResponseMessageAsync(url, userAgent, credential);
            return await response.Content.ReadAsStringAsync();
        }
        public static async Task<string> GetRawResponseAsync(string url, string userAgent, NetworkCredential credential, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await GetHttpResponseMessageAsync(url, userAgent, credential, cancellationToken);
            return await response.Content.ReadAsStringAsync();
        }
        public static async Task<string> GetRawResponseAsync(string url, string userAgent)
        {
            return await GetRawResponseAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<string> GetRawResponseAsync(string url, string userAgent, CancellationToken cancellationToken)
        {
            return await GetRawResponseAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
        /// <summary>
        /// WebRequest.Create picks the request type from the URL scheme, so a non-HTTP URL such as
        /// file: fails the cast below, and new Uri throws for a relative or malformed string.
        /// </summary>
        public static async Task<HttpWebResponse> GetHttpWebResponseAsync(string url, NetworkCredential credential)
        {
            WebRequest request = WebRequest.Create(new Uri(url));
            request.Credentials = credential;

            // Error statuses such as 404 surface as a WebException from GetResponseAsync instead
            // of as a response.
            return (HttpWebResponse)await request.GetResponseAsync();
        }
        /// <summary>
        /// Same as the overload above; cancelling the token aborts the request in flight.
        /// </summary>
        public static async Task<HttpWebResponse> GetHttpWebResponseAsync(string url, NetworkCredential credential, CancellationToken cancellationToken)
        {
            WebRequest request = WebRequest.Create(new Uri(url));
            request.Credentials = credential;

            // Disposing the registration once the response arrives keeps a later cancellation from
            // aborting a request that has already finished.
            using (cancellationToken.Register(request.Abort))
            {
                return (HttpWebResponse)await request.GetResponseAsync();
            }
        }
        public static async Task<HttpWebResponse> GetHttpWebResponseAsync(string url)
        {
            return await GetHttpWebResponseAsync(url, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<HttpWebResponse> GetHttpWebResponseAsync(string url, CancellationToken cancellationToken)
        {
            return await GetHttpWebResponseAsync(url, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
        /// <summary>
        /// Builds a fresh handler and client for every call and puts the credential on the handler;
        /// status codes are not checked, so a 404 response is returned like any other.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHttpResponseMessageAsync(string url, string userAgent, NetworkCredential credential)
        {
            using (HttpClientHandler handler = new HttpClientHandler() { Credentials = credential })
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    // A null or blank user agent sends no header; DefaultRequestHeaders.Add
                    // validates the value and throws FormatException for one it cannot parse.
                    if (!string.IsNullOrWhiteSpace(userAgent))
                    {
                        client.DefaultRequestHeaders.Add("User-agent", userAgent);
                    }

                    // GetAsync buffers the whole body before completing, which keeps the content
                    // readable after the client and handler are disposed on leaving these blocks.
                    return await client.GetAsync(url);
                };
            }
        }
        /// <summary>
        /// Same as the overload above, with the token passed to GetAsync so it cancels both the
        /// send and the body download.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHttpResponseMessageAsync(string url, string userAgent, NetworkCredential credential, CancellationToken cancellationToken)
        {
            using (HttpClientHandler handler = new HttpClientHandler() { Credentials = credential })
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    if (!string.IsNullOrWhiteSpace(userAgent))
                    {
                        client.DefaultRequestHeaders.Add("User-agent", userAgent);
                    }

                    return await client.GetAsync(url, cancellationToken);
                };
            }
        }
        /// <summary>
        /// Fills in COMMON_NETWORK_CREDENTIAL as read at call time.
        /// </summary>
        public static async Task<HttpResponseMessage> GetHttpResponseMessageAsync(string url, string userAgent)
        {
            return await GetHttpResponseMessageAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL);
        }
        public static async Task<HttpResponseMessage> GetHttpResponseMessageAsync(string url, string userAgent, CancellationToken cancellationToken)
        {
            return await GetHttpResponseMessageAsync(url, userAgent, COMMON_NETWORK_CREDENTIAL, cancellationToken);
        }
    }
}
