// The web-block verdict (URLCheck) from the online filter service and the cache that answers repeats.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RaldeZa;
using WebBlockDNS.Filter;
using Xunit;

namespace Hotspot.Tests
{
    [Collection("Hotspot")]
    public class WebBlockTests
    {
        private static int s_Questions;

        public WebBlockTests(GatewayFixture gw)
        {
        }

        /// <summary>A filter service on loopback: blocked.example is category 1 (Porno), everything else has no entries.</summary>
        private static int StartFilterService()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[1000];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        string[] q = Encoding.ASCII.GetString(buffer, 0, n).TrimEnd(';').Split('|');
                        Interlocked.Increment(ref s_Questions);
                        string answer = q[1].EndsWith("blocked.example") ? "CHECKSITE|BLOCKED_DOMAIN|blocked.example|1;" : "CHECKSITE|OK_NOENTRIES;";
                        byte[] a = Encoding.ASCII.GetBytes(answer);
                        stream.Write(a, 0, 10);                     // the answer comes in two segments
                        Thread.Sleep(100);
                        stream.Write(a, 10, a.Length - 10);
                    }
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void BlockedDomain_IsNotAllowed_AndRepeatsComeFromTheCache()
        {
            URLCheck check = URLCheck.Instance;
            WebBlockOnlineFilter.Instance.SetPrimaryConnection("127.0.0.1", StartFilterService());
            ICWLANSettings.Instance.WebBlockCategories = ICWLANSettings.WebBlockCategoriesEnum.Porno | ICWLANSettings.WebBlockCategoriesEnum.Gambling;

            Assert.Equal(URLCheck.IsAllowedResultEnum.NotAllowed_Domain, check.CheckSite("10.0.0.70", "www.blocked.example", null));
            Assert.Equal(URLCheck.IsAllowedResultEnum.Allowed, check.CheckSite("10.0.0.70", "news.good.example", null));
            Assert.Equal(2, s_Questions);
            Assert.Equal(URLCheck.IsAllowedResultEnum.NotAllowed_Domain, check.CheckSite("10.0.0.70", "cdn.blocked.example", null));
            Assert.Equal(URLCheck.IsAllowedResultEnum.Allowed, check.CheckSite("10.0.0.70", "www.good.example", null));
            Assert.Equal(2, s_Questions);

            ICWLANSettings.Instance.WebBlockCategories = ICWLANSettings.WebBlockCategoriesEnum.Gambling;
            Assert.Equal(URLCheck.IsAllowedResultEnum.Allowed, check.CheckSite("10.0.0.70", "blocked.example", null));
        }

        [Fact]
        public void Cache_BlocksPathsOnlyInTheirCategories_AndEntriesOnlyForTheExactDomain()
        {
            Cache cache = Cache.Instance;
            cache.AddtoCache("paths.example", new CacheItem("paths.example", "/casino", ICWLANSettings.WebBlockCategoriesEnum.Gambling, CacheItem.CacheItemTypeEnum.Blocked, false));
            cache.AddtoCache("entries.example", new CacheItem("entries.example", null, ICWLANSettings.WebBlockCategoriesEnum.DontBlock, CacheItem.CacheItemTypeEnum.Allowed_Entries, false));
            const ICWLANSettings.WebBlockCategoriesEnum gambling = ICWLANSettings.WebBlockCategoriesEnum.Gambling;
            Assert.Equal(Cache.CacheResultEnum.NotAllowed, cache.CheckCache("paths.example", "/casino/roulette", gambling));
            Assert.Equal(Cache.CacheResultEnum.Allowed, cache.CheckCache("paths.example", "/casino", ICWLANSettings.WebBlockCategoriesEnum.Chat));
            Assert.Equal(Cache.CacheResultEnum.Undefined, cache.CheckCache("paths.example", "/news", gambling));
            Assert.Equal(Cache.CacheResultEnum.Allowed, cache.CheckCache("entries.example", null, gambling));
            Assert.Equal(Cache.CacheResultEnum.Undefined, cache.CheckCache("sub.entries.example", null, gambling));
        }
    }
}
