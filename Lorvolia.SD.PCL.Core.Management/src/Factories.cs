/*
 * Both Create methods only call T's parameterless constructor; the constraints limit T to service
 * or data manager types.
 */
using Lorvolia.SD.Win8.Interfaces;

namespace Lorvolia.SD.PCL.Core.Management
{
	public static class ServiceFactory
	{
		public static T Create<T>() where T : IService, new()
		{
			return new T();
		}
	}

	public static class DataManagerFactory
	{
		public static T Create<T>() where T : IDataManager, new()
		{
			return new T();
		}
	}
}
