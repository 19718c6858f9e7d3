using System;
using System.Net;

namespace NdisApiWrapper
{
    /// <summary>
    /// Byte order of values read from packet headers: network order to host order.
    /// </summary>
    public static class NetConvert
    {
        public static UInt16 ntohs(UInt16 value)
        {
            return (UInt16)IPAddress.NetworkToHostOrder((short)value);
        }

        public static UInt32 ntohl(UInt32 value)
        {
            return (UInt32)IPAddress.NetworkToHostOrder((int)value);
        }
    }
}
