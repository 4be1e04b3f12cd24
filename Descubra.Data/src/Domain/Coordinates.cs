/*
 * Map point as two doubles; longitude is declared before latitude.
 */
namespace Descubra.Data.Domain
{
    public class Coordinates
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }
    }
}
