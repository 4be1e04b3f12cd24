/*
 * Plain data holder for one menu entry: a title, an integer image, path values and flags.
 */
using System.IO;

namespace Descubra.Droid
{
	public class MenuItem
	{
		public string Title { get; set; }
		public int Image { get; set; }
		public bool HasChildren { get; set; }
		public string Path { get; set; }
		public int PathParameter { get; set; }
		public bool OnlineOnly { get; set; }
	}
}
