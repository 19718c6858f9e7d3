/*
 * Static helpers. GetProductName returns the resource assembly's name for message box titles.
 * DisablePrintHook calls gdi32 CreateDCW with the driver "winspool" and the device "UNHOOK", as
 * the preview window does at startup.
 */
using System;
using System.Text;
using GalviTro.CommonObjects;
using GalviTro.AppSeitenWerk.PrintManagement;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Windows;
using AdvancedTCPCommunication;
namespace PrintBill
{
    public static class Tools
    {
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateDCW([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.U1)]
            Byte[] lpszDriver, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.U1)]Byte[] lpszDevice
            , string lpszOutput, IntPtr lpInitData);

        public static string GetProductName()
        {
            return Application.ResourceAssembly.GetName().Name;
        }

        public static void DisablePrintHook()
        {
            // The names are passed as raw UTF-16 byte arrays rather than strings, so the
            // terminating null is added explicitly.
            Byte[] driverName = Encoding.Unicode.GetBytes("winspool\0");
            Byte[] discommand = Encoding.Unicode.GetBytes("UNHOOK\0");
            IntPtr hDc = CreateDCW(driverName, discommand, null, IntPtr.Zero);
        }
    }
}
