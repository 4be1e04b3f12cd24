/*
 * A minimal parish record holding only an identifier and a title.
 */
namespace Descubra.Data.Domain
{
    public class Parish
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
