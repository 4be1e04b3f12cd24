namespace Lorvolia.SD.PCL.Core.Management
{
	/// <summary>
	/// In-memory cache of a data manager; nothing reads it yet.
	/// </summary>
	public class Cache
	{
	}
}
