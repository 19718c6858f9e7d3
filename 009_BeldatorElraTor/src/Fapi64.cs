/*
 * Wraps the native fapi.dll functions in static methods that turn unmanaged buffers and
 * out-structures into managed results. A public method either forwards straight to its extern
 * declaration or allocates unmanaged memory, calls the native function, copies the results back
 * and frees that memory before returning. Most methods that produce an object create a fresh
 * instance, let the native call fill it, and hand it out only when the native return code is 0,
 * otherwise null. Reference arrays are passed as arrays of pointers to unmanaged copies, and image
 * results are repacked row by row into 8-bit greyscale bitmaps by ByteArrayToBitmap.
 */
using System;
using System.Runtime.InteropServices;

namespace Beldator.ElraTor
{
	/// <summary>
	/// Holds only static members. The extern declarations are internal, so code outside this
	/// assembly reaches the native library only through the public wrappers below, which add
	/// argument checks, buffer handling and null-on-error outputs.
	/// </summary>
	public class Fapi64
	{
		
		public const uint WrapperVersion=0;
		public const uint WrapperBuild=1;
		
		/// <summary>
		/// The DllImport attributes below repeat the literal "fapi.dll" instead of referring to
		/// this constant, so changing this value alone does not change which library is loaded.
		/// </summary>
		public const string dllName="fapi.dll";
		
		#region internal constants
		internal const int FapiTagLength=11;
		/// <summary>
		/// Size in bytes of the unmanaged buffer GetErrorText allocates; FAPIGetErrorText takes no
		/// length, so the text and its terminating null have to fit in these 256 bytes for
		/// PtrToStringAnsi to read it back whole.
		/// </summary>
		internal const int FapiErrorTextLength=256;
		#endregion
		
		#region P/Invoke declarations

		/// <summary>
		/// Takes a raw pointer. Free passes a pointer to a marshalled copy of an object, while
		/// GetDIB, GetPixel and GetResizedImagePixel pass the pixel buffers the library itself
		/// handed back, after their contents have been copied out.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIFree (
			[In]
			IntPtr pGenericFapiObject
			);

		/// <summary>
		/// FapiVersion is passed as a reference type marked In and Out, so the marshaller copies
		/// the fields the native side wrote back into the same managed instance; the build number
		/// comes back through the ref parameter.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetVersion (
			[In, Out]
			FapiVersion version,
				ref UInt32 build
			);

		/// <summary>
		/// Receives only a pointer to caller memory and no length, so the wrapper decides the
		/// buffer size on its own.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetErrorText (
			int errorCode,
			IntPtr pErrorText
			);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetRegistryPath (
			IntPtr pathBuffer,
			int pathBufferLength,
			FapiRegistryMode registryMode);
		
		/// <summary>
		/// Strings marked LPStr are converted to ANSI for the call. With BestFitMapping and
		/// ThrowOnUnmappableChar both true, characters are best-fit mapped where possible and a
		/// character with no ANSI mapping raises an exception instead of being sent as a
		/// replacement character.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPISetRegistryPath (
			[MarshalAs(UnmanagedType.LPStr)]
				string registryPath,
			FapiRegistryMode registryMode);

		/// <summary>
		/// Buffer pointer and its length are supplied by the caller of GetPreference and passed
		/// through unchanged; this wrapper neither allocates nor frees that memory.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetPreference (
			[MarshalAs(UnmanagedType.LPStr)]
				string registryPath,
			IntPtr valueBuffer,
			int valueBufferLength);

		/// <summary>
		/// Only a pointer is passed, no length; SetPreference supplies a pointer to an unmanaged
		/// copy of the value that stays valid only for the duration of the call.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPISetPreference (
			[MarshalAs(UnmanagedType.LPStr)]
				string registryPath,
			IntPtr valueBuffer);

		/// <summary>
		/// The thresholds object is marked In and Out, so values the native side writes into it are
		/// copied back into the caller's instance.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPISetMatcherThresholds (
			FapiMatcherEngine matcherEngine,
			
			[In, Out]
			FapiMatcherThresholds matcherThresholds);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetReferenceHeader (
			
			[In]
			FapiReferenceInternal reference,
			
			[In, Out]
			FapiReferenceHeader header);

		/// <summary>
		/// The password argument may be null; AcquireArchiveEx passes null whenever no password
		/// bytes are given, and otherwise a FapiPassword holding a length and a pointer to
		/// unmanaged bytes.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIAcquireArchiveEx (
			[MarshalAs(UnmanagedType.LPStr), In]
				string archiveName,
			FapiOpenMode openMode,
			
			[In]
			FapiPassword fapiPassword,
			
			[In, Out]
			FapiArchive archive);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIReleaseArchive (
			
			[In, Out]
			FapiArchive archive);

		/// <summary>
		/// The iterator is passed by reference so each native call can advance it; EnumUsers starts
		/// it at IntPtr.Zero and reuses it across calls to walk through the archive.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIEnumUsers (
			
			[In]
			FapiArchive archive,
			
			[In, Out]
			FapiUserData userData,
			
			ref IntPtr enumUserIterator);

		/// <summary>
		/// The ID string is converted to ANSI because of CharSet.Ansi; the wrappers reject IDs of 9
		/// or more characters before calling.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetUserData (
			
			[In]
			FapiArchive archive,
			
			[In]
			string ID,
			
			[In, Out]
			FapiUserData userData);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIChangeUserData (
			
			[In]
			FapiArchive archive,
			
			[In, Out]
			FapiUserData userData);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIDeleteUser (
			
			[In]
			FapiArchive archive,
			
			[In]
			string ID);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIAddUser (
			
			[In]
			FapiArchive archive,
			
			[In]
			FapiReferenceInternal reference,
			
			[In, Out]
			FapiUserData userData);

		/// <summary>
		/// Unlike the other archive calls, the ID travels as a raw pointer, so GetBioDataEx
		/// converts it to an unmanaged ANSI string itself; the wrapper always passes IntPtr.Zero
		/// for the unused pointer.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetBioDataEx (
			
			[In]
			FapiArchive archive,
			
			IntPtr ID,
			IntPtr notUsed,
			FapiBioDataType bioDataType,
			
			[In, Out]
			FapiReferenceInternal reference);

		/// <summary>
		/// The capture mode is declared as a plain int here, so CaptureEx casts its FapiCaptureMode
		/// value before calling.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPICaptureEx(
			
			[In]
			FapiDevice device,
			
			[In, Out]
			FapiRawData rawData,
			int captureMode,
			int timeout,
			FapiUniversalCallback callback);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIProcessEx (
			
			[In]
			FapiRawData rawData,
			FapiBioDataType bioDataType,
			
			[In, Out]
			FapiReferenceInternal reference);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIRawData2BMP (
			[MarshalAs(UnmanagedType.LPStr), In]
				string filename,
			
			[In]
			FapiRawData rawData);
		
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIBMP2RawData (
			[MarshalAs(UnmanagedType.LPStr), In]
				string filename,
			
			[In, Out]
			FapiRawData rawData);

		/// <summary>
		/// Declared without the CharSet and spelling options the others use; it has no string
		/// parameters. The picture pointer it returns is owned by the library and GetDIB releases
		/// it with FAPIFree after copying the pixels.
		/// </summary>
		[DllImport("fapi.dll", CallingConvention=CallingConvention.StdCall, PreserveSig=true)]
		internal static extern int FAPIGetDIB (
			
			[In]
			FapiRawData rawData,
			
			[In]
			FapiRawData bioDataDummy,
			int pictureType,
			
			ref int iResolutionX,
			ref int iResulutionY,
			ref IntPtr pPicture);

		/// <summary>
		/// Returns the image size through width and height and a library-owned pixel pointer that
		/// the caller copies and then hands to FAPIFree.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetPixel (
			
			[In]
			FapiRawData rawData,
			
			ref int width,
			ref int height,
			ref IntPtr pPixel);

		/// <summary>
		/// Here the caller chooses width and height, so the wrapper sizes its copy from its own
		/// arguments rather than from values returned by the library.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetResizedImagePixel (
			
			[In]
			FapiRawData rawData,
			int width,
			int height,
			ref IntPtr pPixel);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetImageDataHandle (
			
			[In, Out]
			FapiRawData rawData);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPILiveVerifyEx (
			
			[In]
			FapiDevice device,
			
			[In]
			FapiArchive archive,
			
			[In]
			string ID,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			
			ref FapiResult result);

		/// <summary>
		/// pID points to a caller-allocated buffer into which the identified user's ID is written;
		/// LiveIdentifyEx and IdentifyVersusBioData allocate 9 bytes for it.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPILiveIdentifyEx (
			
			[In]
			FapiDevice device,
			
			[In]
			FapiArchive archive,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			IntPtr pID,
			
			ref FapiResult result);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIIdentifyVersusBioData (
			
			[In]
			FapiArchive archive,
			
			[In]
			FapiReferenceInternal reference,
			IntPtr ID,
			
			ref FapiResult result,
			ref int score);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIVerifyVersusBioDataEx (
			
			[In]
			FapiArchive archive,
			
			[In]
			FapiReferenceInternal reference,
			
			[In]
			string ID,
			
			ref FapiResult result,
			ref int score);

		/// <summary>
		/// The IntPtr array is passed as a C array of pointers, each pointing to an unmanaged copy
		/// of a FapiReferenceInternal; entries for null references are IntPtr.Zero and
		/// referenceCount is the array length.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPILiveVersusBioData (
			
			[In]
			FapiDevice device,
			
			[In, MarshalAs(UnmanagedType.LPArray)]
				IntPtr[] ppReferences,
			int referenceCount,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			
			ref FapiResult result,
			ref int score,
			ref int matchIndex);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIBioDataVersusBioDataEx (
			
			[In]
			FapiReferenceInternal request,
			
			[In, MarshalAs(UnmanagedType.LPArray)]
				IntPtr[] ppReferences,
			int referenceCount,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			
			ref FapiResult result,
			ref int score,
			ref int matchIndex);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIEnrollmentEx (
			
			[In]
			FapiDevice device,
			FapiCaptureMode captureMode,
			
			[In]
			FapiArchive archive,
			
			[In, Out]
			FapiUserData userData,
			int timeout,
			FapiUniversalCallback callback);

		/// <summary>
		/// Note that timeout comes before userData here, the reverse of FAPIEnrollmentEx;
		/// UpdateEnrollmentEx keeps the same order when it calls this.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIUpdateEnrollmentEx (
			
			[In]
			FapiDevice device,
			FapiCaptureMode captureMode,
			
			[In]
			FapiArchive archive,
			int timeout,
			
			[In]
			FapiUserData userData,
			FapiUniversalCallback callback);

		/// <summary>
		/// The managed name differs in letter case from the exported one; EntryPoint binds it to
		/// FAPIOffLineEnrollment, and with ExactSpelling true that exact export name has to exist
		/// in the library.
		/// </summary>
		[DllImport("fapi.dll", EntryPoint="FAPIOffLineEnrollment", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIOfflineEnrollment (
			
			[In]
			FapiArchive archive,
			
			[In, Out]
			FapiUserData userData,
			FapiRequestImageCallback callback);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIMakeReferenceEx (
			
			[In]
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			
			[In, Out]
			FapiReferenceInternal reference);

		/// <summary>
		/// The old reference is input only while the new one is filled in; UpdateReferenceEx passes
		/// a fresh FapiReferenceInternal for the output.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIUpdateReferenceEx (
			
			[In]
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			
			[In]
			FapiReferenceInternal oldReference,
			
			[In, Out]
			FapiReferenceInternal newReference);

		/// <summary>
		/// Uses default marshalling options since neither this nor FAPIReleaseDevice passes
		/// strings; the device object is marked In and Out so the native handle data is copied back
		/// into it.
		/// </summary>
		[DllImport("fapi.dll", CallingConvention=CallingConvention.StdCall)]
		internal static extern int FAPIAcquireDeviceEx (uint deviceID,
			[In, Out] FapiDevice device);

		[DllImport("fapi.dll", CallingConvention=CallingConvention.StdCall)]
		internal static extern int FAPIReleaseDevice ([In, Out] FapiDevice device);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIGetDeviceInfo ([In] FapiDevice device,
			[In, Out] FapiDeviceDescriptor deviceDescriptor);

		/// <summary>
		/// The iterator is owned by the caller of EnumDevices and passed through by reference, so
		/// the caller keeps enumeration state between calls.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIEnumDevices (ref IntPtr iterator,
			ref UInt32 deviceID,
			[In, Out] FapiUsbDeviceDescriptor devicedescriptor);

		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPICreateOnlineArchive (
			[In, Out] FapiOnlineArchiveInternal onlineArchive,
			[In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] ppReferences,
			int referenceCount);

		/// <summary>
		/// The order array may be null with size 0; OnlineArchiveMatch passes it that way when the
		/// caller gives no order.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIOnlineArchiveMatch ( [In] FapiReferenceInternal requestReference,
			[In] FapiOnlineArchiveInternal onlineArchive,
			[In] Int32[] matchOrderArray,
			Int32 matchOrderArraySize,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			ref FapiResult result,
			ref int score,
			ref int matchIndex);

		/// <summary>
		/// Results and scores are Out arrays that the wrappers allocate beforehand; the native side
		/// fills them and the marshaller copies the values back into those managed arrays.
		/// </summary>
		[DllImport("fapi.dll", CharSet=CharSet.Ansi, CallingConvention=CallingConvention.StdCall, ExactSpelling=true, BestFitMapping=true, PreserveSig=true, ThrowOnUnmappableChar=true)]
		internal static extern int FAPIOnlineArchiveMultiMatch ( [In] FapiReferenceInternal requestReference,
			[In] FapiOnlineArchiveInternal onlineArchive,
			[In] Int32[] matchOrderArray,
			Int32 matchOrderArraySize,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			[Out] FapiResult[] results,
			[Out] Int32[] scores);
		
		#endregion
		
		#region public methods
		/// <summary>
		/// Triggers the memory management module of the FAPI to release all memory belonging to a generic object previously created by the FAPI.
		/// </summary>
		/// <param name="genericFapiObject">The object to release</param>
		/// <returns>Returns 0 if ok.</returns>
		public static int Free (object genericFapiObject)
		{
			// Disposable objects release themselves, and 0 is returned without any native call.
			if (genericFapiObject is IDisposable)
			{
				((IDisposable)genericFapiObject).Dispose();
				return 0;
			}
			else
			{
				// Any other object is first copied into a fresh unmanaged block, so FAPIFree
				// receives a pointer to that copy of its fields rather than to the managed object;
				// the copy's own block is released afterwards with FreeHGlobal. Marshal.SizeOf
				// throws if the object's type cannot be marshalled.
				IntPtr buf = MarshalToPointer (genericFapiObject);
				int ret = Fapi64.FAPIFree (buf);
				Marshal.FreeHGlobal (buf);
				return ret;
			}
		}

		/// <summary>
		/// Read version and build of the FAPI.
		/// </summary>
		/// <returns><c>0</c> if OK<br/>
		/// version is null on error</returns>
		public static int GetVersion (out FapiVersion version, out UInt32 fapiBuild)
		{
			// A fresh FapiVersion is handed to the native call, which fills it in place because
			// the parameter is In and Out.
			FapiVersion dummyFapiVersion = new FapiVersion ();
			UInt32 dummyFapiBuild = 0;

			int ret = Fapi64.FAPIGetVersion (dummyFapiVersion, ref dummyFapiBuild);
			version = ret != 0 ? null : dummyFapiVersion;
			// The build value is copied out even when the call fails, unlike version, which
			// becomes null on any nonzero code.
			fapiBuild = dummyFapiBuild;
			return ret;
		}

		/// <summary>
		/// Get the error message text of a FAPI error code.
		/// </summary>
		/// <param name="errorCode">errorCode The error code for which the error text is required</param>
		/// <param name="errorText">errorText The error text output</param>
		/// <returns>
		/// <c>0</c> if OK<br/>
		/// On error errorText = ""
		/// </returns>
		public static int GetErrorText (int errorCode, out string errorText)
		{
			// The buffer is released after reading on both the success and the error path, so no
			// unmanaged memory outlives the call.
			IntPtr buf = Marshal.AllocHGlobal (FapiErrorTextLength);
			int ret = Fapi64.FAPIGetErrorText (errorCode, buf);
			if (ret != 0) {
				errorText = "";
			}
			else {
				// PtrToStringAnsi reads up to the first null byte, so only the text the library
				// wrote before its terminator is returned.
				errorText = Marshal.PtrToStringAnsi (buf);
			}
			Marshal.FreeHGlobal (buf);
			return ret;
		}

		public static int GetRegistryPath (out string registryPath, int maxLength, FapiRegistryMode registryMode)
		{
			// maxLength is used both as the allocation size in bytes and as the length reported to
			// the library, so the two cannot disagree.
			IntPtr buf = Marshal.AllocHGlobal (maxLength);
			int ret = Fapi64.FAPIGetRegistryPath (buf, maxLength, registryMode);
			if (ret != 0) {
				registryPath = "";
			}
			else {
				registryPath = Marshal.PtrToStringAnsi (buf);
			}
			Marshal.FreeHGlobal (buf);
			return ret;
		}

		public static int SetRegistryPath (string registryPath, FapiRegistryMode registryMode)
		{
			return Fapi64.FAPISetRegistryPath(registryPath, registryMode);
		}

		public static int GetPreference (string registryPath, IntPtr valueBuffer, int valueBufferLength)
		{
			return Fapi64.FAPIGetPreference(registryPath, valueBuffer, valueBufferLength);
		}

		public static int SetPreference (string registryPath, object value)
		{
			// The value is copied into unmanaged memory of its marshalled size and the block is
			// freed straight after the call, so the pointer is valid only while FAPISetPreference
			// runs.
			IntPtr buf = MarshalToPointer (value);
			int ret = Fapi64.FAPISetPreference (registryPath, buf);
			Marshal.FreeHGlobal (buf);
			return ret;
		}

		public static int SetMatcherThresholds (FapiMatcherEngine matcherEngine, FapiMatcherThresholds matcherThresholds)
		{
			return Fapi64.FAPISetMatcherThresholds (matcherEngine, matcherThresholds);
		}

		public static int GetReferenceHeader (
			FapiReference reference,
			out FapiReferenceHeader header)
		{
			FapiReferenceHeader dummyHeader = new FapiReferenceHeader ();
			// Only the internal structure of the reference is passed; a null reference fails here
			// with a NullReferenceException rather than an argument check.
			int ret = Fapi64.FAPIGetReferenceHeader (
			                                         reference.internalReference,
			                                         dummyHeader);
			header = ret != 0 ? null : dummyHeader;
			return ret;
		}

		public static int AcquireArchiveEx (
			string archiveName,
			FapiOpenMode openMode,
			byte[] password,
			out FapiArchive archive)
		{
			FapiArchive dummyArchive = new FapiArchive ();

			int ret;

			// Only a non-null, non-empty password is marshalled; null or a zero-length array both
			// lead to the call with a null FapiPassword.
			if (password != null && password.Length > 0) {
				FapiPassword fapiPassword = new FapiPassword ();
				// The password bytes are copied into an unmanaged block, and FapiPassword carries
				// that block's pointer and its byte count to the library.
				IntPtr passwordBuf = Marshal.AllocHGlobal (password.Length);
				Marshal.Copy (password, 0, passwordBuf, password.Length);
				fapiPassword.length = password.Length;
				fapiPassword.pPwd = passwordBuf;

				ret = Fapi64.FAPIAcquireArchiveEx (
				                                   archiveName,
				                                   openMode,
				                                   fapiPassword,
				                                   dummyArchive);

				// The password block is freed right after the call, whether or not the archive was
				// opened.
				Marshal.FreeHGlobal (passwordBuf);
			}
			else {
				ret = Fapi64.FAPIAcquireArchiveEx (archiveName, openMode, null, dummyArchive);
			}

			archive = ret != 0 ? null : dummyArchive;
			return ret;
		}

		public static int ReleaseArchive (FapiArchive archive)
		{
			return FAPIReleaseArchive (archive);
		}

		public static int EnumUsers (FapiArchive archive, out FapiUserData[] users)
		{
			// Works in two passes: the first calls FAPIEnumUsers until it stops returning 0 to
			// count the users, the second restarts the iterator and fetches exactly that many
			// users into new objects.
			FapiUserData currentUser = new FapiUserData ();

			int ret = 0;
			int count = 0;
			IntPtr iterator = IntPtr.Zero;

			// Each 0 return counts one user. For an archive with three users the calls return 0,
			// 0, 0 and then a nonzero code, leaving count at 3.
			while (ret == 0) {
				ret = Fapi64.FAPIEnumUsers (archive, currentUser, ref iterator);
				count += ret != 0 ? 0 : 1;
			}

			// Only the specific code 711200 is accepted as the end of the first pass; any other
			// nonzero code is returned directly with users set to null.
			if (ret != 711200) {
				users = null;
				return ret;
			}

			// Resetting the iterator to IntPtr.Zero makes the second pass start again from the
			// first user.
			iterator = IntPtr.Zero;
			FapiUserData[] userArr = new FapiUserData[count];
			for (int i = 0; i < count; i++) {
				// A fresh FapiUserData is created for every slot so that each array element is a
				// distinct object filled by its own native call.
				FapiUserData userTmp = new FapiUserData ();
				ret = Fapi64.FAPIEnumUsers (archive, userTmp, ref iterator);
				// Any nonzero code during the second pass discards the partial array and returns
				// that code with users null.
				if (ret != 0) {
					users = null;
					return ret;
				}
				userArr[i] = userTmp;
			}
			users = userArr;
			// With at least one user this returns 0 from the last successful call; with an empty
			// archive the loop never runs, so users is an empty array and 711200 from the first
			// pass is returned.
			return ret;
		}

		public static int GetUserData (
			FapiArchive archive,
			string ID,
			out FapiUserData userData)
		{
			FapiUserData dummyUserData = new FapiUserData ();

			// IDs must be at most 8 characters; a null ID throws a NullReferenceException from the
			// Length check, while LiveVerifyEx and VerifyVersusBioDataEx let null through.
			if (ID.Length >= 9)
				throw new ArgumentOutOfRangeException ("ID");

			int ret = Fapi64.FAPIGetUserData (archive, ID, dummyUserData);
			userData = ret != 0 ? null : dummyUserData;
			return ret;
		}

		public static int ChangeUserData (FapiArchive archive, FapiUserData userData)
		{
			return Fapi64.FAPIChangeUserData (archive, userData);
		}

		public static int DeleteUser (FapiArchive archive, string ID)
		{
			if (ID.Length >= 9)
				throw new ArgumentOutOfRangeException ("ID");

			return Fapi64.FAPIDeleteUser (archive, ID);
		}

		public static int AddUser (FapiArchive archive, FapiReference reference, FapiUserData userData)
		{
			if (reference == null)
				throw new ArgumentNullException ();

			return Fapi64.FAPIAddUser (archive, reference.internalReference, userData);
		}

		public static int GetBioDataEx (
			FapiArchive archive,
			string ID,
			FapiBioDataType bioDataType,
			out FapiReference reference)
		{
			FapiReferenceInternal dummyReference = new FapiReferenceInternal ();
			// The ID is copied into an unmanaged ANSI string because the extern takes a raw
			// pointer; the block is freed right after the call.
			IntPtr IDBuf=Marshal.StringToHGlobalAnsi(ID);

			int ret = Fapi64.FAPIGetBioDataEx (
			                                   archive,
			                                   IDBuf,
			                                   IntPtr.Zero,
			                                   bioDataType,
			                                   dummyReference);
			                              
			Marshal.FreeHGlobal (IDBuf);
			// On success the filled internal structure is wrapped in a new FapiReference, which
			// becomes the managed owner returned to the caller.
			reference = ret != 0 ? null : new FapiReference (dummyReference);
			return ret;
		}

		public static int CaptureEx (
			FapiDevice device,
			FapiRawData rawData,
			FapiCaptureMode captureMode,
			int timeout,
			FapiUniversalCallback callback)
		{
			// The enum is cast to int to match the extern's declared parameter type; other
			// arguments are passed unchanged.
			int ret = Fapi64.FAPICaptureEx (
			                                device,
			                                rawData,
			                                (int)captureMode,
			                                timeout,
			                                callback);
			return ret;
		}

		public static int ProcessEx (
			FapiRawData rawData, 
			FapiBioDataType bioDataType, 
			out FapiReference reference)
		{
			// A new internal reference structure is filled by the native processing step and
			// wrapped only when the call succeeds.
			FapiReferenceInternal dummyReference = new FapiReferenceInternal ();

			int ret = Fapi64.FAPIProcessEx (
			                                rawData,
			                                bioDataType,
			                                dummyReference);
			reference = ret != 0 ? null : new FapiReference (dummyReference);
			return ret;
		}

		public static int RawData2BMP (string filename, FapiRawData rawData)
		{
			return Fapi64.FAPIRawData2BMP (filename, rawData);
		}

		public static int BMP2RawData (string filename, out FapiRawData rawData)
		{
			FapiRawData dummyRawData = new FapiRawData ();

			// The raw data object is filled by the library from the file and handed out only on a
			// 0 return.
			int ret = Fapi64.FAPIBMP2RawData (filename, dummyRawData);
			rawData = ret != 0 ? null : dummyRawData;
			return ret;
		}

		public static int GetDIB (	FapiRawData rawData, 
									ref System.Drawing.Bitmap bitmap)
		{
			// pPicture receives a library-owned pointer, and resX and resY receive the image size
			// in pixels.
			System.IntPtr pPicture = new IntPtr();
			int resX = 0, resY = 0;

			// Picture type 0 and a null second raw-data argument are passed; on a nonzero return
			// the bitmap is left as it was.
			int ret = FAPIGetDIB (rawData, null, 0, ref resX, ref resY, ref pPicture);

			if (ret != 0)
				return ret;

			// The row width is rounded up to the next multiple of 4. For resX 250 the loop stops
			// at 252, and rowOffset is (4 - 250 % 4) % 4 = 2; for resX 256 both give 256 and 0.
			int width = resX;

			while (width%4 != 0)
				width++;

			int rowOffset = ((4-resX%4)%4);

			// Copying width*resY bytes reads the native picture as resY rows of one byte per
			// pixel, each already padded to width bytes.
			byte[] pixelArray = new byte[width*resY];

			Marshal.Copy (pPicture, pixelArray, 0, pixelArray.Length);
			// The library's buffer is released as soon as its bytes are in the managed array; only
			// the managed copy is used afterwards.
			FAPIFree (pPicture);

			// Passing rowOffset makes ByteArrayToBitmap use a stride of resX + rowOffset, which
			// equals the padded width computed above.
			ByteArrayToBitmap (pixelArray, resX, resY, rowOffset, ref bitmap);

			return ret;
		}

		public static int GetPixel (FapiRawData rawData, 
									ref System.Drawing.Bitmap bitmap)
		{
			int width = 0, height = 0;
			IntPtr pPixel = new IntPtr();

			// Unlike FAPIGetDIB, this returns tightly packed rows with no padding, so the pixels
			// are repacked below before building the bitmap.
			int ret = FAPIGetPixel (rawData, ref width, ref height, ref pPixel);

			if (ret != 0)
				return ret;

			// One byte per pixel is assumed, so the copy length is width*height bytes.
			byte[] pixelArray = new byte[width*height];

			Marshal.Copy (pPixel, pixelArray, 0, pixelArray.Length);
			FAPIFree (pPixel);

			// Each row is padded to a multiple of 4 bytes; for width 250 realWidth is 250 + (4 -
			// 2) % 4 = 252, and for width 256 it stays 256.
			int realWidth = width+((4-width%4)%4);
			byte[] bitmapArray=new byte[realWidth*height];

			// Each packed row of width bytes is copied to the start of its padded row at
			// i*realWidth, leaving the padding bytes at their default of zero.
			for (int i=0; i<height; i++)
				Array.Copy (pixelArray, i*width, bitmapArray, i*realWidth, width);

			// The padding per row, realWidth - width, is passed as rowOffset so the bitmap stride
			// matches the padded rows.
			ByteArrayToBitmap (bitmapArray, width, height, realWidth-width, ref bitmap);

			return ret;
		}
		
		public static int GetResizedImagePixel (FapiRawData rawData, 
		                                        int width, 
		                                        int height, 
		                                        ref System.Drawing.Bitmap bitmap)
		{
			IntPtr pPixel = new IntPtr();

			// The library scales the image to the requested width and height and returns a
			// library-owned pixel pointer.
			int ret=FAPIGetResizedImagePixel (rawData, width, height, ref pPixel);

			if (ret != 0) {
				return ret;
			}

			// The copy is sized from the caller's width and height, assuming one byte per pixel in
			// packed rows.
			byte[] pixelArray=new byte[width * height];

			Marshal.Copy (pPixel, pixelArray, 0, pixelArray.Length);
			FAPIFree (pPixel);

			// Same row padding as GetPixel: for width 101 realWidth is 101 + (4 - 1) % 4 = 104.
			int realWidth = width + ((4 - width % 4) % 4);
			byte[] bitmapArray = new byte[realWidth * height];

			for (int i = 0; i < height; i++) {
				Array.Copy (pixelArray, i * width, bitmapArray, i * realWidth, width);
			}

			ByteArrayToBitmap (bitmapArray, width, height, realWidth - width, ref bitmap);

			return ret;
		}
		
		public static int GetImageDataHandle (out FapiRawData rawData)
		{
			FapiRawData dummyRawData = new FapiRawData ();

			// A new raw data object is filled by the library and returned only on success,
			// otherwise null.
			int ret = FAPIGetImageDataHandle (dummyRawData);
			rawData = ret != 0 ? null : dummyRawData;
			return ret;
		}

		public static int LiveVerifyEx (
			FapiDevice device,
			FapiArchive archive,
			string ID,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out FapiResult result)
		{
			// A null ID is allowed through here; the length limit of 8 characters applies only
			// when an ID is given.
			if (ID != null && ID.Length >= 9)
				throw new ArgumentOutOfRangeException ("ID");

			// The out parameter must be assigned before it can be passed by reference, so it
			// starts as UNKNOWN until the library writes the real result.
			result = FapiResult.UNKNOWN;

			return Fapi64.FAPILiveVerifyEx (
			                                device,
			                                archive,
			                                ID,
			                                timeout,
			                                callback,
			                                matcherEngine,
			                                securityLevel,
			                                ref result);
		}

		public static int LiveIdentifyEx (
			FapiDevice device,
			FapiArchive archive,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out string ID,
			out FapiResult result)
		{
			// The 9-byte buffer fits the up-to-8-character IDs the other methods enforce plus a
			// terminating null.
			IntPtr userBuffer = Marshal.AllocHGlobal (9);
			result = FapiResult.UNKNOWN;

			int ret = Fapi64.FAPILiveIdentifyEx (
			                                     device,
			                                     archive,
			                                     timeout,
			                                     callback,
			                                     matcherEngine,
			                                     securityLevel,
			                                     userBuffer,
			                                     ref result);

			// The ID is read back only when the call returned 0 and the result's numeric value is
			// 0; otherwise an empty string is returned. The buffer is freed on every path.
			ID = ret == 0 && (int)result == 0 ? Marshal.PtrToStringAnsi (userBuffer) : "";
			Marshal.FreeHGlobal (userBuffer);

			return ret;
		}

		public static int IdentifyVersusBioData (
			FapiArchive archive,
			FapiReference reference,
			out string ID,
			out FapiResult result,
			out int score)
		{
			if (reference == null)
				throw new ArgumentNullException ();

			result = FapiResult.UNKNOWN;
			// Score starts at -1 so a caller can tell it was not written if the library leaves it
			// untouched.
			score = -1;

			// Same 9-byte ID buffer as in LiveIdentifyEx, freed after the ID has been read.
			IntPtr userBuffer = Marshal.AllocHGlobal (9);

			int ret = Fapi64.FAPIIdentifyVersusBioData (
			                                            archive,
			                                            reference.internalReference,
			                                            userBuffer,
			                                            ref result,
			                                            ref score);

			// As in LiveIdentifyEx, the ID is taken only when both the return code and the result
			// are 0, else an empty string.
			ID = ret == 0 && (int)result == 0 ? Marshal.PtrToStringAnsi (userBuffer) : "";
			Marshal.FreeHGlobal (userBuffer);

			return ret;
		}

		public static int VerifyVersusBioDataEx (
			FapiArchive archive,
			FapiReference reference,
			string ID,
			out FapiResult result,
			out int score)
		{
			// The ID check runs before the null reference check, so an over-long ID throws
			// ArgumentOutOfRangeException even when reference is also null.
			if (ID != null && ID.Length >= 9)
				throw new ArgumentOutOfRangeException ("ID");

			if (reference == null)
				throw new ArgumentNullException ();

			result = FapiResult.UNKNOWN;
			score = -1;

			return Fapi64.FAPIVerifyVersusBioDataEx (
			                                         archive,
			                                         reference.internalReference,
			                                         ID,
			                                         ref result,
			                                         ref score);
		}

		public static int LiveVersusBioData (
			FapiDevice device,
			FapiReference[] references,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out FapiResult result,
			out int score,
			out int matchIndex)
		{
			// All outputs are preset to defaults because out parameters must be assigned before
			// being passed by reference to the native call.
			result = FapiResult.UNKNOWN;
			score = 0;
			matchIndex = 0;

			int iniArraySize = references.Length;

			IntPtr[] intRef = new IntPtr[iniArraySize];

			// Each non-null reference is copied into its own unmanaged block, while null entries
			// become IntPtr.Zero, keeping indices aligned with the references array.
			for (int i = 0; i < iniArraySize; i++)
				intRef[i] = references[i] == null ? IntPtr.Zero : MarshalToPointer (references[i].internalReference);


			int ret = Fapi64.FAPILiveVersusBioData (
			                                        device,
			                                        intRef,
			                                        iniArraySize,
			                                        timeout,
			                                        callback,
			                                        matcherEngine,
			                                        securityLevel,
			                                        ref result,
			                                        ref score,
			                                        ref matchIndex);

			// The bounds check ignores match indices the array cannot hold; with three references
			// an index of -1 or 3 skips the readback.
			if (ret == 0 && (int)result == 0 && matchIndex >= 0 && matchIndex < references.Length) {
				// The unmanaged copy at the matched index is read back to see whether the library
				// changed it during matching.
				FapiReferenceInternal matchedReference =
					(FapiReferenceInternal)MarshalToStruct (intRef[matchIndex], typeof (FapiReferenceInternal));

				// If the data pointer in the copy differs from the managed one, the old
				// FapiReference is disposed and replaced by one wrapping the updated structure, so
				// the caller's array entry reflects the native copy.
				if (references[matchIndex].internalReference.dpReference != matchedReference.dpReference) {
					references[matchIndex].Dispose ();
					references[matchIndex] = new FapiReference (matchedReference);
				}
			}

			// Every block is freed only after the readback, so the copies remain valid for the
			// whole native call and the matched-index read.
			for (int i = 0; i < iniArraySize; i++)
				Marshal.FreeHGlobal (intRef[i]);

			return ret;
		}

		public static int BioDataVersusBioDataEx (
			FapiReference request,
			FapiReference[] references,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			ref FapiResult result,
			ref int score,
			ref int matchIndex)
		{
			// Unlike LiveVersusBioData, result, score and matchIndex are ref parameters, so the
			// caller's initial values are what the library receives.
			if (request == null)
				throw new ArgumentNullException ();

			int iniArraySize = references.Length;

			IntPtr[] intRef = new IntPtr[iniArraySize];

			// References are copied into unmanaged blocks exactly as in LiveVersusBioData, with
			// IntPtr.Zero for null entries.
			for (int i = 0; i < iniArraySize; i++)
				intRef[i] = references[i] == null ? IntPtr.Zero : MarshalToPointer (references[i].internalReference);



			int ret = Fapi64.FAPIBioDataVersusBioDataEx (
			                                             request.internalReference,
			                                             intRef,
			                                             iniArraySize,
			                                             matcherEngine,
			                                             securityLevel,
			                                             ref result,
			                                             ref score,
			                                             ref matchIndex);

			// Same readback as LiveVersusBioData: a matched reference whose data pointer changed
			// is disposed and replaced in the caller's array.
			if (ret == 0 && (int)result == 0 && matchIndex >= 0 && matchIndex < references.Length) {
				FapiReferenceInternal matchedReference =
					(FapiReferenceInternal)MarshalToStruct (intRef[matchIndex], typeof (FapiReferenceInternal));

				if (references[matchIndex].internalReference.dpReference != matchedReference.dpReference) {
					references[matchIndex].Dispose ();
					references[matchIndex] = new FapiReference (matchedReference);
				}
			}

			// The reference copies are freed only after the matched one has been read back.
			for (int i = 0; i < iniArraySize; i++)
				Marshal.FreeHGlobal (intRef[i]);

			return ret;
		}

		public static int EnrollmentEx (
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiArchive archive,
			FapiUserData userData,
			int timeout,
			FapiUniversalCallback callback)
		{
			// A direct pass-through; the userData object is marked In and Out, so values the
			// library writes into it appear in the caller's instance.
			return Fapi64.FAPIEnrollmentEx (
			                                device,
			                                captureMode,
			                                archive,
			                                userData,
			                                timeout,
			                                callback);
		}

		public static int UpdateEnrollmentEx (
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiArchive archive,
			int timeout,
			FapiUserData userData,
			FapiUniversalCallback callback)
		{
			// Arguments are forwarded in the extern's order, with timeout ahead of userData.
			return Fapi64.FAPIUpdateEnrollmentEx (device, captureMode, archive, timeout, userData, callback);
		}

		public static int OfflineEnrollment (
			FapiArchive archive,
			FapiUserData userData,
			FapiRequestImageCallback callback)
		{
			// The request-image callback is passed directly; the delegate only has to stay
			// reachable while this call is running.
			return Fapi64.FAPIOfflineEnrollment (archive, userData, callback);
		}

		public static int MakeReferenceEx (
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			out FapiReference reference)
		{
			// A fresh internal reference is filled by the capture-and-process call and wrapped in
			// a FapiReference only on success.
			FapiReferenceInternal dummyReference = new FapiReferenceInternal ();

			int ret = Fapi64.FAPIMakeReferenceEx (
			                                      device,
			                                      captureMode,
			                                      bioDataType,
			                                      timeout,
			                                      callback,
			                                      dummyReference);

			reference = ret != 0 ? null : new FapiReference (dummyReference);
			return ret;
		}

		public static int UpdateReferenceEx (
			FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			FapiReference oldReference,
			out FapiReference newReference)
		{
			// The old reference is checked before any native call, because its internal structure
			// is dereferenced in the argument list.
			if (oldReference == null)
				throw new ArgumentNullException ();

			FapiReferenceInternal dummyReference = new FapiReferenceInternal ();

			int ret = Fapi64.FAPIUpdateReferenceEx (
			                                        device,
			                                        captureMode,
			                                        bioDataType,
			                                        timeout,
			                                        callback,
			                                        oldReference.internalReference,
			                                        dummyReference);

			// On failure newReference is null and oldReference remains untouched by this wrapper.
			newReference = ret != 0 ? null : new FapiReference (dummyReference);
			return ret;
		}

		public static int AcquireDeviceEx (
			uint deviceID,
			out FapiDevice device)
		{
			// The out parameter itself holds the new device while the library fills it, and is
			// replaced by null on a nonzero code.
			device = new FapiDevice ();
			int ret = FAPIAcquireDeviceEx (deviceID, device);
			device = ret != 0 ? null : device;
			return ret;
		}

		public static int ReleaseDevice (FapiDevice device)
		{
			return FAPIReleaseDevice (device);
		}

		public static int GetDeviceInfo (FapiDevice device,
			out FapiDeviceDescriptor deviceDescriptor,
			out FapiUsbDeviceDescriptor usbDeviceDescriptor)
		{
			// The USB descriptor is copied into unmanaged memory and its address placed in
			// pDeviceDescriptor, so the library writes the nested descriptor into that block.
			FapiUsbDeviceDescriptor dummyUsbDeviceDescriptor = new FapiUsbDeviceDescriptor ();
			IntPtr buffer = MarshalToPointer (dummyUsbDeviceDescriptor);

			FapiDeviceDescriptor dummyDeviceDescriptor = new FapiDeviceDescriptor ();
			dummyDeviceDescriptor.pDeviceDescriptor = buffer;

			int ret = FAPIGetDeviceInfo (device, dummyDeviceDescriptor);

			if (ret != 0) {
				deviceDescriptor = null;
				usbDeviceDescriptor = null;
			}
			else {
				deviceDescriptor = dummyDeviceDescriptor;
				// On success the nested descriptor is read back from the block into a new managed
				// object before the block is freed; callers should use this copy rather than
				// following pDeviceDescriptor.
				usbDeviceDescriptor = MarshalToStruct (buffer, typeof (FapiUsbDeviceDescriptor)) as
				FapiUsbDeviceDescriptor;
			}

			// The block is freed on both paths, after any readback has happened.
			Marshal.FreeHGlobal (buffer);

			return ret;
		}


		public static int EnumDevices (ref IntPtr iterator, out UInt32 deviceID,
			out FapiUsbDeviceDescriptor usbDeviceDescriptor)
		{
			// deviceID is set first because it is an out parameter passed on by reference; a fresh
			// descriptor is filled on every call.
			deviceID = 0;
			FapiUsbDeviceDescriptor dummyUsbDeviceDescriptor = new FapiUsbDeviceDescriptor ();

			int ret = FAPIEnumDevices (ref iterator, ref deviceID, dummyUsbDeviceDescriptor);
			if (ret != 0) {
				usbDeviceDescriptor = null;
			}
			else {
				usbDeviceDescriptor = dummyUsbDeviceDescriptor;
			}

			return ret;
		}
		#endregion

		#region Functions of the Online-Identification Option

		/// <summary>
			/// Create an online archive in which the data of several biometric references is stored
			/// for comparison with a request reference.
			/// </summary>
		/// <param name="onlineArchive">Newly created online archive, null on error.</param>
		/// <param name="references">The biometric references to be stored.</param>
		/// <returns> <c>0</c>	if OK</returns>
		public static int CreateOnlineArchive (
			out FapiOnlineArchive onlineArchive,
			FapiReference[] references)
		{
			FapiOnlineArchive dummyFapiOnlineArchive = new FapiOnlineArchive ();

			// Count is the length of the references array, including any null entries, which are
			// sent to the library as zero pointers.
			dummyFapiOnlineArchive.Count = references.Length;

			// The internal archive object is created here and filled by FAPICreateOnlineArchive
			// through its In and Out marshalling.
			dummyFapiOnlineArchive.archive = new FapiOnlineArchiveInternal ();

			int nrOfReferences = references.Length;

			IntPtr[] intRef = new IntPtr[nrOfReferences];
			// Each reference is copied into an unmanaged block; null entries become IntPtr.Zero so
			// indices match positions in the references array.
			for (int i = 0; i < nrOfReferences; i++)
				intRef[i] = references[i] == null ? IntPtr.Zero : MarshalToPointer (references[i].internalReference);

			int result = Fapi64.FAPICreateOnlineArchive (dummyFapiOnlineArchive.archive, intRef, nrOfReferences);

			// The archive object is handed out only on a 0 return; on failure onlineArchive is
			// null.
			onlineArchive = result != 0 ? null : dummyFapiOnlineArchive;

			// The copies exist only for the duration of the create call and are freed whatever its
			// result.
			for (int i = 0; i < nrOfReferences; i++)
				Marshal.FreeHGlobal (intRef[i]); // Free the references

			return result;
		}

		/// <summary>
			/// Compares a biometric reference with the references of an online archive whose indices
			/// are listed in matchOrderArray and returns the result and score of each comparison.
			/// </summary>
		/// <param name="requestReference">The reference to be compared.</param>
		/// <param name="onlineArchive">An archive containing the references.</param>
		/// <param name="matchOrderArray">Indices of the references in onlineArchive to be compared with requestReference.
		/// Must not be null; use the other overload to compare with all references.</param>
		/// <param name="matcherEngine">The matcher version which should be used</param>
		/// <param name="securityLevel">The security level to be used for the comparison.</param>
		/// <param name="results">Array with match results. Has the same length as matchOrderArray; null on error</param>
		/// <param name="scores">Array with individual scores. Has the same length as matchOrderArray; null on error</param>
		/// <returns>
		/// <c>0</c>	if OK<br/>
		/// </returns>
		public static int OnlineArchiveMultiMatch (FapiReference requestReference,
		                                           FapiOnlineArchive onlineArchive,
		                                           int[] matchOrderArray,
		                                           FapiMatcherEngine matcherEngine,
		                                           FapiSecurityLevel securityLevel,
		                                           out FapiResult[] results,
		                                           out int[] scores)
		{
			// The order array is required here; for matchOrderArray [4, 0, 7] three results and
			// three scores are allocated, one per listed index.
			if (matchOrderArray == null)
				throw new ArgumentNullException ("matchOrderArray", "Use other overload in case of no priorization.");

			if (requestReference == null)
				throw new ArgumentNullException ();

			int arraySize = matchOrderArray.Length;
			results = new FapiResult[arraySize];
			scores = new int[arraySize];

			// onlineArchive is dereferenced without a check, so a null archive raises a
			// NullReferenceException here.
			int resultTmp = FAPIOnlineArchiveMultiMatch (requestReference.internalReference, onlineArchive.archive, matchOrderArray, arraySize, matcherEngine,
				securityLevel, results, scores);

			// On a nonzero code both output arrays are discarded and set to null.
			if (resultTmp != 0) {
				results = null;
				scores = null;
			}

			return resultTmp;
		}

		public static int OnlineArchiveMultiMatch (FapiReference requestReference,
		                                           FapiOnlineArchive onlineArchive,
		                                           int onlineArchiveSize,
		                                           FapiMatcherEngine matcherEngine,
		                                           FapiSecurityLevel securityLevel,
		                                           out FapiResult[] results,
		                                           out int[] scores)
		{
			if (requestReference == null)
				throw new ArgumentNullException ();

			// Without an order array, the output arrays are sized from the caller's
			// onlineArchiveSize, and a null order with size 0 is passed to the library.
			int arraySize = onlineArchiveSize;
			results = new FapiResult[arraySize];
			scores = new int[arraySize];

			int resultTmp = FAPIOnlineArchiveMultiMatch (requestReference.internalReference, onlineArchive.archive, null, 0, matcherEngine, securityLevel, results, scores);

			if (resultTmp != 0) {
				results = null;
				scores = null;
			}

			return resultTmp;
		}

		/// <summary>
			/// Compares a biometric reference with the references of an online archive.
		/// </summary>
		/// <param name="requestReference">The reference to be compared.</param>
		/// <param name="onlineArchive">An archive containing the references.</param>
		/// <param name="matchOrderArray">Indices of the references in onlineArchive to be compared with requestReference.
		/// To include all references in the comparison set matchOrderArray to null.</param>
		/// <param name="matcherEngine">The matcher version which should be used</param>
		/// <param name="securityLevel">The security level to be used for the comparison.</param>
		/// <param name="result">The match result.</param>
		/// <param name="score">The match score.</param>
		/// <param name="matchIndex">Index of the matching reference in the onlineArchive.</param>
		/// <returns>
		/// <c>0</c>	if OK<br/>
		/// </returns>
		public static int OnlineArchiveMatch (
			FapiReference requestReference,
			FapiOnlineArchive onlineArchive,
			int[] matchOrderArray,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out FapiResult result,
			out int score,
			out int matchIndex)
		{
			if (requestReference == null)
				throw new ArgumentNullException ();

			// Outputs are preset to UNKNOWN, -1 and -1 so that values the library does not write
			// keep these markers.
			result = FapiResult.UNKNOWN;
			score = -1;
			matchIndex = -1;
			int arraySize;

			// A null order array is passed on as null with size 0, otherwise its length is passed
			// as the size.
			if (matchOrderArray == null) {
				arraySize = 0;
			} else {
				arraySize = matchOrderArray.Length;
			}

			return FAPIOnlineArchiveMatch (requestReference.internalReference, onlineArchive.archive, matchOrderArray, arraySize, matcherEngine, securityLevel, ref result, ref score, ref matchIndex);
		}

		/// <summary>
			/// Marshals a .NET structure to unmanaged memory allocated for it.
		/// </summary>
		/// <param name="data">A .NET structure to be marshalled</param>
		/// <returns>
		/// The pointer to the unmanaged copy; it must be released with Marshal.FreeHGlobal
		/// </returns>
		internal static IntPtr MarshalToPointer (Object data)
		{
			// Allocates exactly the marshalled size of the object and copies its fields in;
			// fDeleteOld is false because a newly allocated block holds no earlier structure to
			// clean up. The caller owns the block and frees it with Marshal.FreeHGlobal.
			IntPtr buf = Marshal.AllocHGlobal (Marshal.SizeOf (data));
			Marshal.StructureToPtr (data, buf, false);
			return buf;
		}

		internal static Object MarshalToStruct (IntPtr buf, Type t)
		{
			// Creates a new managed object of type t from the bytes at buf; the unmanaged block
			// stays allocated and is still the caller's to free.
			return Marshal.PtrToStructure (buf, t);
		}

		internal static void
		ByteArrayToBitmap (byte[] pixelArray, int width, int height, int rowOffset, ref System.Drawing.Bitmap bitmap)
		{
			// The passed bitmap is reused only if it already matches the size and the 8-bit
			// indexed format; otherwise a new one with a greyscale palette replaces it through the
			// ref parameter.
			if (bitmap == null ||
			    bitmap.Width != width ||
			    bitmap.Height != height ||
			    bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) {
				bitmap = new System.Drawing.Bitmap (width, height,
				                                    System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

				//greyscale palette
				System.Drawing.Imaging.ColorPalette pal = bitmap.Palette;
				// Each palette index i maps to the grey colour (i, i, i), so a pixel byte's value
				// is its brightness, from 0 black to 255 white.
				for (int i = 0; i < pal.Entries.Length; i++) {
					pal.Entries[i] = System.Drawing.Color.FromArgb (255, i, i, i);
				}
				bitmap.Palette = pal;
			}

			// For callers in this class, width + rowOffset is the width rounded up to a multiple
			// of 4, e.g. 250 + 2 = 252.
			int stride = width + rowOffset;

			System.Drawing.Imaging.BitmapData bmpData =
				bitmap.LockBits (new System.Drawing.Rectangle (0, 0, bitmap.Width, bitmap.Height),
				                 System.Drawing.Imaging.ImageLockMode.WriteOnly,
				                 System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

			// The whole array is copied in one block starting at Scan0. This lays rows out
			// correctly because GDI+ pads each 8-bit row to a multiple of 4 bytes, which matches
			// the stride the callers built, so pixelArray holds exactly stride times height bytes.
			Marshal.Copy (pixelArray, 0, bmpData.Scan0, pixelArray.Length);
			bmpData.Stride = stride;
			// Unlocking writes the copied pixels back into the bitmap; until this call the bitmap
			// stays locked.
			bitmap.UnlockBits (bmpData);
		}
		#endregion
	}
}
