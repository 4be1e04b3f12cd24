namespace Descubra.Data.Domain
{
    /// <summary>
    /// A filter of the map; a landmark's Filter holds the Id of the filter that shows or hides it.
    /// </summary>
    public class MapFilter
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Color { get; set; }
        public bool IsOpen { get; set; }
    }
}
