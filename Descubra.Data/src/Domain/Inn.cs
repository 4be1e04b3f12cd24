/*
 * Plain data for one inn listing, with the same fields as Activity and Shop; InnDetail extends it.
 */
namespace Descubra.Data.Domain
{
    public class Inn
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
