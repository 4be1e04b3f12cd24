/*
 * Plain data for one shop listing; the same seven properties appear on Activity and Inn, without a
 * shared base.
 */
namespace Descubra.Data.Domain
{
    public class Shop
    {
        public int Id { get; set; }

        public int Parish { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public Coordinates Coordinates { get; set; }

        public string Image { get; set; }
    }
}
