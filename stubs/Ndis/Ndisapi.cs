// Stand-in for the NDIS filter driver "BLNDISRD" and its C# wrapper NdisApiWrapper (a Windows kernel
// driver that sits between each network card's wire and the host's protocol stack, hands the frames to a
// user-mode program and takes back what it passes on).
// The adapters are this machine's network interfaces (or those set in Adapters). On Linux a card split in
// two (stubs/netns/hotspot-netns.sh) is attached for real: the TAP device <name> is the card for the host
// stack, the address-less interface <name>w its wire end. Frames arriving on the wire end (AF_PACKET socket)
// come in as received, frames the host stack writes into the TAP as sent; SendPacketToAdapter writes to the
// wire end, SendPacketToMstcp into the TAP. Tests hand frames in with IndicateFrame; every frame passed on is
// also handed to FrameSent. Only the members the hotspot gateway (011 CLGateway) calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace NdisApiWrapper
{
    public static class NDISAPI
    {
        public const uint PACKET_FLAG_ON_SEND = 1;
        public const uint PACKET_FLAG_ON_RECEIVE = 2;
        public const uint FILTER_PACKET_PASS = 1;
        public const uint FILTER_PACKET_REDIRECT = 3;
        public const uint IPV4 = 1;
        public const uint IP_V4_FILTER_SRC_ADDRESS = 1;
        public const uint IP_V4_FILTER_DEST_ADDRESS = 2;
        public const byte TCP_FLAG_SYN = 0x02;
        public const int MAX_ETHER_FRAME = 1514;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EtherAddr
    {
        public byte b1, b2, b3, b4, b5, b6;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ETHER_HEADER
    {
        public EtherAddr dest;
        public EtherAddr source;
        public ushort proto;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPHeader
    {
        public byte IPLenVer;
        public byte TOS;
        public ushort Len;
        public ushort Id;
        public ushort Off;
        public byte TTL;
        public byte P;
        public ushort Sum;
        public uint Src;
        public uint Dest;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TcpHeader
    {
        public ushort th_sport;
        public ushort th_dport;
        public uint th_seq;
        public uint th_ack;
        public byte Off;
        public byte Flags;
        public ushort th_win;
        public ushort CheckSum;
        public ushort th_urp;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UdpHeader
    {
        public ushort th_sport;
        public ushort th_dport;
        public ushort length;
        public ushort th_sum;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct INTERMEDIATE_BUFFER
    {
        public uint m_dwDeviceFlags;
        public uint m_Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NDISAPI.MAX_ETHER_FRAME)]
        public byte[] m_IBuffer;
    }

    public struct NDISRD_ETH_Packet
    {
        public IntPtr Buffer;
    }

    public struct ETH_REQUEST
    {
        public IntPtr hAdapterHandle;
        public NDISRD_ETH_Packet EthPacket;
    }

    public struct ADAPTER_MODE
    {
        public IntPtr hAdapterHandle;
        public uint dwFlags;
    }

    public struct IP_RANGE_V4
    {
        public uint m_StartIp;
        public uint m_EndIp;
    }

    public struct IP_ADDRESS_V4
    {
        public uint m_AddressType;
        public IP_RANGE_V4 m_IpRange;
    }

    public struct IP_V4_FILTER
    {
        public uint m_ValidFields;
        public IP_ADDRESS_V4 m_SrcAddress;
        public IP_ADDRESS_V4 m_DestAddress;
    }

    public struct NETWORK_LAYER_FILTER
    {
        public uint m_dwUnionSelector;
        public IP_V4_FILTER m_IPv4;
    }

    public struct STATIC_FILTER
    {
        public ulong m_Adapter;
        public uint m_dwDirectionFlags;
        public uint m_FilterAction;
        public uint m_ValidFields;
        public NETWORK_LAYER_FILTER m_NetworkFilter;
    }

    public struct STATIC_FILTER_TABLE
    {
        public uint m_TableSize;
        public STATIC_FILTER[] m_StaticFilters;
    }

    public class TCP_AdapterList
    {
        public int m_nAdapterCount;
        public IntPtr[] m_nAdapterHandle;
        public ushort[] m_usMTU;
        public uint[] m_nAdapterMediumList;
        internal string[] m_Names;
        internal string[] m_InternalNames;
        internal string[] m_Macs;

        public string GetName(int i) { return m_Names[i]; }
        public string GetInternalName(int i) { return m_InternalNames[i]; }
        /// <summary>MAC as PhysicalAddress.ToString() gives it (AABBCCDDEEFF).</summary>
        public string GetMacAddressStr(int i) { return m_Macs[i]; }
    }

    /// <summary>An adapter the stand-in driver offers.</summary>
    public class StandInAdapter
    {
        public string Name;
        public string Id;
        public string Mac;
        public ushort MTU = 1500;
    }

    public class FrameSentEventArgs : EventArgs
    {
        public string AdapterName;
        /// <summary>true: passed on to the network card, false: passed up to the host's own stack.</summary>
        public bool ToAdapter;
        public byte[] Frame;
    }

    public static class Win32Api
    {
        public static void ZeroMemory(IntPtr ptr, int size)
        {
            Marshal.Copy(new byte[size], 0, ptr, size);
        }
    }

    public static class Ndisapi
    {
        public const uint MSTCP_FLAG_SENT_TUNNEL = 1;
        public const uint MSTCP_FLAG_RECV_TUNNEL = 2;
        public const uint MSTCP_FLAG_SENT_RECEIVE_TUNNEL = MSTCP_FLAG_SENT_TUNNEL | MSTCP_FLAG_RECV_TUNNEL;

        private class AdapterState
        {
            public StandInAdapter Adapter;
            public uint Mode;
            public EventWaitHandle PacketEvent;
            public Queue<KeyValuePair<uint, byte[]>> Queue = new Queue<KeyValuePair<uint, byte[]>>();
            public int Wire = -1, Tap = -1;
        }

        private static readonly object s_Lock = new object();
        private static readonly List<AdapterState> s_Adapters = new List<AdapterState>();
        private static STATIC_FILTER[] s_Filters = new STATIC_FILTER[0];
        private static volatile bool s_Open;
        private static int s_Readers;

        /// <summary>Adapters offered; null: this machine's network interfaces.</summary>
        public static List<StandInAdapter> Adapters { get; set; }

        /// <summary>Every frame the program passes on (SendPacketToAdapter/SendPacketToMstcp or a static PASS filter).</summary>
        public static event EventHandler<FrameSentEventArgs> FrameSent;

        public static IntPtr OpenFilterDriver(string driverName)
        {
            while (s_Readers > 0) // the readers of a closed driver let go of the devices (within 200 ms)
                Thread.Sleep(10);
            lock (s_Lock)
            {
                s_Adapters.Clear();
                foreach (StandInAdapter adapter in Adapters ?? GetMachineAdapters())
                {
                    s_Adapters.Add(new AdapterState() { Adapter = adapter });
                }
                s_Open = true;
                try
                {
                    if (Adapters == null)
                        s_Adapters.ForEach(Attach);
                }
                catch
                {
                    s_Open = false; // the cards attached so far are let go
                    throw;
                }
                return new IntPtr(1);
            }
        }

        public static bool IsDriverLoaded(IntPtr driver)
        {
            return s_Open && driver != IntPtr.Zero;
        }

        public static void CloseFilterDriver(IntPtr driver)
        {
            lock (s_Lock)
            {
                s_Open = false;
                s_Adapters.Clear();
            }
        }

        public static bool GetTcpipBoundAdaptersInfo(IntPtr driver, ref TCP_AdapterList list)
        {
            lock (s_Lock)
            {
                if (!IsDriverLoaded(driver))
                    return false;
                int n = s_Adapters.Count;
                list.m_nAdapterCount = n;
                list.m_nAdapterHandle = new IntPtr[n];
                list.m_usMTU = new ushort[n];
                list.m_nAdapterMediumList = new uint[n];
                list.m_Names = new string[n];
                list.m_InternalNames = new string[n];
                list.m_Macs = new string[n];
                for (int i = 0; i < n; i++)
                {
                    StandInAdapter a = s_Adapters[i].Adapter;
                    list.m_nAdapterHandle[i] = new IntPtr(i + 1);
                    list.m_usMTU[i] = a.MTU;
                    list.m_Names[i] = a.Name;
                    list.m_InternalNames[i] = "\\DEVICE\\" + a.Id;
                    list.m_Macs[i] = a.Mac;
                }
                return true;
            }
        }

        public static bool SetAdapterMode(IntPtr driver, ref ADAPTER_MODE mode)
        {
            AdapterState state = Find(mode.hAdapterHandle);
            if (state == null)
                return false;
            state.Mode = mode.dwFlags;
            return true;
        }

        public static bool SetPacketEvent(IntPtr driver, IntPtr adapterHandle, SafeWaitHandle waitHandle)
        {
            AdapterState state = Find(adapterHandle);
            if (state == null)
                return false;
            EventWaitHandle ev = new EventWaitHandle(false, EventResetMode.ManualReset);
            ev.SafeWaitHandle = waitHandle;
            state.PacketEvent = ev;
            return true;
        }

        public static bool SetPacketFilterTable(IntPtr driver, ref STATIC_FILTER_TABLE table)
        {
            STATIC_FILTER[] filters = new STATIC_FILTER[Math.Min(table.m_TableSize, (uint)table.m_StaticFilters.Length)];
            Array.Copy(table.m_StaticFilters, filters, filters.Length);
            s_Filters = filters;
            return true;
        }

        public static bool ReadPacket(IntPtr driver, ref ETH_REQUEST request)
        {
            AdapterState state = Find(request.hAdapterHandle);
            if (state == null)
                return false;
            KeyValuePair<uint, byte[]> item;
            lock (state.Queue)
            {
                if (state.Queue.Count == 0)
                    return false;
                item = state.Queue.Dequeue();
            }
            IntPtr buffer = request.EthPacket.Buffer;
            Marshal.WriteInt32(buffer, (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_dwDeviceFlags"), (int)item.Key);
            Marshal.WriteInt32(buffer, (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_Length"), item.Value.Length);
            Marshal.Copy(item.Value, 0, buffer + (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer"), item.Value.Length);
            return true;
        }

        public static bool SendPacketToAdapter(IntPtr driver, ref ETH_REQUEST request)
        {
            return Send(request, true);
        }

        public static bool SendPacketToMstcp(IntPtr driver, ref ETH_REQUEST request)
        {
            return Send(request, false);
        }

        /// <summary>
        /// A frame seen on an adapter: PACKET_FLAG_ON_SEND for one the host sends out through it,
        /// PACKET_FLAG_ON_RECEIVE for one that arrives from the network. Frames a static PASS filter
        /// matches go straight on; the others wait for the program, which the adapter's packet event wakes.
        /// </summary>
        public static void IndicateFrame(string adapterName, byte[] frame, uint deviceFlags)
        {
            AdapterState state;
            lock (s_Lock)
            {
                state = s_Adapters.Find(a => a.Adapter.Name == adapterName);
            }
            if (state == null || frame.Length > NDISAPI.MAX_ETHER_FRAME)
                return;
            bool tunneled = (deviceFlags == NDISAPI.PACKET_FLAG_ON_SEND && (state.Mode & MSTCP_FLAG_SENT_TUNNEL) != 0)
                || (deviceFlags == NDISAPI.PACKET_FLAG_ON_RECEIVE && (state.Mode & MSTCP_FLAG_RECV_TUNNEL) != 0);
            uint action = tunneled ? FilterAction(frame, deviceFlags) : NDISAPI.FILTER_PACKET_PASS;
            if (action == NDISAPI.FILTER_PACKET_PASS)
            {
                OnFrameSent(state.Adapter.Name, deviceFlags == NDISAPI.PACKET_FLAG_ON_SEND, frame);
                return;
            }
            lock (state.Queue)
            {
                state.Queue.Enqueue(new KeyValuePair<uint, byte[]>(deviceFlags, (byte[])frame.Clone()));
            }
            if (state.PacketEvent != null)
                state.PacketEvent.Set();
        }

        /// <summary>First static filter that matches the frame decides; none matching: the program gets it.</summary>
        private static uint FilterAction(byte[] frame, uint deviceFlags)
        {
            bool ipv4 = frame.Length >= 34 && frame[12] == 0x08 && frame[13] == 0x00;
            uint src = ipv4 ? ReadHostOrder(frame, 26) : 0;
            uint dst = ipv4 ? ReadHostOrder(frame, 30) : 0;
            foreach (STATIC_FILTER f in s_Filters)
            {
                if ((f.m_dwDirectionFlags & deviceFlags) == 0)
                    continue;
                if ((f.m_ValidFields & 2u) != 0)
                {
                    IP_V4_FILTER ip = f.m_NetworkFilter.m_IPv4;
                    if (!ipv4 || f.m_NetworkFilter.m_dwUnionSelector != NDISAPI.IPV4)
                        continue;
                    if ((ip.m_ValidFields & NDISAPI.IP_V4_FILTER_SRC_ADDRESS) != 0 && !InRange(src, ip.m_SrcAddress.m_IpRange))
                        continue;
                    if ((ip.m_ValidFields & NDISAPI.IP_V4_FILTER_DEST_ADDRESS) != 0 && !InRange(dst, ip.m_DestAddress.m_IpRange))
                        continue;
                }
                return f.m_FilterAction;
            }
            return NDISAPI.FILTER_PACKET_REDIRECT;
        }

        // Filter ranges come as the address bytes read in memory (IPAddress.Address).
        private static bool InRange(uint hostOrderIP, IP_RANGE_V4 range)
        {
            return ToHostOrder(range.m_StartIp) <= hostOrderIP && hostOrderIP <= ToHostOrder(range.m_EndIp);
        }

        private static uint ToHostOrder(uint raw)
        {
            byte[] b = BitConverter.GetBytes(raw);
            return ReadHostOrder(b, 0);
        }

        private static uint ReadHostOrder(byte[] b, int offset)
        {
            return ((uint)b[offset] << 24) | ((uint)b[offset + 1] << 16) | ((uint)b[offset + 2] << 8) | b[offset + 3];
        }

        private static bool Send(ETH_REQUEST request, bool toAdapter)
        {
            AdapterState state = Find(request.hAdapterHandle);
            if (state == null)
                return false;
            IntPtr buffer = request.EthPacket.Buffer;
            int length = Marshal.ReadInt32(buffer, (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_Length"));
            byte[] frame = new byte[Math.Min(Math.Max(length, 0), NDISAPI.MAX_ETHER_FRAME)];
            Marshal.Copy(buffer + (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer"), frame, 0, frame.Length);
            OnFrameSent(state.Adapter.Name, toAdapter, frame);
            return true;
        }

        private static void OnFrameSent(string adapterName, bool toAdapter, byte[] frame)
        {
            AdapterState state;
            lock (s_Lock)
            {
                state = s_Adapters.Find(a => a.Adapter.Name == adapterName);
            }
            int fd = state == null ? -1 : toAdapter ? state.Wire : state.Tap;
            if (fd >= 0)
                Libc.write(fd, frame, (UIntPtr)frame.Length);
            EventHandler<FrameSentEventArgs> handler = FrameSent;
            if (handler != null)
                handler(null, new FrameSentEventArgs() { AdapterName = adapterName, ToAdapter = toAdapter, Frame = frame });
        }

        private static AdapterState Find(IntPtr handle)
        {
            lock (s_Lock)
            {
                int i = handle.ToInt32() - 1;
                return (i >= 0 && i < s_Adapters.Count) ? s_Adapters[i] : null;
            }
        }

        /// <summary>Opens the TAP and the wire end of a card split by hotspot-netns.sh and starts reading both.</summary>
        private static void Attach(AdapterState state)
        {
            string name = state.Adapter.Name;
            if (!File.Exists("/sys/class/net/" + name + "/tun_flags") || !Directory.Exists("/sys/class/net/" + name + "w"))
                return;
            byte[] ifreq = new byte[40]; // ifr_name[16], ifr_flags at 16
            System.Text.Encoding.ASCII.GetBytes(name).CopyTo(ifreq, 0);
            BitConverter.GetBytes(Libc.IFF_TAP | Libc.IFF_NO_PI).CopyTo(ifreq, 16);
            int tap = Libc.open("/dev/net/tun", Libc.O_RDWR);
            if (tap < 0 || Libc.ioctl(tap, (UIntPtr)Libc.TUNSETIFF, ifreq) < 0)
                throw new IOException("TAP " + name + ": errno " + Marshal.GetLastWin32Error());
            byte[] sll = new byte[20]; // sockaddr_ll: family, protocol (network order), ifindex
            BitConverter.GetBytes((ushort)Libc.AF_PACKET).CopyTo(sll, 0);
            sll[3] = Libc.ETH_P_ALL;
            BitConverter.GetBytes(Libc.if_nametoindex(name + "w")).CopyTo(sll, 4);
            int wire = Libc.socket(Libc.AF_PACKET, Libc.SOCK_RAW, Libc.ETH_P_ALL << 8);
            int on = 1;
            if (wire < 0 || Libc.bind(wire, sll, sll.Length) < 0
                || Libc.setsockopt(wire, Libc.SOL_PACKET, Libc.PACKET_IGNORE_OUTGOING, ref on, 4) < 0)
                throw new IOException("wire end " + name + "w: errno " + Marshal.GetLastWin32Error());
            state.Tap = tap;
            state.Wire = wire;
            foreach (int fd in new[] { wire, tap })
            {
                uint flags = fd == wire ? NDISAPI.PACKET_FLAG_ON_RECEIVE : NDISAPI.PACKET_FLAG_ON_SEND;
                Interlocked.Increment(ref s_Readers);
                new Thread(() => Read(state, fd, flags)) { IsBackground = true, Name = "NDIS " + name }.Start();
            }
        }

        private static void Read(AdapterState state, int fd, uint deviceFlags)
        {
            byte[] buffer = new byte[65536];
            Libc.pollfd[] poll = { new Libc.pollfd() { fd = fd, events = Libc.POLLIN } };
            while (s_Open)
            {
                if (Libc.poll(poll, (UIntPtr)1, 200) <= 0)
                {
                    // a frame queued just as the program reset its packet event is signalled again
                    lock (state.Queue)
                        if (state.Queue.Count > 0 && state.PacketEvent != null)
                            state.PacketEvent.Set();
                    continue;
                }
                long n = (long)Libc.read(fd, buffer, (UIntPtr)buffer.Length);
                if (n > 0)
                {
                    byte[] frame = new byte[n];
                    Array.Copy(buffer, frame, n);
                    IndicateFrame(state.Adapter.Name, frame, deviceFlags);
                }
            }
            Libc.close(fd);
            Interlocked.Decrement(ref s_Readers);
        }

        private static class Libc
        {
            public const int O_RDWR = 2, AF_PACKET = 17, SOCK_RAW = 3, ETH_P_ALL = 3, SOL_PACKET = 263, PACKET_IGNORE_OUTGOING = 23;
            public const short IFF_TAP = 0x0002, IFF_NO_PI = 0x1000, POLLIN = 1;
            public const ulong TUNSETIFF = 0x400454ca; // _IOW('T', 202, int) on x86-64 and arm64

            public struct pollfd
            {
                public int fd;
                public short events, revents;
            }

            [DllImport("libc", SetLastError = true)] public static extern int open(string path, int flags);
            [DllImport("libc", SetLastError = true)] public static extern int close(int fd);
            [DllImport("libc", SetLastError = true)] public static extern int ioctl(int fd, UIntPtr request, byte[] arg);
            [DllImport("libc", SetLastError = true)] public static extern int socket(int domain, int type, int protocol);
            [DllImport("libc", SetLastError = true)] public static extern int bind(int fd, byte[] addr, int length);
            [DllImport("libc", SetLastError = true)] public static extern int setsockopt(int fd, int level, int name, ref int value, int length);
            [DllImport("libc", SetLastError = true)] public static extern uint if_nametoindex(string name);
            [DllImport("libc", SetLastError = true)] public static extern int poll([In, Out] pollfd[] fds, UIntPtr count, int timeout);
            [DllImport("libc", SetLastError = true)] public static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);
            [DllImport("libc", SetLastError = true)] public static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);
        }

        private static List<StandInAdapter> GetMachineAdapters()
        {
            List<StandInAdapter> result = new List<StandInAdapter>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                ushort mtu = 1500;
                try
                {
                    mtu = (ushort)nic.GetIPProperties().GetIPv4Properties().Mtu;
                }
                catch
                {
                }
                result.Add(new StandInAdapter() { Name = nic.Name, Id = nic.Id, Mac = nic.GetPhysicalAddress().ToString(), MTU = mtu });
            }
            return result;
        }
    }
}
