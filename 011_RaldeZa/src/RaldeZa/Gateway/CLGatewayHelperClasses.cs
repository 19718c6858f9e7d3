using System;
using System.Collections.Generic;
using NdisApiWrapper;

namespace RaldeZa.Gateway
{
    /// <summary>
    /// NAT tables of the gateway. IP addresses are kept as read from the packet (network order);
    /// ports and ICMP ids are passed as read from the packet and kept in host order in the entries,
    /// except the port a redirect restores (PortOldDst), which is kept as read.
    /// </summary>
    public class CLGatewayHelperClasses
    {
        private const UInt16 NatPortFirst = 49152;
        private const UInt16 NatPortLast = 65535;

        public class PortNatEntry
        {
            public UInt32 IPNat;
            public UInt32 IPSrc;
            public UInt32 IPDst;
            public UInt16 NATPort;
            public UInt16 SrcPort;
            public UInt16 DstPort;
        }

        public class CIcmpNATEntry
        {
            public UInt32 IPNat;
            public UInt32 IPSrc;
            public UInt32 IPDst;
            public UInt16 m_usNATIcmpId;
            public UInt16 m_usIcmpId;
        }

        public class CLTCPRedirectEntry
        {
            public UInt32 IPOldDst;
            public UInt16 PortOldDst;
        }

        /// <summary>
        /// Hands out the next free value of the NAT range; when all are taken the oldest is reused.
        /// </summary>
        private class NatIdPool<T> where T : class
        {
            private readonly Dictionary<UInt16, T> m_ByNat = new Dictionary<UInt16, T>();
            private UInt16 m_Next = NatPortFirst;

            public UInt16 Take(T entry, Action<T> onDrop)
            {
                for (int i = 0; i <= NatPortLast - NatPortFirst && m_ByNat.ContainsKey(m_Next); i++)
                {
                    m_Next = (m_Next == NatPortLast) ? NatPortFirst : (UInt16)(m_Next + 1);
                }
                UInt16 id = m_Next;
                T old;
                if (m_ByNat.TryGetValue(id, out old))
                {
                    onDrop(old);
                }
                m_ByNat[id] = entry;
                m_Next = (id == NatPortLast) ? NatPortFirst : (UInt16)(id + 1);
                return id;
            }

            public T Get(UInt16 id)
            {
                T entry;
                return m_ByNat.TryGetValue(id, out entry) ? entry : null;
            }
        }

        public class PortNATTable
        {
            private readonly object m_Lock = new object();
            private readonly NatIdPool<PortNatEntry> m_Pool = new NatIdPool<PortNatEntry>();
            private readonly Dictionary<Tuple<UInt32, UInt16, UInt32, UInt16>, PortNatEntry> m_BySource = new Dictionary<Tuple<UInt32, UInt16, UInt32, UInt16>, PortNatEntry>();

            public PortNatEntry Allocate(UInt32 srcIP, UInt16 srcPort, UInt32 dstIP, UInt16 dstPort)
            {
                lock (m_Lock)
                {
                    Tuple<UInt32, UInt16, UInt32, UInt16> key = Tuple.Create(srcIP, NetConvert.ntohs(srcPort), dstIP, NetConvert.ntohs(dstPort));
                    PortNatEntry entry;
                    if (m_BySource.TryGetValue(key, out entry))
                    {
                        return entry;
                    }
                    entry = new PortNatEntry() { IPSrc = srcIP, IPDst = dstIP, SrcPort = key.Item2, DstPort = key.Item4 };
                    entry.NATPort = m_Pool.Take(entry, old => m_BySource.Remove(Tuple.Create(old.IPSrc, old.SrcPort, old.IPDst, old.DstPort)));
                    m_BySource[key] = entry;
                    return entry;
                }
            }

            public PortNatEntry Find(UInt32 srcIP, UInt16 srcPort, UInt32 dstIP, UInt16 dstPort)
            {
                lock (m_Lock)
                {
                    PortNatEntry entry;
                    return m_BySource.TryGetValue(Tuple.Create(srcIP, NetConvert.ntohs(srcPort), dstIP, NetConvert.ntohs(dstPort)), out entry) ? entry : null;
                }
            }

            public PortNatEntry Map(UInt16 natPort)
            {
                lock (m_Lock)
                {
                    return m_Pool.Get(NetConvert.ntohs(natPort));
                }
            }
        }

        public class IcmpNATTable
        {
            private readonly object m_Lock = new object();
            private readonly NatIdPool<CIcmpNATEntry> m_Pool = new NatIdPool<CIcmpNATEntry>();
            private readonly Dictionary<Tuple<UInt32, UInt32, UInt16>, CIcmpNATEntry> m_BySource = new Dictionary<Tuple<UInt32, UInt32, UInt16>, CIcmpNATEntry>();

            public CIcmpNATEntry Allocate(UInt32 srcIP, UInt32 dstIP, UInt16 icmpId)
            {
                lock (m_Lock)
                {
                    Tuple<UInt32, UInt32, UInt16> key = Tuple.Create(srcIP, dstIP, NetConvert.ntohs(icmpId));
                    CIcmpNATEntry entry;
                    if (m_BySource.TryGetValue(key, out entry))
                    {
                        return entry;
                    }
                    entry = new CIcmpNATEntry() { IPSrc = srcIP, IPDst = dstIP, m_usIcmpId = key.Item3 };
                    entry.m_usNATIcmpId = m_Pool.Take(entry, old => m_BySource.Remove(Tuple.Create(old.IPSrc, old.IPDst, old.m_usIcmpId)));
                    m_BySource[key] = entry;
                    return entry;
                }
            }

            public CIcmpNATEntry Find(UInt32 srcIP, UInt32 dstIP, UInt16 icmpId)
            {
                lock (m_Lock)
                {
                    CIcmpNATEntry entry;
                    return m_BySource.TryGetValue(Tuple.Create(srcIP, dstIP, NetConvert.ntohs(icmpId)), out entry) ? entry : null;
                }
            }

            public CIcmpNATEntry Map(UInt16 natIcmpId)
            {
                lock (m_Lock)
                {
                    return m_Pool.Get(NetConvert.ntohs(natIcmpId));
                }
            }
        }

        /// <summary>
        /// Remembers the destination a client's packet had before a redirect rule rewrote it,
        /// keyed by the client's address and port, so that answers get the old source back.
        /// </summary>
        public class RedirectPortNATTable
        {
            private readonly Dictionary<Tuple<UInt32, UInt16>, CLTCPRedirectEntry> m_Entries = new Dictionary<Tuple<UInt32, UInt16>, CLTCPRedirectEntry>();

            public CLTCPRedirectEntry Allocate(UInt32 srcIP, UInt16 srcPort, UInt32 dstIP, UInt16 dstPort)
            {
                lock (m_Entries)
                {
                    CLTCPRedirectEntry entry = new CLTCPRedirectEntry() { IPOldDst = dstIP, PortOldDst = dstPort };
                    m_Entries[Tuple.Create(srcIP, srcPort)] = entry;
                    return entry;
                }
            }

            public CLTCPRedirectEntry Map(UInt32 clientIP, UInt16 clientPort)
            {
                lock (m_Entries)
                {
                    CLTCPRedirectEntry entry;
                    return m_Entries.TryGetValue(Tuple.Create(clientIP, clientPort), out entry) ? entry : null;
                }
            }
        }

        public class RedirectICMPNATTable
        {
            private readonly Dictionary<Tuple<UInt32, UInt16>, UInt32> m_Entries = new Dictionary<Tuple<UInt32, UInt16>, UInt32>();

            public void Allocate(UInt32 srcIP, UInt32 dstIP, UInt16 icmpId)
            {
                lock (m_Entries)
                {
                    m_Entries[Tuple.Create(srcIP, icmpId)] = dstIP;
                }
            }

            /// <returns>the destination before the redirect, 0 if none</returns>
            public UInt32 Map(UInt32 clientIP, UInt16 icmpId)
            {
                lock (m_Entries)
                {
                    UInt32 oldDst;
                    return m_Entries.TryGetValue(Tuple.Create(clientIP, icmpId), out oldDst) ? oldDst : 0;
                }
            }
        }
    }
}
