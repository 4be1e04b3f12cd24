/*
 * Loads sponsor strings from the content service once and keeps them in a queue reached through a
 * lazily created singleton. Instance uses double-checked locking on a static lock object.
 * SetupAsync fetches the "pt" sponsors list, enqueues the non-blank entries, then marks setup done
 * so later calls return at once. An exception during the fetch is swallowed, yet setup is still
 * marked done, so a failed load is not retried and the queue stays empty or partly filled.
 */
using Lorvolia.SD.PCL.Core.Management;
using Descubra.Core.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Descubra.Core.Managers
{
    public class SponsorsManager
    {
        private static object syncRoot = new Object();
        /// <summary>
        /// Volatile so the unlocked null check in Instance reads a fully published object.
        /// </summary>
        private static volatile SponsorsManager instance;

        public static SponsorsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SponsorsManager();
                        }
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// Set at the end of SetupAsync whether or not the fetch succeeded.
        /// </summary>
        private bool setuped;
        private Queue<string> _sponsorsQueue;
        public Queue<string> SponsorsQueue
        {
            get { return _sponsorsQueue; }
            set { _sponsorsQueue = value; }
        }

        public SponsorsManager()
        {
            SponsorsQueue = new Queue<string>();
        }

        public async Task SetupAsync()
        {
            if (setuped)
                return;
            ContentService contentService = ServiceFactory.Create<ContentService>();
            try
            {
                var result = await contentService.GetSponsorsAsync("pt");
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        // Null, empty and whitespace-only entries are dropped.
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            SponsorsQueue.Enqueue(item);
                        }
                        
                    }
                }
            }
            catch (Exception)
            {
            }
            setuped = true;
        }

    }
}
