/*
 * Plain settable data for one activity listing; ActivityDetail extends it with images, contacts,
 * description and a share link.
 */
namespace Descubra.Data.Domain
{
    public class Activity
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
