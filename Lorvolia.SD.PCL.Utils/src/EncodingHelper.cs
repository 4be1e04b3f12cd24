using System.Runtime.CompilerServices;
using System.Text;

namespace Lorvolia.SD.PCL.Utils
{
    /// <summary>
    /// Re-encodes a string through a named code page and returns the result read back as UTF-8.
    /// </summary>
    public static class EncodingHelper
    {
        /// <summary>
        /// Runs once, when the library is loaded, so that every caller's Encoding.GetEncoding also
        /// knows the code pages (windows-1252 and the like), not only Latin-1, ASCII and UTF.
        /// </summary>
#pragma warning disable CA2255 // a library's own registration, on purpose for every caller
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
#pragma warning restore CA2255

        #region Public Methods

        public static string ConvertToUTF8(string str, string encoding)
        {
            var enc = Encoding.GetEncoding(encoding);
            var encodedBytes = enc.GetBytes(str);
            // Converts the bytes produced by the named encoding into UTF-8 bytes so they can be
            // decoded as UTF-8 below.
            var utf8Bytes = Encoding.Convert(enc, Encoding.UTF8, encodedBytes);

            return Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
        }

        #endregion
    }
}
