using System.Xml.Linq;

namespace Lorvolia.SD.Win8.Interfaces
{
    /// <summary>
    /// A data manager; AbstractDataManager implements it.
    /// </summary>
    public interface IDataManager
    {
    }

    /// <summary>
    /// A remote service; ContentService implements it.
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// An item that ListHelper writes to and reads back from XML.
    /// </summary>
    public interface IXmlSerializable
    {
        string SerializeToXml();

        void LoadFromXml(XElement element);
    }

    /// <summary>
    /// A tile of a variable grid, sized by ListHelper's styles.
    /// </summary>
    public interface IResizableGridItem
    {
        int ColumnSpan { get; set; }

        int RowSpan { get; set; }
    }
}
