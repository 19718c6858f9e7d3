/*
 * Looks up the MAC address of an IPv4 address by sending an ARP request through the Windows IP
 * helper library.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace BaseFunctions.NetWork
{
    public class NetWorkInfo
    {
        //http://de.wikibooks.org/wiki/C-Sharp-Programmierung:_GUI:_IP_to_MAC

        [DllImport("iphlpapi.dll", EntryPoint = "SendARP")]
        private static extern int SendARP
            (int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);

        public static string GetMAC(string ipAdress)
        {

            // Malformed text throws here and is not caught.
            IPAddress ip = IPAddress.Parse(ipAdress);
            if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                return string.Empty;

            byte[] macAddr = new byte[6];
            int macAddrLen = macAddr.Length;
            
            // A nonzero result means failure and gives an empty string; on success, macAddrLen
            // holds the count of bytes written.
            if (SendARP((int)ip.Address, 0, macAddr, ref macAddrLen) != 0)
                return string.Empty;

            byte[] BAddress = ip.GetAddressBytes();

            // Produces hyphen-separated hex pairs, such as 00-1A-2B-3C-4D-5E.
            string strMacAddr = BitConverter.ToString(macAddr, 0, macAddrLen);
            return strMacAddr; // only return the MAC string.
        }
    }
}
