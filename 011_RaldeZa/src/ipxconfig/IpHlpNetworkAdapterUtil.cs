using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ipxconfig
{
    public struct IP_ADAPTER_INFO
    {
        public string AdapterName;
    }

    /// <summary>
    /// The adapters of this machine with their IPv4 addresses (as the address bytes read in memory),
    /// keyed by adapter name (the interface id).
    /// </summary>
    public class IpHlpNetworkAdapterUtil
    {
        public void GetAdaptersInfo(out List<IP_ADAPTER_INFO> adapterList, out SortedList<string, List<UInt32>> adapterIPsList)
        {
            adapterList = new List<IP_ADAPTER_INFO>();
            adapterIPsList = new SortedList<string, List<UInt32>>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                adapterList.Add(new IP_ADAPTER_INFO() { AdapterName = nic.Id });
                List<UInt32> ips = new List<UInt32>();
                foreach (UnicastIPAddressInformation addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ips.Add(BitConverter.ToUInt32(addr.Address.GetAddressBytes(), 0));
                    }
                }
                adapterIPsList[nic.Id] = ips;
            }
        }
    }
}
