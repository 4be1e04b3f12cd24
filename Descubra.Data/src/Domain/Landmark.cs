/*
 * A plain data holder for a map landmark, with its coordinates, pin icon, integer filter and the
 * LandmarkType declared in SearchResultItem.cs.
 */
namespace Descubra.Data.Domain
{
    public class Landmark
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string PinIcon { get; set; }
        public int Filter { get; set; }
        public LandmarkType LandmarkType { get; set; }
        public bool HasDetails { get; set; }
        public Coordinates Coordinates { get; set; }
    }
}
