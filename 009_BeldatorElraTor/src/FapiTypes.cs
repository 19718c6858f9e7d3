using System;
using System.Runtime.InteropServices;

namespace Beldator.ElraTor
{
	// Records passed to and filled by fapi.dll
	// ----------------------------------------
	// Classes, not structs: the wrappers hand them over as null, fill them in place ([In, Out])
	// and cast them with "as". Handles are pointers owned by the native side.

	[StructLayout(LayoutKind.Sequential)]
	public class FapiDevice
	{
		public IntPtr handle;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiArchive
	{
		public IntPtr handle;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiOnlineArchiveInternal
	{
		public IntPtr handle;
	}

	public class FapiOnlineArchive
	{
		public int Count;
		public FapiOnlineArchiveInternal archive;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiPassword
	{
		public int length;
		public IntPtr pPwd;
	}

	/// <summary>One archive entry; the ID holds at most 8 characters (9-byte buffer with NUL).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class FapiUserData
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string ID;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiReferenceInternal
	{
		public IntPtr dpReference;
	}

	/// <summary>A biometric reference made by the FAPI; Dispose frees its native data.</summary>
	public class FapiReference : IDisposable
	{
		internal FapiReferenceInternal internalReference;

		public FapiReference(FapiReferenceInternal reference)
		{
			internalReference = reference;
		}

		public void Dispose()
		{
			if (internalReference != null && internalReference.dpReference != IntPtr.Zero)
			{
				if (IntPtr.Size == 8)
					Fapi64.Free(internalReference);
				else
					Fapi32.Free(internalReference);
				internalReference.dpReference = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>Raw image data; a capture into a null argument allocates it natively, the destructor frees it.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class FapiRawData
	{
		public IntPtr pRawData;

		~FapiRawData()
		{
			if (pRawData != IntPtr.Zero)
			{
				if (IntPtr.Size == 8)
					Fapi64.Free(this);
				else
					Fapi32.Free(this);
			}
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiDeviceDescriptor
	{
		public IntPtr pDeviceDescriptor;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiUsbDeviceDescriptor
	{
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiVersion
	{
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiReferenceHeader
	{
	}

	[StructLayout(LayoutKind.Sequential)]
	public class FapiMatcherThresholds
	{
	}

	/// <summary>FAPI result codes; FAPI_OK is the code of a call that succeeded.</summary>
	public class FapiException : Exception
	{
		public const int FAPI_OK = 0;
	}
}
