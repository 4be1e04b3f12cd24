/*
 * Finds the first child element named by joining a namespace and a name, so "urn:a" with "item"
 * looks up {urn:a}item.
 */
using System.Xml.Linq;
namespace Lorvolia.SD.PCL.Utils.Extensions
{
    public static class XElementExtensions
    {
        public static XElement ElementWithNamespace(this XElement element, XName name, string ns)
        {
            return element.Element("{" + ns + "}" + name);
        }
    }
}
