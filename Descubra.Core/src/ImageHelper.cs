/*
 * Appends a width query to URLs ending in .jpg, .jpeg or .png, case-sensitively; null and other
 * URLs return unchanged.
 */
namespace Descubra.Core
{
    public static class ImageHelper
    {
        public static string TryToThumbUrl(this string url)
        {
            if (url == null) return null;
            var result = url;
            if (result.EndsWith(".jpg") || result.EndsWith(".jpeg") || result.EndsWith(".png"))
                result += "?width=" + Descubra.Data.Constants.IMAGES_WIDTH;
            return result;
        }
    }
}
