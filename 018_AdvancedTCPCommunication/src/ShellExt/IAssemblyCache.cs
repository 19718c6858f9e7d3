using System;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
using Helpers;
using AdvancedTCPCommunication;
using Helpers.FileAssociation;
using System.Security.Principal;


namespace ShellExt
{
    /// <summary>
    /// Keep the methods in this order: COM calls them by vtable position, so reordering or removing
    /// one invokes the wrong native method.
    /// </summary>
    [ComImport]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyCache
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so each caller must check
        /// it.
        /// </summary>
        [PreserveSig]
        Int32 UninstallAssembly(UInt32 dwFlags,
                [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName,
                IntPtr pvReserved, out UInt32 pulDisposition);

        [PreserveSig]
        Int32 QueryAssemblyInfo(UInt32 dwFlags,
                [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName,
                IntPtr pAsmInfo);

        [PreserveSig]
        Int32 CreateAssemblyCacheItem(UInt32 dwFlags, IntPtr pvReserved,
                out IntPtr ppAsmItem,
                [MarshalAs(UnmanagedType.LPWStr)] String pszAssemblyName);

        [PreserveSig]
        Int32 CreateAssemblyScavenger(out Object ppAsmScavenger);

        [PreserveSig]
        Int32 InstallAssembly(UInt32 dwFlags,
              [MarshalAs(UnmanagedType.LPWStr)] String pszManifestFilePath,
              IntPtr pvReserved);
    }



}
