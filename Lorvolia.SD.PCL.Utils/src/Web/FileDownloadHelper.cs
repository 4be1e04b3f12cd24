using System;
using System.Net.Http;
using System.Threading.Tasks;
using PCLStorage;

namespace Lorvolia.SD.PCL.Utils.Web
{
    public static class FileDownloadHelper
    {
        #region Public Methods

        /// <summary>
        /// Fetches the URL as text and writes it into the given file. Any failure, whether network,
        /// an error status, HTTP read or write, is thrown to the caller.
        /// </summary>
        public static async Task<IFile> DownloadFile(string url, IFile file)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    // Content is read as a string, so binary data is not preserved.
                    await file.WriteAllTextAsync(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
                throw;
            }

            return file;
        }

        #endregion
    }
}
