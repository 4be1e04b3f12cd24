/*
 * Uses a file-backed store (StorageManager.Instance) as a read-through cache for values that
 * caller-supplied async delegates fetch. Each getter first reads the stored wrapper for the key.
 * Then, if the policy is not DatabaseOnly and the app is connected, it calls the delegate when
 * nothing is stored, when the stored copy is older than fifteen minutes, or when the policy is
 * WebApiOnly. A fetched non-null item, or a non-empty list, is written back under the same key.
 * Otherwise the stored content is returned, and with nothing stored the result is GetDefault for T
 * or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorvolia.SD.PCL.Utils.Extensions;
using Lorvolia.SD.PCL.Utils.Web;
using Lorvolia.SD.Win8.Data.Enums;
using Lorvolia.SD.Win8.Interfaces;

namespace Lorvolia.SD.PCL.Core.Management
{
	public abstract class AbstractDataManager :IDataManager
	{
		/// <summary>
		/// 15*60 = 900 seconds. A wrapper whose UpdateDateTime is earlier than DateTime.Now minus
		/// this is treated as stale and refetched when online.
		/// </summary>
		const int STORAGE_MAXTIME_IN_SECONDS = 15*60;

		private Cache Cache;

		public AbstractDataManager()
		{
			Cache = new Cache();
		}

		public virtual async Task<T> GetGenericItemAsync<T>(string key, Func<Task<T>> func, DataSourcePolicy policy = DataSourcePolicy.Default)
		{
			// Storage is read before the policy is checked, so the wrapper is always available as
			// the fallback when the app is offline or the fetch is skipped.
			var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key);

			// Offline, WebApiOnly does not force a fetch, so it still falls back to the stored
			// copy.
			if (policy != DataSourcePolicy.DatabaseOnly && Lorvolia.SD.PCL.Utils.Web.ConnectivityHelper.IsAppConnectedToInternet())
			{
				// Example: stored at 10:00 and now 10:20 gives a cutoff of 10:05. Since 10:00 <
				// 10:05, the delegate runs; a copy stored at 10:10 would be returned as is.
				if (storageContentWrapper == null || storageContentWrapper.UpdateDateTime < (DateTime.Now - TimeSpan.FromSeconds(STORAGE_MAXTIME_IN_SECONDS)) || policy == DataSourcePolicy.WebApiOnly)
				{
					return await GetGenericItemUpdateAsync(key, func);
				}
			}
			if (storageContentWrapper != null)
			{
				return storageContentWrapper.Content;
			}

			return GenericExtensions.GetDefault<T>();
		}

		/// <summary>
		/// Same flow as the overload above, but TaskCanceledException and
		/// OperationCanceledException are caught and turned into the GetDefault result instead of
		/// propagating.
		/// </summary>
		public virtual async Task<T> GetGenericItemAsync<T>(string key, Func<Task<T>> func, CancellationToken cancellationToken, DataSourcePolicy policy = DataSourcePolicy.Default)
		{
			try
			{
				var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key, cancellationToken);

				if (policy != DataSourcePolicy.DatabaseOnly && Lorvolia.SD.PCL.Utils.Web.ConnectivityHelper.IsAppConnectedToInternet())
				{
					if (storageContentWrapper == null || storageContentWrapper.UpdateDateTime < (DateTime.Now - TimeSpan.FromSeconds(STORAGE_MAXTIME_IN_SECONDS)) || policy == DataSourcePolicy.WebApiOnly)
					{
						return await GetGenericItemUpdateAsync(key, func, cancellationToken);
					}
				}
				if (storageContentWrapper != null)
				{
					return storageContentWrapper.Content;
				}
			}
			catch (TaskCanceledException)
			{
				// Swallow the exception.
			}
			catch (OperationCanceledException)
			{
				// Swallow the exception.
			}

			return GenericExtensions.GetDefault<T>();
		}

		private async Task<T> GetGenericItemUpdateAsync<T>(string key, Func<Task<T>> func)
		{
			var item = await func();
			// A null fetch result is not written, so any older stored copy stays on file, but the
			// null is still returned to the caller.
			if (item != null)
			{
				await StorageManager.Instance.SetToFileAsync(key, item);
			}
			return item;
		}

		private async Task<T> GetGenericItemUpdateAsync<T>(string key, Func<Task<T>> func, CancellationToken cancellationToken)
		{
			// An already-cancelled token skips the delegate. The delegate itself gets no token, so
			// cancellation can only cut off the start or the write that follows.
			if (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					var item = await func();
					if (item != null)
					{
						await
							StorageManager.Instance.SetToFileAsync(key, item, cancellationToken);
					}
					return item;
				}
				catch (TaskCanceledException)
				{
					// Swallow the exception.
				}
				catch (OperationCanceledException)
				{
					// Swallow the exception.
				}
			}
			return GenericExtensions.GetDefault<T>();
		}

		public virtual async Task<IList<T>> GetGenericCollectionAsync<T>(string key, Func<Task<IList<T>>> func, DataSourcePolicy policy = DataSourcePolicy.Default)
		{
			// The read is typed by element T; the stored list comes back in the wrapper's
			// ListContent.
			var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key);

			if (policy != DataSourcePolicy.DatabaseOnly && Lorvolia.SD.PCL.Utils.Web.ConnectivityHelper.IsAppConnectedToInternet())
			{
				if (storageContentWrapper == null || storageContentWrapper.UpdateDateTime < (DateTime.Now - TimeSpan.FromSeconds(STORAGE_MAXTIME_IN_SECONDS)) || policy == DataSourcePolicy.WebApiOnly)
				{
					return await GetGenericCollectionUpdateAsync(key, func);
				}
			}
			if (storageContentWrapper != null)
			{
				return storageContentWrapper.ListContent;
			}

			return new List<T>();
		}

		public virtual async Task<IList<T>> GetGenericCollectionAsync<T>(string key, Func<Task<IList<T>>> func, CancellationToken cancelationToken, DataSourcePolicy policy = DataSourcePolicy.Default)
		{
			try
			{
				var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key, cancelationToken);
				// Checked right after the read, so a cancel during it returns an empty list
				// instead of starting a fetch.
				cancelationToken.ThrowIfCancellationRequested();

				if (policy != DataSourcePolicy.DatabaseOnly && Lorvolia.SD.PCL.Utils.Web.ConnectivityHelper.IsAppConnectedToInternet())
				{
					if (storageContentWrapper == null || storageContentWrapper.UpdateDateTime < (DateTime.Now - TimeSpan.FromSeconds(STORAGE_MAXTIME_IN_SECONDS)) || policy == DataSourcePolicy.WebApiOnly)
					{
						return await GetGenericCollectionUpdateAsync(key, func, cancelationToken);
					}
				}
				if (storageContentWrapper != null)
				{
					return storageContentWrapper.ListContent;
				}
			}
			catch (TaskCanceledException)
			{
				// Swallow the exception.
			}
			catch (OperationCanceledException)
			{
				// Swallow the exception.
			}

			return new List<T>();
		}

		private async Task<IList<T>> GetGenericCollectionUpdateAsync<T>(string key, Func<Task<IList<T>>> func)
		{
			var list = await func();

			// A null or empty fetch is not stored, and the caller gets a new empty list even if an
			// older stored list exists.
			if (list != null && list.Count > 0)
			{
				// ToList hands storage a fresh List<T> built from the fetched IList.
				await StorageManager.Instance.SetCollectionToFileAsync(key, list.ToList());
			}
			else 
			{
				return new List<T>();
			}

			return list;
		}

		private async Task<IList<T>> GetGenericCollectionUpdateAsync<T>(string key, Func<Task<IList<T>>> func, CancellationToken cancellationToken)
		{
			if (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					var list = await func();

					if (list != null && list.Count > 0)
					{
						await StorageManager.Instance.SetCollectionToFileAsync(key, list.ToList(), cancellationToken);
						return list;
					}
					else 
					{
						// Falls through to the empty list at the end of the method.
						list = null;
					}
				}
				catch (TaskCanceledException)
				{
					// Swallow the exception.
				}
				catch (OperationCanceledException)
				{
					// Swallow the exception.
				}
			}
			return new List<T>();
		}

		/// <summary>
		/// Storage-only read with no fetch or age check. It returns a new list copied from
		/// ListContent, or an empty list when nothing is stored.
		/// </summary>
		public virtual async Task<IList<T>> GetGenericCollectionAsync<T>(string key)
		{
			var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key);

			if (storageContentWrapper == null)
			{
				return new List<T>();
			}
			if (storageContentWrapper.ListContent != null)
				return storageContentWrapper.ListContent.ToList();
			else
				return new List<T>();
		}

		public virtual async Task<IList<T>> GetGenericCollectionAsync<T>(string key, CancellationToken cancellationToken)
		{
			try
			{
				var storageContentWrapper = await StorageManager.Instance.GetFromFileAsync<T>(key, cancellationToken);

				if (storageContentWrapper == null)
				{
					return new List<T>();
				}
				if (storageContentWrapper.ListContent != null)
					return storageContentWrapper.ListContent.ToList();
			}
			catch (TaskCanceledException)
			{
				// Swallow the exception.
			}
			catch (OperationCanceledException)
			{
				// Swallow the exception.
			}

			return new List<T>();
		}

		/// <summary>
		/// Overwrites the stored collection unconditionally; ToList throws if list is null.
		/// </summary>
		public async Task SetGenericCollectionAsync<T>(string key, IList<T> list)
		{
			await StorageManager.Instance.SetCollectionToFileAsync(key, list.ToList());
		}

		public async Task SetGenericCollectionAsync<T>(string key, IList<T> list, CancellationToken cancellationToken)
		{
			try
			{
				// A cancellation during the write is swallowed, so the caller cannot tell whether
				// the file was updated.
				await StorageManager.Instance.SetCollectionToFileAsync(key, list.ToList(), cancellationToken);
			}
			catch (TaskCanceledException)
			{
				// Swallow the exception.
			}
			catch (OperationCanceledException)
			{
				// Swallow the exception.
			}
		}
	}
}
