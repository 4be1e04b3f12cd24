using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Lorvolia.SD.PCL.Utils.Threading;
using Newtonsoft.Json;
using PCLStorage;

namespace Lorvolia.SD.PCL.Core.Management
{
	/// <summary>
	/// A stored copy of one key: a single item or a list, with the time it was written.
	/// </summary>
	public class StorageContentWrapper<T>
	{
		public DateTime UpdateDateTime { get; set; }
		public T Content { get; set; }
		public List<T> ListContent { get; set; }
	}

	/// <summary>
	/// Keeps one JSON file per key in the root of local storage (the offline update deletes its
	/// folders). One lock serialises the file access, since several keys are read at once.
	/// </summary>
	public class StorageManager
	{
		private const string FILE_PREFIX = "storage_";
		private readonly AsyncLock _lock = new AsyncLock();

		public static StorageManager Instance { get; } = new StorageManager();

		public Task<StorageContentWrapper<T>> GetFromFileAsync<T>(string key)
		{
			return GetFromFileAsync<T>(key, CancellationToken.None);
		}

		/// <summary>
		/// Returns null when nothing is stored under the key.
		/// </summary>
		public async Task<StorageContentWrapper<T>> GetFromFileAsync<T>(string key, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using (await _lock.LockAsync())
			{
				string json;
				try
				{
					var file = await FileSystem.Current.LocalStorage.GetFileAsync(FILE_PREFIX + key);
					json = await file.ReadAllTextAsync();
				}
				catch (IOException)
				{
					return null;
				}
				return JsonConvert.DeserializeObject<StorageContentWrapper<T>>(json);
			}
		}

		public Task SetToFileAsync<T>(string key, T item)
		{
			return SetToFileAsync(key, item, CancellationToken.None);
		}

		public Task SetToFileAsync<T>(string key, T item, CancellationToken cancellationToken)
		{
			return WriteAsync(key, new StorageContentWrapper<T> { UpdateDateTime = DateTime.Now, Content = item }, cancellationToken);
		}

		public Task SetCollectionToFileAsync<T>(string key, List<T> list)
		{
			return SetCollectionToFileAsync(key, list, CancellationToken.None);
		}

		public Task SetCollectionToFileAsync<T>(string key, List<T> list, CancellationToken cancellationToken)
		{
			return WriteAsync(key, new StorageContentWrapper<T> { UpdateDateTime = DateTime.Now, ListContent = list }, cancellationToken);
		}

		private async Task WriteAsync<T>(string key, StorageContentWrapper<T> wrapper, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using (await _lock.LockAsync())
			{
				var file = await FileSystem.Current.LocalStorage.CreateFileAsync(FILE_PREFIX + key, CreationCollisionOption.ReplaceExisting);
				await file.WriteAllTextAsync(JsonConvert.SerializeObject(wrapper));
			}
		}
	}
}
