/*
 * Decides whether a requested domain and path may be opened. It normalises the inputs and asks the
 * Cache singleton first; only when the cache answers Undefined does it query the online filter
 * through WebBlockOnlineFilter. Each server answer is mapped to an IsAllowedResultEnum value and
 * written back into the cache under a key chosen per answer type. Building the singleton also sets
 * the online filter's primary server connection, and answers the server cannot give, including a
 * lost connection, end as Allowed.
 */
using RaldeZa;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WebBlockDNS.Filter
{
    public class URLCheck
    {
        //Singleton Object
        private static URLCheck s_Instance;
        private static IPEndPoint s_PrimaryServer;

        /// <summary>
        /// NotEnoughLicences is pinned to 4, so 3 is unused and the members after it take 5, 6 and
        /// 7. CheckSite returns only Allowed and NotAllowed_Domain.
        /// </summary>
        public enum IsAllowedResultEnum
        {
            Undefined = 0,
            Allowed,
            NotAllowed_Domain,
            NotEnoughLicences = 4,
            NotAllowed_PCNotInList,
            NotAllowed_Punished,
            NotAllowed_InternetBlocked

        }

        /// <summary>
        /// Resolving the host name happens inside SetPrimaryConnection; if it fails there,
        /// WebBlockOnlineFilter.Connect retries it on the next connection attempt.
        /// </summary>
        private URLCheck()
        {
            //checkurl is used together with standard primary port
            WebBlockOnlineFilter.Instance.SetPrimaryConnection("filterservice.example", 8965);
        }

        /// <summary>
        /// THIS FUNCTION WILL RETURN THE LOOPBACK ADDRESS FOR AN UNRESOLVED HOST
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        private static IPAddress GetIPAddress(string hostName)
        {
            try
            {
                IPHostEntry heserver = Dns.GetHostEntry(hostName);

                if (heserver == null)
                    return IPAddress.Loopback;


                // Skips the unspecified address, broadcast and 169.254.x.x link-local addresses
                // and returns the first remaining one in resolver order.
                foreach (IPAddress ip in heserver.AddressList)
                {
                    if ((ip.Equals(IPAddress.Any) == false) && (ip.Equals(IPAddress.Broadcast) == false) && (ip.ToString().StartsWith("169.254") == false))
                        return ip;
                }
                return IPAddress.Loopback;
            }
            catch
            {
                return IPAddress.Loopback;
            }
        }

        public static URLCheck Instance
        {
            get
            {
                // Created lazily on first access, without a lock.
                if (s_Instance == null)
                {
                    s_Instance = new URLCheck();
                }

                return s_Instance;
            }
        }

        public IsAllowedResultEnum CheckSite(string clientIP, string domain, string requestedPath)
        {
            //Get the current category settings
            ICWLANSettings.WebBlockCategoriesEnum requestedCategories = ICWLANSettings.Instance.WebBlockCategories;

            //add protocol to domain
            string checkItemDomain = FormatDomain(domain);

            //Remove www and http froom domain
            string cacheDomain = FormatCacheDomain(checkItemDomain);

            //remove any parameter from the path
            string checkItemPath = FormatPath(requestedPath);

            // The cache receives requestedPath as given rather than checkItemPath, so any query
            // string stays part of the last folder segment it tests.
            Cache.CacheResultEnum resultCache = Cache.Instance.CheckCache(cacheDomain, requestedPath, requestedCategories);
            // Undefined leaves the switch and falls through to the online query below.
            switch (resultCache)
            {
                case Cache.CacheResultEnum.Allowed:
                    {
                        return IsAllowedResultEnum.Allowed;
                    }

                case Cache.CacheResultEnum.NotAllowed:
                    {
                        return IsAllowedResultEnum.NotAllowed_Domain;
                    }
            }


            //Check in the web

            string serverDomain = null;
            string serverPath = null;
            ICWLANSettings.WebBlockCategoriesEnum category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
            // The out values carry the domain, path and category the server reports, which decide
            // the cache key and entry below.
            WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum result = WebBlockOnlineFilter.Instance.CheckURL(checkItemDomain, checkItemPath,requestedCategories, out serverDomain, out serverPath, out category);

            switch (result)
            {
                case WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum.OK_NoEntries:
                    {
                        // Stored under the two-label key from GetDomain, e.g. "news.example.com"
                        // under "example.com", as type Allowed. CheckCache's parent lookup then
                        // allows the other subdomains of that key without asking the server.
                        Cache.Instance.AddtoCache(Cache.Instance.GetDomain(cacheDomain), new CacheItem(cacheDomain, null, ICWLANSettings.WebBlockCategoriesEnum.DontBlock, CacheItem.CacheItemTypeEnum.Allowed, false));
                        return IsAllowedResultEnum.Allowed;
                    }

                case WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum.OK_Entries:
                    {
                        // Stored under the full cache domain as Allowed_Entries, which CheckCache
                        // honours only for this exact domain.
                        Cache.Instance.AddtoCache(cacheDomain, new CacheItem(cacheDomain, null, ICWLANSettings.WebBlockCategoriesEnum.DontBlock, CacheItem.CacheItemTypeEnum.Allowed_Entries, false));
                        return IsAllowedResultEnum.Allowed;
                    }

                case WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum.Blocked_Domain:
                    {
                        // Keyed by the domain the server names, which can be a parent of the
                        // requested one; CheckCache reaches it through its parent-domain lookup.
                        Cache.Instance.AddtoCache(serverDomain, new CacheItem(serverDomain, null, category, CacheItem.CacheItemTypeEnum.Blocked, false));
                        return IsAllowedResultEnum.NotAllowed_Domain;
                    }

                case WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum.Blocked_Path:
                    {
                        // With a non-null path, AddtoCache also files the path in the entry's
                        // CacheDetail, so CheckCache can match it by path prefix.
                        Cache.Instance.AddtoCache(serverDomain, new CacheItem(serverDomain, serverPath, category, CacheItem.CacheItemTypeEnum.Blocked, false));
                        return IsAllowedResultEnum.NotAllowed_Domain;

                    }

                case WebBlockOnlineFilter.WebBlockOnlineFilterResultEnum.Not_Blocked:
                    {
                        // Stored with type Blocked and the server's category and path, so later
                        // cache lookups decide by whether that category overlaps the requested
                        // ones.
                        Cache.Instance.AddtoCache(serverDomain, new CacheItem(serverDomain, serverPath, category, CacheItem.CacheItemTypeEnum.Blocked, false));
                        return IsAllowedResultEnum.Allowed;
                    }

                // Undefined and No_Connection allow the request and store nothing in the cache.
                default:
                    {
                        return IsAllowedResultEnum.Allowed;
                    }
            }
        }

        /// <summary>
        /// Removes ';' and '|', which the server protocol uses as terminator and field separator,
        /// then cuts at the first '?'. Example: "/a;b?x=1" gives "/ab".
        /// </summary>
        private string FormatPath(string requestPath)
        {
            if (string.IsNullOrEmpty(requestPath))
            {
                return requestPath;
            }

            try
            {
                requestPath = requestPath.Replace(";", "").Replace("|", "");

                int iPos = requestPath.IndexOf("?", 0);
                if (iPos != -1)
                {
                    return requestPath.Substring(0, iPos);
                }

                return requestPath;
            }
            catch (Exception)
            {
                return requestPath;
            }
        }

        private string FormatDomain(string domain)
        {
            try
            {
                if (string.IsNullOrEmpty(domain))
                {
                    return domain;
                }

                domain = domain.Replace(";", "").Replace("|", "");

                if ((!domain.ToLower().StartsWith("http://")) && (!domain.ToLower().StartsWith("https://")))
                {
                    domain = "http://" + domain;
                }

                int iPos = domain.IndexOf("//");
                string[] parts = domain.Substring(iPos + 2).Split(':');

                domain = domain.Substring(0, iPos + 2) + parts[0];

                return domain;
            }
            catch (Exception)
            {
                return domain;
            }

        }

        private string FormatCacheDomain(string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return domain;
            }

            int iPos = domain.IndexOf("//");
            if (iPos != -1)
            {
                domain = domain.Substring(iPos + 2);
            }

            if (domain.StartsWith("www."))
            {
                domain = domain.Substring(4);
            }
            return domain;
        }
    }

}
