// Stand-in for DHCP.Library.PhysicalAddress of the DHCP server library: a MAC address parsed
// from "AA:BB:CC:DD:EE:FF", "AA-BB-CC-DD-EE-FF" or "AABBCCDDEEFF".
using System;

namespace DHCP.Library
{
    public class PhysicalAddress
    {
        private readonly byte[] m_Address;

        private PhysicalAddress(byte[] address)
        {
            m_Address = (byte[])address.Clone();
        }

        public static PhysicalAddress Parse(string address)
        {
            string hex = address.Replace(":", "").Replace("-", "").Trim();
            if (hex.Length == 0 || hex.Length % 2 != 0) throw new FormatException("Invalid physical address: " + address);
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return new PhysicalAddress(bytes);
        }

        public byte[] ToArray()
        {
            return (byte[])m_Address.Clone();
        }
    }
}
