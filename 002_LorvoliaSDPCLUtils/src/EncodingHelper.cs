using System.Text;

namespace Lorvolia.SD.PCL.Utils
{
    /// <summary>
    /// Re-encodes a string through a named code page and returns the result read back as UTF-8.
    /// </summary>
    public static class EncodingHelper
    {
        #region Public Methods

        public static string ConvertToUTF8(string str, string encoding)
        {
            var enc = Encoding.GetEncoding(encoding);
            var unicodeBytes = enc.GetBytes(str);
            // Converts the bytes produced by the named encoding into UTF-8 bytes so they can be
            // decoded as UTF-8 below.
            var asciiBytes = Encoding.Convert(enc, Encoding.UTF8, unicodeBytes);

            return Encoding.UTF8.GetString(asciiBytes, 0, asciiBytes.Length);
        }

        #endregion
    }
}
