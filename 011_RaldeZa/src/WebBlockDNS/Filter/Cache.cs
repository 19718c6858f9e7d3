/*
 * Keeps earlier filter verdicts in one shared in-memory table keyed by domain, so repeated
 * requests can be answered without asking the filter server. AddtoCache stores a verdict under a
 * domain key; for path-level verdicts it also records the path in that entry's CacheDetail list.
 * CheckCache looks up the exact domain first and then its parent domains. It bumps the entry's hit
 * count and maps the entry's type and categories against the requested categories to Allowed,
 * NotAllowed or Undefined. All table access goes through m_CacheLock, and inserting into a full
 * table first evicts the entries with the lowest hit counts.
 */
using RaldeZa;
using System;
using System.Collections.Generic;
using System.IO;

namespace WebBlockDNS.Filter
{
    public class Cache
    {
        //Singleton Object
        private static Cache s_Instance = new Cache();

        /// <summary>
        /// SortedList gives binary-search key lookups for CheckCache and index-based RemoveAt for
        /// the eviction loop in ReorganizeHashTable.
        /// </summary>
        private SortedList<string, CacheItem> m_URLHashTable = new SortedList<string, CacheItem>(8096);
        /// <summary>
        /// Entry count at which AddtoCache runs eviction before inserting; it matches the initial
        /// capacity given to the list above.
        /// </summary>
        private int m_HashTableSize = 8096;
        /// <summary>
        /// Guards m_URLHashTable. ReorganizeHashTable takes it again while AddtoCache already holds
        /// it, which works because a Monitor lock can be re-entered by the thread that holds it.
        /// </summary>
        private object m_CacheLock = new object();

        /// <summary>
        /// Undefined tells the caller the cache has no usable answer and the online filter must be
        /// asked.
        /// </summary>
        public enum CacheResultEnum
        {
            Undefined,
            Allowed,
            NotAllowed,
        }

        private Cache()
        {
        }

        public static Cache Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new Cache();
                }

                return s_Instance;
            }
        }

        /// <summary>
        /// Null items are ignored, and any exception is swallowed, so a failed insert leaves the
        /// cache as it was. For a path item, the first one for a domain becomes the domain entry,
        /// and a copy without a domain is put into its own CacheDetail under the path. Later path
        /// items for that domain only add their path to the existing entry, whose Type and
        /// Categories stay unchanged. Example: adding "a.com" with "/x" and then with "/y" gives
        /// one entry whose CacheDetail holds "/x" and "/y".
        /// </summary>
        public void AddtoCache(string domainToCache, CacheItem itemToAdd)
        {
            if (itemToAdd == null)
            {
                return;
            }

            try
            {
                lock (m_CacheLock)
                {
                    // Eviction runs before the insert, so the table shrinks first and then takes
                    // the new item.
                    if (m_URLHashTable.Count >= m_HashTableSize)
                    {
                        ReorganizeHashTable();
                    }

                    // A null Path marks a whole-domain verdict; an existing key keeps its old item
                    // and the new one is dropped.
                    if (itemToAdd.Path == null)
                    {
                        //we store a complete domain
                        if (m_URLHashTable.ContainsKey(domainToCache) == true)
                        {
                            return;
                        }
                        else
                        {
                            m_URLHashTable.Add(domainToCache, itemToAdd);
                        }
                    }
                    else
                    {
                        //store a path 

                        if (m_URLHashTable.ContainsKey(domainToCache) == false)
                        {
                            //standard entry to lookup domain and path correct
                            m_URLHashTable.Add(domainToCache, itemToAdd);

                            //list in server information
                            CacheItem item = new CacheItem(null, itemToAdd.Path, itemToAdd.Categories, itemToAdd.Type, itemToAdd.Uploaded);
                            // A fresh CacheItem has no CacheDetail, so the list is created on
                            // first use.
                            if (itemToAdd.CacheDetail == null)
                            {
                                itemToAdd.CacheDetail = new SortedList<string, WhiteBlacklistItem>();
                            }

                            itemToAdd.CacheDetail.Add(itemToAdd.Path, item);

                        }
                        else
                        {
                            //check if domain entry already contains path
                            CacheItem existing = m_URLHashTable[domainToCache];
                            // An entry first stored as a whole-domain verdict has no detail list
                            // yet, so one is created before paths are added to it.
                            if (existing.CacheDetail == null)
                            {
                                existing.CacheDetail = new SortedList<string, WhiteBlacklistItem>();
                            }

                            if (existing.CacheDetail.ContainsKey(itemToAdd.Path) == false)
                            {
                                CacheItem item = new CacheItem(null, itemToAdd.Path, itemToAdd.Categories, itemToAdd.Type, itemToAdd.Uploaded);
                                existing.CacheDetail.Add(itemToAdd.Path, item);

                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sums all hit counts, takes the integer average and removes every entry whose count is at
        /// or below it. Example: counts 0, 0, 3 and 5 average 2, so only the entries with 3 and 5
        /// stay. If every entry has the same count, all of them are removed.
        /// </summary>
        private void ReorganizeHashTable()
        {
            //loop through and calculate average usage
            long hits = 0;

            lock (m_CacheLock)
            {
                foreach (KeyValuePair<string, CacheItem> item in m_URLHashTable)
                {
                    if (item.Value != null)
                    {
                        hits += item.Value.HitCount;
                    }
                }

                //get average
                long average = hits / (long)m_URLHashTable.Count;

                int i = 0;
                // The index advances only when an entry is kept, because RemoveAt shifts the later
                // entries down into the current position.
                while (i < m_URLHashTable.Count)
                {
                    CacheItem item = m_URLHashTable.Values[i];
                    if (item != null)
                    {
                        if (item.HitCount <= average)
                        {
                            m_URLHashTable.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the exact key first; if it is absent, tries parent domains from shortest to
        /// longest, and the first match wins. Example: "a.b.example.com" has 4 labels, so i=2 tests
        /// "example.com" and i=3 tests "b.example.com". Any exception gives Undefined, which sends
        /// the caller to the server.
        /// </summary>
        public CacheResultEnum CheckCache(string domain, string path, ICWLANSettings.WebBlockCategoriesEnum categories)
        {

            lock (m_CacheLock)
            try
            {
                CacheItem item = null;

                if ((m_URLHashTable.ContainsKey(domain) == false))
                {
                    int iSubDomains = GetSubDomainCount(domain);
                    // Starting at 2 skips a lone top-level label such as "com". Stopping before
                    // the full count skips the whole name, which was already checked above.
                    for (int i = 2; i < iSubDomains; i++)
                    {
                        string testDomain = GetDomain(domain, i);
                        if (m_URLHashTable.ContainsKey(testDomain))
                        {
                            item = m_URLHashTable[testDomain];
                            break;
                        }
                    }

                    if (item == null)
                        return CacheResultEnum.Undefined;
                }
                else
                {
                    item = m_URLHashTable[domain];
                }

                // The hit count feeds the average that ReorganizeHashTable uses to decide
                // evictions.
                item.IncrementHitCache();

                switch (item.Type)
                {
                    case CacheItem.CacheItemTypeEnum.Undefined:
                        {
                            return CacheResultEnum.Undefined;
                        }

                    // DontBlock on the entry allows everything. Otherwise the request is allowed
                    // only when the entry's categories overlap the requested ones; no overlap
                    // gives Undefined rather than NotAllowed.
                    case CacheItem.CacheItemTypeEnum.Allowed:
                        {
                            if ((item.Categories == ICWLANSettings.WebBlockCategoriesEnum.DontBlock) || ((item.Categories & categories) != 0))
                            {
                                return CacheResultEnum.Allowed;
                            }
                            else
                            {
                                return CacheResultEnum.Undefined;
                            }
                        }

                    // A match found through the parent-domain loop has a different Domain than the
                    // requested one, so it gives Undefined here and the server is asked.
                    case CacheItem.CacheItemTypeEnum.Allowed_Entries:
                        {
                            //check only if exact the same domain is entered, path always allowed
                            if (item.Domain == domain)
                            {
                                if ((item.Categories == ICWLANSettings.WebBlockCategoriesEnum.DontBlock) || ((item.Categories & categories) != 0))
                                {
                                    return CacheResultEnum.Allowed;
                                }
                                else
                                {
                                    return CacheResultEnum.Undefined;
                                }
                            }
                            else
                            {
                                return CacheResultEnum.Undefined;
                            }
                        }

                    case CacheItem.CacheItemTypeEnum.Blocked:
                        {

                            // Entries that carry a path are decided by their CacheDetail list,
                            // searched by growing path prefixes; entries without a path, or
                            // requests without a path, fall back to the entry's own categories.
                            if ((item.Path != null) && (string.IsNullOrEmpty(path) == false))
                            {
                                int iFolders = GetFolderCount(path);
                                // Example: "/a/b" splits into "", "a" and "b" (count 3), so the
                                // prefixes tested are "", "/a" and "/a/b", shortest first. The
                                // first prefix found decides the result.
                                for (int i = 1; i <= iFolders; i++)
                                {
                                    string testFolder = GetFolder(path, i);

                                    if (item.CacheDetail.ContainsKey(testFolder))
                                    {
                                        WhiteBlacklistItem detail = item.CacheDetail[testFolder];
                                        if ((detail.Categories & categories) != 0)
                                        {
                                            return CacheResultEnum.NotAllowed;
                                        }
                                        else
                                        {
                                            return CacheResultEnum.Allowed;
                                        }
                                    }

                                }
                                // No stored prefix matched the requested path, so the cache cannot
                                // decide.
                                return CacheResultEnum.Undefined;
                            }
                            else
                            {
                                if ((item.Categories & categories) != 0)
                                {
                                    //entry found
                                    return CacheResultEnum.NotAllowed;
                                }
                                else
                                {
                                    //found but other category
                                    return CacheResultEnum.Allowed;
                                }
                            }
                        }

                    default:
                        {
                            return CacheResultEnum.Undefined;
                        }
                }
            }
            catch (Exception)
            {
                return CacheResultEnum.Undefined;
            }
        }

        public string GetDomain(string realDomain)
        {
            string[] parts = realDomain.Split('.');
            int temp = 0;
            if (int.TryParse(parts[parts.Length - 1], out temp))
            {
                return realDomain;
            }

            return GetDomain(realDomain, 2);
        }

        /// <summary>
        /// Empties the table under the lock; hit counts are lost along with the entries.
        /// </summary>
        public void ClearCacheList()
        {
            lock (m_CacheLock)
            {
                if (m_URLHashTable != null)
                {
                    m_URLHashTable.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the last level labels, or the whole input when it has no more labels than that.
        /// Example: ("a.b.c", 2) gives "b.c", and ("b.c", 3) gives "b.c". A level of zero or less,
        /// or an empty input, gives null.
        /// </summary>
        public string GetDomain(string realDomain, int level)
        {
            if ((level <= 0) || (string.IsNullOrEmpty(realDomain)))
            {
                return null;
            }

            string[] parts = realDomain.Split('.');
            if (parts.Length <= level)
            {
                return realDomain;
            }

            return string.Join(".", parts, parts.Length - level, level);
        }

        /// <summary>
        /// Returns the first level '/'-separated segments. A leading '/' makes the first segment
        /// empty, so level 1 of "/a/b" is "" and level 2 is "/a".
        /// </summary>
        private string GetFolder(string realFolder, int level)
        {
            if ((level <= 0) || (string.IsNullOrEmpty(realFolder)))
            {
                return null;
            }

            string[] parts = realFolder.Split('/');
            if (parts.Length <= level)
            {
                return realFolder;
            }

            return string.Join("/", parts, 0, level);
        }

        /// <summary>
        /// The count is the number of dots plus one, e.g. "a.example.com" gives 3; an empty or null
        /// input gives 0.
        /// </summary>
        private int GetSubDomainCount(string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return 0;
            }

            string[] parts = domain.Split('.');
            return parts.Length;
        }

        /// <summary>
        /// The count is the number of slashes plus one, e.g. "/a/b" gives 3, which matches the
        /// levels GetFolder accepts.
        /// </summary>
        private int GetFolderCount(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }

            string[] parts = path.Split('/');
            return parts.Length;
        }
    }
}
