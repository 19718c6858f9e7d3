/*
 * Data types for filter verdict entries. WhiteBlacklistItem holds a domain, a path, category
 * flags, an uploaded flag and an optional nested list of per-path items. CacheItem adds the
 * verdict type and the hit counter that Cache uses for lookups and eviction.
 */
using RaldeZa;
using System;
using System.Collections.Generic;

namespace WebBlockDNS.Filter
{
    public class WhiteBlacklistItem
    {
        public string Domain { get; set; }
        public string Path { get; set; }
        public ICWLANSettings.WebBlockCategoriesEnum Categories { get; set; }
        public bool Uploaded { get; set; }
        /// <summary>
        /// Keyed by path and null until Cache creates it for path-level verdicts; Cache stores
        /// CacheItem objects in it under this base type.
        /// </summary>
        public SortedList<string, WhiteBlacklistItem> CacheDetail { get; set; }

        public WhiteBlacklistItem()
        {
        }

        public WhiteBlacklistItem(string domain, string path, ICWLANSettings.WebBlockCategoriesEnum categories, bool isUploaded)
        {
            this.Domain = domain;
            this.Path = path;
            this.Categories = categories;
            this.Uploaded = isUploaded;
        }

        /// <summary>
        /// Copies the nested list recursively through CloneCacheDetailList. The result is always a
        /// plain WhiteBlacklistItem, so cloning a CacheItem does not carry its Type or HitCount.
        /// </summary>
        public WhiteBlacklistItem Clone()
        {
            return new WhiteBlacklistItem()
            {
                Domain = this.Domain,
                Path = this.Path,
                Categories = this.Categories,
                Uploaded = this.Uploaded,
                CacheDetail = CloneCacheDetailList(),
            };
        }

        /// <summary>
        /// Nested entries with a null value are left out of the copy; every other entry is cloned.
        /// </summary>
        private SortedList<string, WhiteBlacklistItem> CloneCacheDetailList()
        {
            if (CacheDetail == null)
            {
                return null;
            }

            SortedList<string, WhiteBlacklistItem> list = new SortedList<string, WhiteBlacklistItem>();
            foreach (KeyValuePair<string, WhiteBlacklistItem> item in CacheDetail)
            {
                if (item.Value != null)
                {
                    list.Add(item.Key, item.Value.Clone());
                }
            }

            return list;
        }

        /// <summary>
        /// Path and CacheDetail are not written. Example: domain "example.com", categories value 3
        /// and Uploaded true give "example.com&lt;&gt;3&lt;&gt;1".
        /// </summary>
        public string ToSaveString()
        {
            return Domain + "<>" + ((int)Categories).ToString() + "<>" + (Uploaded ? "1" : "0");
        }

    }

    public class CacheItem : WhiteBlacklistItem
    {
        /// <summary>
        /// Cache.CheckCache reads these types as follows. Allowed also applies to subdomains found
        /// through the parent lookup. Allowed_Entries applies only to an exact domain match.
        /// Blocked is decided by category overlap, per path when a path list exists.
        /// </summary>
        public enum CacheItemTypeEnum
        {
            Undefined,
            Allowed,
            Allowed_Entries,
            Blocked,

        }

        /// <summary>
        /// CheckCache increments this on every lookup that lands on the entry; ReorganizeHashTable
        /// evicts entries at or below the average count.
        /// </summary>
        public long HitCount { get; set; }
        public CacheItemTypeEnum Type { get; set; }

        public CacheItem()
        {
            this.HitCount = 0;
            this.Type = CacheItemTypeEnum.Undefined;
        }

        public CacheItem(string domain, string path, ICWLANSettings.WebBlockCategoriesEnum categories, CacheItemTypeEnum type, bool isUploaded)
        {
            this.Domain = domain;
            this.Path = path;
            this.Categories = categories;
            this.Type = type;

            this.HitCount = 0;
            this.Uploaded = isUploaded;

        }

        /// <summary>
        /// Not synchronised here; Cache calls it while holding its own lock.
        /// </summary>
        public void IncrementHitCache()
        {
            this.HitCount++;
        }

    }
}
