using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Beldator.ElraTor
{

	/// <summary>
	///		ElraTor.Net Wrapper.
	/// 
	///		This is the ElraTor.Net wrapper class.
	/// 
	///		implemented Version: 0
	///		implemented Build:   1
	/// 
	///     Certain methods are performance critical. For more detailed info see
	///     ElraTor.Net programming guide.
	/// 
	///     If a critical error occurs due to an empty pointer or wrong signature of
	///     an referenced structure, the whole process will be aborted.
	///     Depending on the context sensitive environment used
	///     in client code, you might get global IO problems in subsequent calls.
	/// </summary>
	public class Fapi32
	{
		#region Constructors

		/// <summary>
		///		This class represents a pure static class library.
		/// </summary>
		public Fapi32()
		{
		}

		#endregion

		#region Constants

		/// <summary>
		///		Wrapper version.
		/// </summary>
		public const uint WrapperVersion = 0;

		/// <summary>
		///		Wrapper Build
		/// </summary>
		public const uint WrapperBuild = 1;

		/// <summary>
		///		Name of unmanaged FAPI DLL.
		/// </summary>
		public const string dllName = "fapi.dll";

		/// <summary>
		///		Length of FTAG.
		/// </summary>
		internal const int FapiTagLength = 11;

		/// <summary>
		///		Maximum length of error description text.
		/// </summary>
		internal const int FapiErrorTextLength = 256;
		#endregion

		#region Backend functions
		#region fapi_misc.h

		[DllImport(dllName, EntryPoint = "_FAPIFree@4", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIFree(IntPtr pGenericFapiObject);


		[DllImport(dllName, EntryPoint = "_FAPIGetVersion@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetVersion(
			[In, Out] FapiVersion version,
			ref uint build);


		[DllImport(dllName, EntryPoint = "_FAPIGetErrorText@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetErrorText(
			int errorCode,
			// The following parameter has to be pointer, because out-direction cannot be handled after function block.
			IntPtr pErrorText);


		[DllImport(dllName, EntryPoint = "_FAPIGetRegistryPath@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetRegistryPath(
			// The following parameter has to be pointer, because out-direction cannot be handled after function block.
			IntPtr	pathBuffer,
			int		pathBufferLength,
			FapiRegistryMode	registryMode);

		[DllImport(dllName, EntryPoint = "_FAPISetRegistryPath@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPISetRegistryPath(
			[In][MarshalAs(UnmanagedType.LPStr)] string registryPath,
			FapiRegistryMode registryMode);


		[DllImport(dllName, EntryPoint = "_FAPIGetPreference@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetPreference(
			[In][MarshalAs(UnmanagedType.LPStr)] string registryPath,
			// The following parameter has to be pointer, because out-direction cannot be handled after function block.
			IntPtr valueBuffer,
			int		valueBufferLength);


		[DllImport(dllName, EntryPoint = "_FAPISetPreference@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true,
			BestFitMapping = true, CharSet = CharSet.Ansi, SetLastError = false,
			ExactSpelling = true)]
		internal static extern int FAPISetPreference(
			[In][MarshalAs(UnmanagedType.LPStr)] string registryPath,
			IntPtr valueBuffer);


		[DllImport(dllName, EntryPoint = "_FAPISetMatcherThresholds@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true,
			BestFitMapping = true, CharSet = CharSet.Ansi, SetLastError = false,
			ExactSpelling = true)]
		internal static extern int FAPISetMatcherThresholds(
			FapiMatcherEngine matcherEngine,
			[In, Out] FapiMatcherThresholds matcherThresholds );


		[DllImport(dllName, EntryPoint = "_FAPIGetReferenceHeader@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true,
			BestFitMapping = true, CharSet = CharSet.Ansi, SetLastError = false,
			ExactSpelling = true)]
		internal static extern int FAPIGetReferenceHeader(
			[In] FapiReferenceInternal reference,
			[In, Out] FapiReferenceHeader header );

		#endregion
		#region fapi_archive_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIAcquireArchiveEx@16", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIAcquireArchiveEx(
			[In][MarshalAs(UnmanagedType.LPStr)] string archiveName,
			// Using FapiOpenMode native type here, as it results in warnings.
			FapiOpenMode openMode,
			// FapiPassword is not a classical struct, but points to a password buffer, 
			// and therefore cannot behandled as suggested without warnings.
			[In] FapiPassword fapiPassword,
			[In, Out] FapiArchive archive);


		[DllImport(dllName, EntryPoint = "_FAPIReleaseArchive@4", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIReleaseArchive([In, Out] FapiArchive archive);


		[DllImport(dllName, EntryPoint = "_FAPIEnumUsers@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIEnumUsers(
			[In] FapiArchive archive,
			[In, Out] FapiUserData userData,
			// This parameter is an iterator and therefore has to be a pointer.
			ref IntPtr enumUserIterator);


		[DllImport(dllName, EntryPoint = "_FAPIGetUserData@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetUserData(
			[In] FapiArchive archive,
			[In] string ID,
			[In, Out] FapiUserData userData);


		[DllImport(dllName, EntryPoint = "_FAPIChangeUserData@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIChangeUserData(
			[In] FapiArchive archive,
			[In, Out] FapiUserData userData);


		[DllImport(dllName, EntryPoint = "_FAPIDeleteUser@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIDeleteUser(
			[In] FapiArchive archive,
			[In] string ID);


		[DllImport(dllName, EntryPoint = "_FAPIAddUser@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIAddUser(
			[In] FapiArchive archive,
			[In] FapiReferenceInternal reference,
			[In, Out] FapiUserData userData);

		#endregion

		#region fapi_capture_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIGetBioDataEx@20", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetBioDataEx(
			[In] FapiArchive archive,
			IntPtr ID,
			IntPtr notUsed,
			FapiBioDataType bioDataType,
			[In, Out] FapiReferenceInternal reference);


		[DllImport(dllName, EntryPoint = "_FAPICaptureEx@20", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPICaptureEx(
			[In] FapiDevice device,
			[In, Out] FapiRawData rawData,
			// captureMode uses platform specific type.
			int captureMode,
			int timeout,
			FapiUniversalCallback callback);
		#endregion

		#region fapi_process_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIProcessEx@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIProcessEx(
			[In] FapiRawData rawData,
			FapiBioDataType bioDataType,
			[In, Out] FapiReferenceInternal reference);
		#endregion

		#region fapi_rawdata_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIRawData2BMP@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIRawData2BMP(
			[In][MarshalAs(UnmanagedType.LPStr)] string filename,
			[In] FapiRawData rawData);


		[DllImport(dllName, EntryPoint = "_FAPIBMP2RawData@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIBMP2RawData(
			// The "out" string will not be accepted as argument, therefore "in"-specification.
			[In][MarshalAs(UnmanagedType.LPStr)] string filename,
			[In, Out] FapiRawData rawData);


		/// <summary>
		/// This function converts fapidata to images. 
		/// The type of image is defined during FAPICapture. 
		/// If the API doesn't contain the requested image type, 
		/// this function will return an error. 
		/// Remember to free memory sharing of picture with FAPIFree().
		/// </summary>
		/// <param name="rawData">Pointer to Fapidata structure</param>
		/// <param name="bioDataDummy">Pointer to dummy fapidata zero length bio datum</param>
		/// <param name="pictureType">image type 0 = bmp</param>
		/// <param name="iResolutionX">x-resolution of picture </param>
		/// <param name="iResulutionY">y-resolution of picture </param>
		/// <param name="pPicture">Pointer to bitmap image in memory.</param>
		/// <returns>Function result code</returns>
		///
		[DllImport(dllName, EntryPoint = "_FAPIGetDIB@24", CallingConvention = CallingConvention.StdCall)]
		internal static extern int FAPIGetDIB(
			[In]FapiRawData rawData,
			[In]FapiRawData bioDataDummy,
			int pictureType, 
			ref int iResolutionX, ref int iResulutionY, 
			ref IntPtr pPicture);

		[DllImport(dllName, EntryPoint = "_FAPIGetPixel@16", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetPixel(
			[In] FapiRawData rawData,
			ref int width,
			ref int height,
			// This parameter has to be a pointer, because out-direction cannot be handled after function block.
			ref IntPtr pPixel);


		[DllImport(dllName, EntryPoint = "_FAPIGetResizedImagePixel@16", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetResizedImagePixel(
			[In] FapiRawData rawData,
			int width,
			int height,
			// This parameter has to be a pointer, because out-direction cannot be handled after function block.
			ref IntPtr pPixel);


		[DllImport(dllName, EntryPoint = "_FAPIGetImageDataHandle@4", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetImageDataHandle(
			[In, Out] FapiRawData rawData);
		#endregion

		#region fapi_recognize_internal.h

		[DllImport(dllName, EntryPoint = "_FAPILiveVerifyEx@32", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPILiveVerifyEx(
			[In] FapiDevice device,
			[In] FapiArchive archive,
			[In] string ID,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result);


		[DllImport(dllName, EntryPoint = "_FAPILiveIdentifyEx@32", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPILiveIdentifyEx(
			[In] FapiDevice device,
			[In] FapiArchive archive,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			// The following parameter has to be pointer, because out-direction cannot be handled after function block.
			IntPtr pID,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result);


		[DllImport(dllName, EntryPoint = "_FAPIIdentifyVersusBioData@20", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIIdentifyVersusBioData(
			[In] FapiArchive archive,
			[In] FapiReferenceInternal reference,
			// The following parameter has to be pointer, because out-direction cannot be handled after function block.
			IntPtr ID,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int score);


		[DllImport(dllName, EntryPoint = "_FAPIVerifyVersusBioDataEx@20", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIVerifyVersusBioDataEx(
			[In] FapiArchive archive,
			[In] FapiReferenceInternal reference,
			[In][MarshalAs(UnmanagedType.LPStr)] string ID,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int score);


		[DllImport(dllName, EntryPoint = "_FAPILiveVersusBioData@40", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPILiveVersusBioData(
			[In] FapiDevice device,
			[In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)] IntPtr[] ppReferences,
			int referenceCount,
			int timeout,
			FapiUniversalCallback callback,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int score,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int matchIndex);


		[DllImport(dllName, EntryPoint = "_FAPIBioDataVersusBioDataEx@32", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIBioDataVersusBioDataEx(
			[In] FapiReferenceInternal request,
			[In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)] IntPtr[] ppReferences,
			int referenceCount,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref FapiResult result,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int score,
			// The following parameter has to be ref, because out-direction cannot be handled after function block.
			ref int matchIndex);

		#endregion

		#region fapi_register_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIEnrollmentEx@24", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIEnrollmentEx(
			[In] FapiDevice device,
			FapiCaptureMode captureMode,
			[In] FapiArchive archive,
			[In, Out] FapiUserData userData,
			int timeout,
			FapiUniversalCallback callback);


		[DllImport(dllName, EntryPoint = "_FAPIUpdateEnrollmentEx@24", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIUpdateEnrollmentEx(
			[In] FapiDevice device,
			FapiCaptureMode captureMode,
			[In] FapiArchive archive,
			int timeout,
			[In] FapiUserData userData,
			FapiUniversalCallback callback);


		[DllImport(dllName, EntryPoint = "_FAPIOffLineEnrollment@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIOfflineEnrollment(
			[In] FapiArchive archive,
			[In, Out] FapiUserData userData,
			FapiRequestImageCallback callback);


		[DllImport(dllName, EntryPoint = "_FAPIMakeReferenceEx@24", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIMakeReferenceEx(
			[In] FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			[In, Out] FapiReferenceInternal reference);


		[DllImport(dllName, EntryPoint = "_FAPIUpdateReferenceEx@28", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIUpdateReferenceEx(
			[In] FapiDevice device,
			FapiCaptureMode captureMode,
			FapiBioDataType bioDataType,
			int timeout,
			FapiUniversalCallback callback,
			[In] FapiReferenceInternal oldReference,
			[In, Out] FapiReferenceInternal newReference);
		#endregion

		#region fapi_device_internal.h

		[DllImport(dllName, EntryPoint = "_FAPIAcquireDeviceEx@8", CallingConvention = CallingConvention.StdCall)]
		internal static extern int FAPIAcquireDeviceEx(UInt32 deviceID, [In, Out] FapiDevice device);

		[DllImport(dllName, EntryPoint = "_FAPIReleaseDevice@4", CallingConvention = CallingConvention.StdCall)]
		internal static extern int FAPIReleaseDevice([In] FapiDevice device);

		[DllImport(dllName, EntryPoint = "_FAPIGetDeviceInfo@8", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIGetDeviceInfo([In] FapiDevice device,
							  [In, Out] FapiDeviceDescriptor deviceDescriptor);

		[DllImport(dllName, EntryPoint = "_FAPIEnumDevices@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIEnumDevices(ref IntPtr iterator,
							ref UInt32 deviceID, [In, Out] FapiUsbDeviceDescriptor devicedescriptor);

		#endregion

		#region fapi_online_archive_internal

		[DllImport(dllName, EntryPoint = "_FAPICreateOnlineArchive@12", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPICreateOnlineArchive(
			[In, Out] FapiOnlineArchiveInternal onlineArchive,
			// This parameter refers to an array of references and therefore has to be an array of pointers.
			[In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)] IntPtr[] ppReferences,
			int referenceCount);


		[DllImport(dllName, EntryPoint = "_FAPIOnlineArchiveMatch@36", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIOnlineArchiveMatch(
			[In] FapiReferenceInternal requestReference,
			[In] FapiOnlineArchiveInternal onlineArchive,
			// Native array is used as in-parameter here.
			[In] int[] matchOrderArray,
			int matchOrderArraySize,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			// This parameter receives the result code. It is a pointer to the result.
			ref FapiResult result,
			// The score of the iris match result between 0 and 1000
			// where 1000 = iris match.
			ref int score,
			// This parameter receives the pointer to the matching BIO
			// template. It remains valid until another template is assigned
			// to the structure.
			ref int matchIndex);


		[DllImport(dllName, EntryPoint = "_FAPIOnlineArchiveMultiMatch@32", CallingConvention = CallingConvention.StdCall,
			ThrowOnUnmappableChar = true, BestFitMapping = true,
			CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
		internal static extern int FAPIOnlineArchiveMultiMatch(
			[In] FapiReferenceInternal requestReference,
			[In] FapiOnlineArchiveInternal onlineArchive,
			[In] int[] matchOrderArray,
			int matchOrderArraySize,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			[Out] FapiResult[] results,
			[Out] int[] scores);
		#endregion
		#endregion

		#region Wrapper functions
		#region fapi_misc.h

		/// <summary>
		///		This function frees memory objects returned by the API.
		/// 
		///		Use this function to free following objects only.
		/// </summary>
		/// <param name="genericFapiObject">Only FapiReferenceInternal or types inheriting from IDisposable are accepted!</param>
		/// <returns>Function result code</returns>
		public static int Free(Object genericFapiObject)
		{
			if (genericFapiObject is IDisposable)
			{
				// Call Dispose() for disposable elements.
				(genericFapiObject as IDisposable).Dispose();
				return FapiException.FAPI_OK;
			}
			else
			{
				// Otherwise create local unmanaged object and pass to native dispose function.
				IntPtr pFapiObject = MarshalToPointer(genericFapiObject);
				int retVal = FAPIFree(pFapiObject);

				// Free local unmanaged memory too.
				Marshal.FreeHGlobal(pFapiObject);
				return retVal;
			}
		}


		/// <summary>
		///		This function returns the FAPI software version.
		/// </summary>
		/// <param name="version">Returns the version, Protocol number is fixed USHORT value, nBuild is digit string of actual build.</param>
		/// <param name="fapiBuild">Returns the Actual Build value as obtained from the FAPI DLL.</param>
		/// <returns>Function result code</returns>
		public static int GetVersion(out FapiVersion version, out uint fapiBuild)
		{
			FapiVersion tempVersion = new FapiVersion();

			fapiBuild = 0;
			int retVal = FAPIGetVersion(tempVersion, ref fapiBuild);

			version = retVal != FapiException.FAPI_OK ? null : tempVersion;
			return retVal;
		}


		/// <summary>
		///		This function can be used to retrieve an description from
		///		the return code of a API command.
		/// </summary>
		/// <param name="errorCode">The API result code.</param>
		/// <param name="errorText">Error description text.</param>
		/// <returns>Function result code</returns>
		public static int GetErrorText(int errorCode, out String errorText)
		{
			IntPtr p = Marshal.AllocHGlobal(FapiErrorTextLength);
			int retVal = FAPIGetErrorText( errorCode, p );

			if (retVal != FapiException.FAPI_OK)
				errorText = "";
			else
				errorText = Marshal.PtrToStringAnsi(p);
			
			Marshal.FreeHGlobal(p);
			return retVal;
		}


		/// <summary>
		///		This function retrieves the registerpath of FAPI. The maximum length
		///		of the registerpath is 260 byte.
		/// </summary>
		/// <param name="registryPath">on return this contains the pathname</param>
		/// <param name="registryMode">R_PARAMETER: FAPI parameter path is returned.
		/// 						   R_ENGINE: FAPI engine parameter path is returned.</param>
		/// <returns>Function result code</returns>
		public static int GetRegistryPath(out String registryPath, int maxLength,
						 FapiRegistryMode registryMode)
		{
			IntPtr buf = Marshal.AllocHGlobal(maxLength);
			int retVal = FAPIGetRegistryPath(buf, maxLength, registryMode);

			if (retVal != FapiException.FAPI_OK)
				registryPath = "";
			else
				registryPath = Marshal.PtrToStringAnsi(buf);

			Marshal.FreeHGlobal(buf);
			return retVal;
		}


		/// <summary>
		///		This function sets the registerpath of the FAPI.
		/// </summary>
		/// <param name="registryPath">contains the new pathname</param>
		/// <param name="registryMode">R_PARAMETER: FAPI parameter path is returned.
		/// 						   R_ENGINE: FAPI engine parameter path is returned.</param>
		/// <returns>Function result code</returns>
		public static int SetRegistryPath(String registryPath,
						 FapiRegistryMode registryMode)
		{
			return FAPISetRegistryPath(registryPath, registryMode);
		}

		
		/// <summary>
		///		This function gets a preference (parameter-value) from specified path.
		/// </summary>
		/// <param name="registryPath">Name of the preference.</param>
		/// <param name="valueBuffer">Output Parameter value, type of  returning value depends on parameter itself.</param>
		/// <returns>Function result code</returns>
		/// 
		public static int GetPreference(String registryPath,
						IntPtr valueBuffer,
			            int	valueBufferLength)
		{
			return FAPIGetPreference(registryPath, valueBuffer, valueBufferLength);
		}


		/// <summary>
		///		This function sets a preference (parameter-value) at specified path.
		/// </summary>
		/// <param name="registryPath">Name of the preference.</param>
		/// <param name="value">This parameter must contain the new value, type of value passed depends on parameter itself.</param>
		/// <returns>Function result code</returns>
		public static int SetPreference(String registryPath,
						Object value)
		{
			// Create unmanaged arbitrary object through memory copy.
			IntPtr pTmp = MarshalToPointer(value);
			
			// Pass object buffer pointer to native function.
			int retVal = FAPISetPreference(registryPath, pTmp);

			// Free temporary buffer.
			Marshal.FreeHGlobal(pTmp);
			return retVal;
		}


		/// <summary>
		///		This function sets the decision functions (difference value) of the matcher engine which should
		///		be used during	identification or verification. The initial values are 503 for the internal secure  engine and 545 for the seacure  engine. 
		///		The evaluation is MATCH for identifications if the difference value is less equal DifferenceThreshold1 
		///		and no other difference value is smaller than DifferenceThreshold1 + DifferenceThreshold2. 
		/// </summary>
		/// <param name="matcherEngine"> MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG</param>
		/// <param name="matcherThresholds">Thesholds are collected and interpreted together.</param>
		/// <returns>Function result code</returns>
		public static int SetMatcherThresholds(FapiMatcherEngine matcherEngine, FapiMatcherThresholds  matcherThresholds )
		{
			return FAPISetMatcherThresholds(matcherEngine, matcherThresholds);
		}


		/// <summary>
		///		This function retrieves the header of IRIS reference
		/// </summary>
		/// <param name="reference">the BIO reference handle</param>
		/// <param name="FapiReferenceHeader">the returned reference header structure</param>
		/// <returns>Function result code</returns>
		public static int GetReferenceHeader( FapiReference  reference, out FapiReferenceHeader  header )
		{
			FapiReferenceHeader tempHeader = new FapiReferenceHeader();

			int retVal = FAPIGetReferenceHeader( reference.internalReference, tempHeader );

			header = retVal != FapiException.FAPI_OK ? null : tempHeader;
			return retVal;
		}
		#endregion

		#region fapi_archive_internal.h

		/// <summary>
		///		This function opens an archive from a local file.
		/// </summary>
		/// <param name="archiveName">Name of archive file.</param>
		/// <param name="openMode">specifies OM_CREATE or OM_READ_ONLY or OM_READ_WRITE.</param>
		/// <param name="password">Archive password, NULL if no password is needed.</param>
		/// <param name="archive">Pointer to opened archive handle.</param>
		/// <returns>Function result code</returns>
		public static int AcquireArchiveEx(String archiveName,
						   FapiOpenMode openMode, Byte[] password, out FapiArchive archive)
		{
			FapiArchive tempArchive = new FapiArchive();

			int retVal;
			if ((password != null) && (password.Length > 0))
			{
				// Create native memory structure to pass password to API function.
				// Pointer to unmanaged array of bytes has to be passed as parameter.

				FapiPassword fapiPassword = new FapiPassword();

				// Create native buffer pointing to password pass through the FapiPassword structure.
				IntPtr nativePassword = Marshal.AllocHGlobal(password.Length);
				Marshal.Copy(password, 0, nativePassword, password.Length);

				fapiPassword.length	= password.Length;
				fapiPassword.pPwd	= nativePassword;

				retVal = FAPIAcquireArchiveEx(archiveName, openMode, fapiPassword, tempArchive);

				// Free native password buffer. (All other cleanup procedures are handled by the framework.)
				Marshal.FreeHGlobal(nativePassword);
			}
			else
				retVal = FAPIAcquireArchiveEx(archiveName, openMode, null, tempArchive);

			archive = retVal != FapiException.FAPI_OK ? null : tempArchive;
			return retVal;
		}


		/// <summary>
		///		This function closes an archive file.
		/// </summary>
		/// <param name="archive">Pointer to opened archive handle.</param>
		/// <returns>Function result code</returns>
		public static int ReleaseArchive(FapiArchive archive)
		{
			return FAPIReleaseArchive(archive);
		}


		/// <summary>
		///		This function gets all user data stored in the archive.
		/// 
		///		It sequentially returns the user data until a nonzero return code occurs.
		/// 
		///		The return code when all user data is read is FAPI_E_ARCHIVE_NO_MORE_ENTRIES.
		/// </summary>
		/// <param name="archive">Pointer to opened archive handle.</param>
		/// <param name="FapiUserData">Pointer to result data.</param>
		/// <returns>Function result code</returns>
		public static int EnumUsers(FapiArchive archive, out FapiUserData[] users)
		{
			FapiUserData dummyUserData = new FapiUserData();

			int retVal = FapiException.FAPI_OK;
			int n = 0;

			// Create iterator which is not to use within the following function call.
			IntPtr enumUserIterator = IntPtr.Zero;

			// Count entries.
			while (retVal == FapiException.FAPI_OK)
			{
				retVal = FAPIEnumUsers(archive, dummyUserData, ref enumUserIterator);
				n += (retVal == FapiException.FAPI_OK) ? 1 : 0;
			}

			// FAPI_E_ARCHIVE_NO_MORE_ENTRIES
			if (retVal != 711200)
			{
				users = null;
				return retVal;
			}

			// Reset iterator before second access.
			enumUserIterator = IntPtr.Zero;

			// Instantiate return array.
			FapiUserData[] retUsers = new FapiUserData[n];

			for (int i = 0; i < n; i++)
			{
				// Get the next user.
				FapiUserData tempUserData = new FapiUserData();
				retVal = FAPIEnumUsers(archive, tempUserData, ref enumUserIterator);
				if (retVal != FapiException.FAPI_OK)
				{
					users = null;
					return retVal;
				}
				else
					retUsers[i] = tempUserData;
			}

			users = retUsers;
			return retVal;
		}


		/// <summary>
		///		This function gets the user data for a selected ID in the specified archive.
		/// </summary>
		/// <param name="archive">Archive.</param>
		/// <param name="ID">The user ID.</param>
		/// <param name="userData">User-id and matching id mapping.</param>
		/// <returns>Function result code</returns>
		public static int GetUserData(FapiArchive archive,
						String ID,
						out FapiUserData userData)
		{
			FapiUserData tempUserData = new FapiUserData();
			if (ID.Length >= 9)
				throw new ArgumentOutOfRangeException("ID");

			int retVal = FAPIGetUserData(archive, ID, tempUserData);

			userData = retVal != FapiException.FAPI_OK ? null : tempUserData;
			return retVal;
		}


		/// <summary>
		///		This function changes the user data.
		/// </summary>
		/// <param name="archive">Archive.</param>
		/// <param name="userData">User-id and matching id mapping.</param>
		/// <returns>Function result code</returns>
		public static int ChangeUserData(FapiArchive archive,
						FapiUserData userData)
		{
			return FAPIChangeUserData(archive, userData);
		}


		/// <summary>
		///		This function deletes a user with all his data.
		/// </summary>
		/// <param name="archive">Archive.</param>
		/// <param name="id">The user id.</param>
		/// <returns>Function result code</returns>
		public static int DeleteUser(FapiArchive archive, String ID)
		{
			if (ID.Length >= 9)
				throw new ArgumentOutOfRangeException("ID");

			return FAPIDeleteUser(archive, ID);
		}


		/// <summary>
		///		This function adds user data and reference.
		/// </summary>
		/// <param name="archive">Archive.</param>
		/// <param name="reference">Iris reference.</param>
		/// <param name="userData">User-id and matching id mapping.</param>
		/// <returns>Function result code</returns>
		public static int AddUser(FapiArchive archive,
						FapiReference reference,
						FapiUserData userData)
		{
			if (reference == null)
				throw new ArgumentNullException();

			return FAPIAddUser(archive, reference.internalReference, userData);
		}
		#endregion

		#region fapi_capture_internal.h

		/// <summary>
		///		This function returns an IRIS BIO reference stored in one archive.
		/// </summary>
		/// <param name="archive">Archive.</param>
		/// <param name="ID">Unique user ID.</param>
		/// <param name="bioDataType">bioDatatype defines the returned BIO data. 
		///		Use BIO_PROCESSED to retrieve the iris feature 
		///		reference to be used in the FAPIVerifyVersusBioData() 
		///		call. BIO_ENCRYPTED returns the encrypted BIO image.</param>
		/// <param name="reference">Mouth reference.</param>
		/// <returns>Function result code</returns>
		public static int GetBioDataEx(FapiArchive archive,
						String ID,
						FapiBioDataType bioDataType,
						out FapiReference reference)
		{
			// Marshal string structure.
			IntPtr ptrID = Marshal.StringToHGlobalAnsi(ID);
			
			//Call native function with preallocated local structure.
			FapiReferenceInternal tempReference = new FapiReferenceInternal();
			int retVal = FAPIGetBioDataEx(archive, ptrID, IntPtr.Zero, bioDataType, tempReference);

			// Free native structure.
			Marshal.FreeHGlobal(ptrID);

			reference = retVal != FapiException.FAPI_OK ? null : new FapiReference(tempReference);
			return retVal;
		}


		/// <summary>
		///		This function captures iris images.
		/// </summary>
		/// <param name="device">Device.</param>
		/// <param name="rawData">The returned rawdata.</param>
		/// <param name="captureMode">IMMEDIATE or AREA1 or AREA2.</param>
		/// <param name="timeout">Timeout time.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <returns>Function result code</returns>
		/// <remarks>
		///		Unmarshalling behaviour for rawData --
		///		
		///		Backend:	FAPICaptureEx
		///		Frontend:	FAPICaptureEx (Front-end function itself)
		///					FAPIProcessEx (Called on valid rawData)
		///		
		///		Problem:
		///		A NULL argument of rawData causes temporary rawData to be allocated
		///		inside the back-end function which has to be CoTask-deallocated
		///		by the Front-end. This is done through the FapiRawData type.
		///		This type defines the deconstructor to call a back-end-function to
		///		free temporary rawData.
		///		One possible workaround is to clean up the outgoing front-end value locally.
		/// </remarks>
		///
		/// <example>
		///		Example for calling this function (Visual Basic 6.0):
		///		rc = FAPICapture( FAPIPINHolder.FAPIHandle.handle, _
		///					   Rawdataset, CM_IMMEDIATE, _
		///					   TIMEOUT, FapiControlProxy)
		///		
		///		The callback function is the user function for updating some progress bar,
		///		which is called from the FAPI internally (here FapiControlProxy).
		///		An error code and state code of meaning MD_FINISHED ends the loop.
		///		The latest resultcode is returned by the FAPICpature.
		/// 
		///		wrapperVersion.prop.Callback = AddressOf FapiControl
		///		wrapperVersion.ResultCode = rc
		///		wrapperVersion.MessageType = MD_FINISHED
		///		Call wrapperVersion
		/// </example>
		public static int CaptureEx(FapiDevice device,
						FapiRawData rawData,
						FapiCaptureMode captureMode,
						int timeout, FapiUniversalCallback callback)
		{
			int retVal = FAPICaptureEx(device, rawData, (int)captureMode,
									   timeout, callback);

			return retVal;
		}
		#endregion

		#region fapi_process_internal.h

		/// <summary>
		///		This function extracts only the IRIS BIO reference 
		///		and its signature from BIO data. To store or transmit BIO
		///		reference use this function since the amount of data is 
		///		about 100 times lower compared to the BIO data image.
		/// </summary>
		/// <param name="rawData">Rawdata.</param>
		/// <param name="bioDataType">Biodatatype of processed data.</param>
		/// <param name="reference">Processed plain reference data.</param>
		/// <returns>Function result code</returns>
		public static int ProcessEx(FapiRawData rawData,
						FapiBioDataType bioDataType,
						out FapiReference reference)
		{
			FapiReferenceInternal tempReference = new FapiReferenceInternal();
			int retVal = FAPIProcessEx(rawData, bioDataType, tempReference);

			reference = retVal != FapiException.FAPI_OK ? null : new FapiReference(tempReference);
			return retVal;
		}
		#endregion

		#region fapi_rawdata_internal.h

		/// <summary>
		///		This function converts fapidata to images.
		///		The type of image is defined during FAPICapture.
		///		If the API doesn't contain the requested image type,
		///		this function will return an error.
		/// </summary>
		/// <param name="filename">Of the bmp file the image is written to.</param>
		/// <param name="rawData">Pointer to Fapidata structure.</param>
		/// <returns>Function result code</returns>
		public static int RawData2BMP(String filename,
			FapiRawData rawData)
		{
			return FAPIRawData2BMP(filename, rawData);
		}


		/// <summary>
		///		This function converts BMP image to fapidata.
		///		The type of image is defined during capture.
		///		If the API doesn't contain the requested image type,
		///		this function will return an error.
		/// </summary>
		/// <param name="filename">Image file containing image data to create rawdata from.</param>
		/// <param name="rawData">Pointer to image in memory.</param>
		/// <returns>Function result code</returns>
		///
		public static int BMP2RawData(String filename,
			out FapiRawData rawData)
		{
			FapiRawData tempRawData = new FapiRawData();
			int retVal = FAPIBMP2RawData(filename, tempRawData);

			rawData = retVal != FapiException.FAPI_OK ? null : tempRawData;
			return retVal;
		}


		/// <summary>
		///		This function converts fapidata to images.
		///		The type of image is defined during FAPICapture.
		///		If the API doesn't contain the requested image type,
		///		this function will return an error. 
		///		Remember to free memory sharing of picture with FAPIFree().
		/// 
		///		Executes buffer copy procedure.
		/// </summary>
		/// <param name="rawData">instance of class FapiRawData</param>
		/// <param name="bitmap">pointer to bitmap image in memory or NULL</param>
		/// <returns>Function result code</returns>
		///
		public static int GetDIB(FapiRawData rawData, ref Bitmap bitmap)
		{
			// Map buffer to temporary buffer object.
			IntPtr pBitmap = new IntPtr();
			int iResolutionX = 0;
			int iResulutionY = 0;
			int retVal = FAPIGetDIB(rawData, null, 0,
				ref iResolutionX, ref iResulutionY, ref pBitmap);
			if (retVal != FapiException.FAPI_OK)
				return retVal;

			// Determine length of each bitmap row (multiple of 4 bytes).
			int widthMult4 = iResolutionX;
			while (widthMult4 % 4 != 0) widthMult4++;

			// Determine length of row padding.
			int rowOffset = (4 - (iResolutionX % 4)) % 4;

			// Marshal returned array.
			byte[] dataArray = new byte[widthMult4 * iResulutionY];
			Marshal.Copy(pBitmap, dataArray, 0, dataArray.Length);
			FAPIFree(pBitmap);

			// Proceed bitmap copy procedure.
			ByteArrayToBitmap(dataArray, iResolutionX, iResulutionY, rowOffset, ref bitmap);
			return retVal;
		}


		/// <summary>
		///		This function returns a pointer to the stored iris image 
		///		within the BIO data. 
		///		The iris image is the processed image of the original image captured.
		///		Remember to free memory sharing of picture with
		///		FAPIFree() after using.
		/// 
		///		Executes buffer copy procedure.
		/// </summary>
		/// <param name="rawData">Iris rawdata</param>
		/// <param name="bitmap">Destination bitmap or NULL</param>
		/// <returns>Function result code</returns>
		public static int GetPixel(FapiRawData rawData,
			ref Bitmap bitmap)
		{
			// Pixel data directly passed to function, as it's size of 
			// pixelDataLength is retrieved from the passed structure.
			IntPtr pPixel = new IntPtr();
			int w = 0, h = 0;
			int retVal = FAPIGetPixel(rawData, ref w, ref h, ref pPixel);

			if (retVal != FapiException.FAPI_OK)
				return retVal;

			// Marshal returned pointer to pixel data.
			byte[] pixelArray = new byte[w * h];
			Marshal.Copy(pPixel, pixelArray, 0, pixelArray.Length);
			FAPIFree(pPixel);

			// Determine length of each bitmap row (multiple of 4 bytes).
			int widthMult4 = w + (4 - w % 4) % 4;

			// Copy each row into a buffer padded to the bitmap row length.
			byte[] paddedArray = new byte[widthMult4 * h];
			for (int row = 0; row < h; row++)
				Array.Copy(pixelArray, row * w, paddedArray, row * widthMult4, w);

			// Proceed bitmap copy procedure.
			ByteArrayToBitmap(paddedArray, w, h, widthMult4 - w, ref bitmap);
			return retVal;
		}


		/// <summary>
		///		This function returns a pointer to the resized and haar processed iris image 
		///		within the iris rawdata. 
		///		The iris image is the processed, resized and haar processed image 
		///		of the original image captured. It can be used to verify iris 
		///		with original bozorth3 matching-algorithm.
		///		Remember to free memory sharing of picture with FAPIFree() after using.
		///	
		///		This function valid only for processed iris rawdata.
		/// 
		///		Executes buffer copy procedure.
		/// </summary>
		/// <param name="rawData">Iris rawdata</param>
		/// <param name="width">width of resized image</param>
		/// <param name="height">height of resized image</param>
		/// <param name="bitmap">Destination bitmap or NULL</param>
		/// <returns>Function result code</returns>
		public static int GetResizedImagePixel(FapiRawData rawData,
			int width, int height,
			ref Bitmap bitmap)
		{
			// Pixel data directly passed to function, as it's size of 
			// pixelDataLength is retrieved from the passed structure.
			IntPtr pPixel = new IntPtr();
			int retVal = FAPIGetResizedImagePixel(rawData, width, height, ref pPixel);
			if (retVal != FapiException.FAPI_OK)
				return retVal;

			// Marshal returned pointer to pixel data.
			byte[] pixelArray = new byte[width * height];
			Marshal.Copy(pPixel, pixelArray, 0, pixelArray.Length);
			FAPIFree(pPixel);

			// Determine length of each bitmap row (multiple of 4 bytes).
			int widthMult4 = width + (4 - width % 4) % 4;

			// Copy each row into a buffer padded to the bitmap row length.
			byte[] paddedArray = new byte[widthMult4 * height];
			for (int row = 0; row < height; row++)
				Array.Copy(pixelArray, row * width, paddedArray, row * widthMult4, width);

			// Proceed bitmap copy procedure.
			ByteArrayToBitmap(paddedArray, width, height, widthMult4 - width, ref bitmap);
			return retVal;
		}


		/// <summary>
		///		This function returns a pointer to the stored original iris image 
		///		within the iris data structure.
		///		The iris image is the original UNPROCESSED image captured.
		///		Remember to free memory sharing of picture with
		///		FAPIFree() after using.
		/// </summary>
		/// <param name="rawData">Iris rawdata.</param>
		/// <returns>Function result code</returns>
		public static int GetImageDataHandle(out FapiRawData rawData)
		{
			FapiRawData tempRawData = new FapiRawData();
			int retVal = FAPIGetImageDataHandle(tempRawData);

			rawData = retVal != FapiException.FAPI_OK ? null : tempRawData;
			return retVal;
		}
		#endregion

		#region fapi_recognize_internal.h

		/// <summary>
		///		This function compares live captured IRIS data versus 
		///		a reference from the database referenced by an ID.
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="ID">User ID against which the current capture is 
		///		verified, maximum 8 characters or Null for one-to-many comparison.</param>
		/// <param name="timeout">Defines the time in milliseconds to capture IRIS 
		///		data where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG.</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="result">RESULT_MATCH if the current capture matches with the reference or 
		///		RESULT_NO_MATCH if it didn't match.</param>
		/// <returns>Function result code</returns>
		public static int LiveVerifyEx(FapiDevice device,
						FapiArchive archive,
						String ID,
						int timeout,
						FapiUniversalCallback callback,
						FapiMatcherEngine matcherEngine,
						FapiSecurityLevel securityLevel,
						out FapiResult result)		// result parameter
		{
			if (ID != null && ID.Length > 8)
				throw new ArgumentOutOfRangeException("ID");

			result = FapiResult.UNKNOWN;
			int retVal = FAPILiveVerifyEx(device, archive, ID, timeout, callback,
										  matcherEngine, securityLevel, ref result);
			return retVal;
		}


		/// <summary>
		///		This function compares live captured IRIS data 
		///		versus the archived references.
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="timeout">Defines the time in milliseconds to capture
		///		IRIS data where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG.</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="ID">User ID with the best matching score.</param>
		/// <param name="result">RESULT_MATCH if the current capture matches with 
		///		one of the archived references or RESULT_NO_MATCH if it didn't match with
		///		one of them.</param>
		/// <returns>Function result code</returns>
		public static int LiveIdentifyEx(FapiDevice device,
						FapiArchive archive,
						int timeout,
						FapiUniversalCallback callback,
						FapiMatcherEngine matcherEngine,
						FapiSecurityLevel securityLevel,
						out String ID,
						out FapiResult result)
		{
			// Allocate storage for returned ID.
			IntPtr pID = Marshal.AllocHGlobal(9);

			result = FapiResult.UNKNOWN;
			int retVal = FAPILiveIdentifyEx(device, archive, timeout, callback,
											matcherEngine, securityLevel, pID, ref result);
			if (retVal == FapiException.FAPI_OK && result == FapiResult.MATCH)
				ID = Marshal.PtrToStringAnsi(pID);
			else
				ID = "";

			Marshal.FreeHGlobal(pID);
			return retVal;
		}


		/// <summary>
		///		This function compares a given IRIS reference versus
		///		the references in the archive to identify the user.
		/// </summary>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="reference">The handle given by FAPIGetBioData.</param>
		/// <param name="ID">The user ID with the matching reference.</param>
		/// <param name="result">Result code.</param>
		/// <param name="score">Matching score of the biometric reference templates.</param>
		/// <returns>Function result code</returns>
		public static int IdentifyVersusBioData(FapiArchive archive,
						FapiReference reference,
						out String ID,
						out FapiResult result,
						out int score)
		{
			if (reference == null)
				throw new ArgumentNullException();

			// Allocate storage for returned ID.
			IntPtr pID = Marshal.AllocHGlobal(9);

			result = FapiResult.UNKNOWN;
			score = -1;
			int retVal = FAPIIdentifyVersusBioData(archive, reference.internalReference, 
										 pID, ref result, ref score);
			if (retVal == FapiException.FAPI_OK && result == FapiResult.MATCH)
				ID = Marshal.PtrToStringAnsi(pID);
			else
				ID = "";

			// Free local temporary memory.
			Marshal.FreeHGlobal(pID);
			return retVal;
		}


		/// <summary>
		///		This function compares an IRIS reference versus
		///		an archived reference.
		/// </summary>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="reference">The handle given by FAPIGetBioData.</param>
		/// <param name="ID">User ID to verify against, maximum 8 characters or Null for one-to-many comparison.</param>
		/// <param name="result">Result code.</param>
		/// <param name="score">Matching score of the biometric reference templates.</param>
		/// <returns>Function result code</returns>
		public static int VerifyVersusBioDataEx(FapiArchive archive,
						FapiReference reference,
						String ID,
						out FapiResult result,
						out int score)
		{
			if (ID != null && ID.Length > 8)
				throw new ArgumentOutOfRangeException("ID");

			if (reference == null)
				throw new ArgumentNullException();

			result = FapiResult.UNKNOWN;
			score = -1;
			int retVal = FAPIVerifyVersusBioDataEx(archive, reference.internalReference, 
										 ID, ref result, ref score);
			return retVal;
		}

		
		/// <summary>
		///		This function compares live captured IRIS data versus a reference array.
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="references">Array of references.</param>
		/// <param name="timeout">timeout Defines the time in milliseconds to capture IRIS 
		///		data where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG.</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="result">RESULT_MATCH if the current capture matches with the reference or 
		///		RESULT_NO_MATCH if it didn't match.</param>
		/// <param name="score">score Matching score of the biometric reference templates.</param>
		/// <param name="matchIndex">matchIndex Index to reference with the best score.</param>
		/// <returns>Function result code</returns>
		public static int LiveVersusBioData(FapiDevice device,
											FapiReference[] references,
											int timeout,
											FapiUniversalCallback callback,
											FapiMatcherEngine matcherEngine,
											FapiSecurityLevel securityLevel,
											out FapiResult result,
											out int score,
											out int matchIndex)
		{
			result = FapiResult.UNKNOWN;
			score = 0;
			matchIndex = 0;

			int count = references.Length;

			// Create pointer array for native BIO IRIS references (arbitrary amount of references).
			IntPtr[] nativeReferences = new IntPtr[count];
			for (int n = 0; n < count; n++)
			{
				nativeReferences[n] = references[n] == null ? IntPtr.Zero
					: MarshalToPointer(references[n].internalReference);
			}

			int retVal = FAPILiveVersusBioData(device,
												nativeReferences,
												count,
												timeout,
												callback,
												matcherEngine,
												securityLevel,
												ref result,
												ref score,
												ref matchIndex);
			// Marshal back objects.

			if (retVal == FapiException.FAPI_OK && result == FapiResult.MATCH
				&& matchIndex >= 0 && matchIndex < references.Length)
			{
				// CAUTION! Marshal returned reference object to reflect altered reference.
				FapiReferenceInternal returnedReference
					= (FapiReferenceInternal)MarshalToStruct(nativeReferences[matchIndex],
						typeof(FapiReferenceInternal));

				// Do only apply altered object if it differs from prevalent object
				// (and thus it cannot be released as usual).
				if (references[matchIndex].internalReference.dpReference != returnedReference.dpReference)
				{
					references[matchIndex].Dispose();
					references[matchIndex] = new FapiReference(returnedReference);
				}
			}

			// Free native pointers.
			for (int n = 0; n < count; n++)
				Marshal.FreeHGlobal(nativeReferences[n]);
			
			return retVal;
		}


		/// <summary>
		///		This function compares one reference versus a reference array.
		/// </summary>
		/// <param name="request">The search request.</param>
		/// <param name="references">Array of references.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="result">RESULT_MATCH if the current capture matches with the reference or 
		///		RESULT_NO_MATCH if it didn't match.</param>
		/// <param name="score">result.Score Matching score of the biometric reference templates.</param>
		/// <param name="matchIndex">result.MatchIndex Index to reference with the best score.</param>
		/// <returns>Function result code</returns>
		public static int BioDataVersusBioDataEx(FapiReference request,
						FapiReference[] references,
						FapiMatcherEngine matcherEngine,
						FapiSecurityLevel securityLevel,
						ref FapiResult result,
						ref int score,
						ref int matchIndex)
		{
			if (request == null)
				throw new ArgumentNullException();

			// Computing parameters.
			int count = references.Length;

			// Create pointer array for native BIO IRIS references (arbitrary amount of references).
			IntPtr[] nativeReferences = new IntPtr[count];
			for (int n = 0; n < count; n++)
			{
				nativeReferences[n] = references[n] == null ? IntPtr.Zero
					: MarshalToPointer(references[n].internalReference);
			}

			int retVal = FAPIBioDataVersusBioDataEx(request.internalReference,
													nativeReferences,
													count,
													matcherEngine,
													securityLevel,
													ref result,
													ref score,
													ref matchIndex);

			// Marshal back objects.
			if (retVal == FapiException.FAPI_OK && result == FapiResult.MATCH
				&& matchIndex >= 0 && matchIndex < references.Length)
			{
				// CAUTION! Marshal returned reference object to reflect altered reference.
				FapiReferenceInternal returnedReference
					= (FapiReferenceInternal)MarshalToStruct(nativeReferences[matchIndex],
						typeof(FapiReferenceInternal));

				// Do only apply altered object if it differs from prevalent object
				// (and thus it cannot be released as usual).
				if (references[matchIndex].internalReference.dpReference != returnedReference.dpReference)
				{
					references[matchIndex].Dispose();
					references[matchIndex] = new FapiReference(returnedReference);
				}
			}

			// Free native pointers.
			for (int n = 0; n < count; n++)
				Marshal.FreeHGlobal(nativeReferences[n]);

			return retVal;
		}
		#endregion

		#region fapi_register_internal.h

		/// <summary>
		///		This function enrolls a new user.
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="captureMode">IMMEDIATE or AREA1 or AREA2.</param>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="userData">User data.</param>
		/// <param name="timeout">timeout Defines the time in milliseconds to 
		///		capture iris images where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <returns>Function result code</returns>
		public static int EnrollmentEx(FapiDevice device,
						FapiCaptureMode captureMode,
						FapiArchive archive,
						FapiUserData userData,
						int timeout,
						FapiUniversalCallback callback)
		{
			return FAPIEnrollmentEx(device, captureMode, archive,
									userData, timeout, callback);
		}


		/// <summary>
		///		This function updates an existing user reference (visible light).
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="captureMode">IMMEDIATE or AREA1 or AREA2.</param>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="timeout">timeout Defines the time in milliseconds to 
		///		capture iris images where a zero value is infinity.</param>
		/// <param name="userData">User data.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <returns>Function result code</returns>
		public static int UpdateEnrollmentEx(FapiDevice device,
						FapiCaptureMode captureMode,
						FapiArchive archive,
						int timeout,
						FapiUserData userData,
						FapiUniversalCallback callback)
		{
			return FAPIUpdateEnrollmentEx(device, captureMode, archive,
										  timeout, userData, callback);
		}


		/// <summary>
		///		This function enrolls a new user. 
		///		Processing of captures is done offline by requesting 
		///		them from a prior step by callback.
		/// </summary>
		/// <param name="archive">FAPIAcquireArchive provides this handle.</param>
		/// <param name="userData">User data.</param>
		/// <param name="callback">Callback.</param>
		/// <returns>Function result code</returns>
		public static int OfflineEnrollment(FapiArchive archive,
						FapiUserData userData,
						FapiRequestImageCallback callback)
		{
			return FAPIOfflineEnrollment(archive, userData, callback);
		}


		/// <summary>
		///		This function creates an reference.
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="captureMode">IMMEDIATE or AREA1 or AREA2.</param>
		/// <param name="bioDataType">Defines the returned BIO data, use BIO_PROCESSED 
		///		to get the iris reference to be used in FAPIVerifyVersusBioData,
		///		BIO_ENCRYPTED to get the encrypted reference image or BIO_BMP to 
		///		get an bmp image where images of all iris quality states are returned 
		///		combined.</param>
		/// <param name="timeout">timeout Defines the time in milliseconds to 
		///		capture iris images where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <param name="reference">Reference.</param>
		/// <returns>Function result code</returns>
		public static int MakeReferenceEx(FapiDevice device,
						FapiCaptureMode captureMode,
						FapiBioDataType bioDataType,
						int timeout,
						FapiUniversalCallback callback,
						out FapiReference reference)
		{
			FapiReferenceInternal tempReference = new FapiReferenceInternal();
			int retVal = FAPIMakeReferenceEx( device,
												  captureMode,
												  bioDataType,
												  timeout,
												  callback,
												  tempReference);

			reference = retVal != FapiException.FAPI_OK ? null : new FapiReference(tempReference);
			return retVal;
		}


		/// <summary>
		///		This function references an iris reference
		/// </summary>
		/// <param name="device">FAPIAcquireDevice provides this handle.</param>
		/// <param name="captureMode">IMMEDIATE or AREA1 or AREA2.</param>
		/// <param name="bioDataType">Defines the returned BIO data, use BIO_PROCESSED 
		///		to get the iris reference to be used in FAPIVerifyVersusBioData,
		///		BIO_ENCRYPTED to get the encrypted reference image or BIO_BMP 
		///		to get an bmp image where images of all iris quality states are 
		///		returned combined.</param>
		/// <param name="timeout">timeout Defines the time in milliseconds to 
		///		capture iris images where a zero value is infinity.</param>
		/// <param name="callback">User callback for GUI feedback.</param>
		/// <param name="oldReference">Old Reference.</param>
		/// <param name="newReference">New Reference.</param>
		/// <returns>Function result code</returns>
		public static int UpdateReferenceEx(FapiDevice device,
						FapiCaptureMode captureMode,
						FapiBioDataType bioDataType,
						int timeout,
						FapiUniversalCallback callback,
						FapiReference oldReference,
						out FapiReference newReference)
		{
			if (oldReference == null)
				throw new ArgumentNullException();

			FapiReferenceInternal tempReference = new FapiReferenceInternal();
			int retVal = FAPIUpdateReferenceEx(device,
												   captureMode,
												   bioDataType,
												   timeout,
												   callback,
												   oldReference.internalReference,
												   tempReference);

			newReference = retVal != FapiException.FAPI_OK ? null : new FapiReference(tempReference);
			return retVal;
		}
		#endregion

		#region fapi_device_internal.h

		/// <summary>
		///		This function opens the iris device.
		/// </summary>
		/// <param name="deviceID">UID-information from FAPIEnumDevices.</param>
		/// <param name="device">Device.</param>
		/// <returns>Function result code</returns>
		public static int AcquireDeviceEx(UInt32 deviceID, out FapiDevice device)
		{
			device = new FapiDevice();

			int retVal = FAPIAcquireDeviceEx(deviceID, device);

			device = retVal != FapiException.FAPI_OK ? null : device;
			return retVal;
		}


		/// <summary>
		///		This function closes the device and frees the handle.
		/// </summary>
		/// <param name="device">Device.</param>
		/// <returns>Function result code</returns>
		public static int ReleaseDevice(FapiDevice device)
		{
			return FAPIReleaseDevice(device);
		}


		/// <summary>
		///		This function retrieves the configuration and USB parameters of
		///		the device.
		/// </summary>
		/// <param name="device">Device.</param>
		/// <param name="deviceDescriptor">Device-descriptor.</param>
		/// <param name="usbDeviceDescriptor">USB-Device-descriptor.</param>
		/// <returns>Function result code</returns>
		public static int GetDeviceInfo(FapiDevice device,
			out FapiDeviceDescriptor deviceDescriptor,
			out FapiUsbDeviceDescriptor usbDeviceDescriptor)
		{
			// Marshal backwards usb device descriptor.
			FapiUsbDeviceDescriptor tempUsbDeviceDescriptor = new FapiUsbDeviceDescriptor();
			IntPtr tempBuf = MarshalToPointer(tempUsbDeviceDescriptor);

			FapiDeviceDescriptor tempDeviceDescriptor = new FapiDeviceDescriptor();
			tempDeviceDescriptor.pDeviceDescriptor = tempBuf;

			int retVal = FAPIGetDeviceInfo(device, tempDeviceDescriptor);

			if (retVal == FapiException.FAPI_OK)
			{
				deviceDescriptor = tempDeviceDescriptor;
				usbDeviceDescriptor =
					MarshalToStruct(tempBuf,
						typeof(FapiUsbDeviceDescriptor))
						as FapiUsbDeviceDescriptor;
			}
			else
			{
				deviceDescriptor = null;
				usbDeviceDescriptor = null;
			}

			// Free local buffer.
			Marshal.FreeHGlobal(tempBuf);
			return retVal;
		}


		/// <summary>
		///		This function enumerates all devices.
		/// </summary>
		/// <param name="iterator">Pointer to result buffer of native type dword, used to identify correct device packages.</param>
		/// <param name="deviceID">Device.</param>
		/// <param name="usbDeviceDescriptor">USB-Device-descriptor.</param>
		/// <returns>Function result code</returns>
		public static int EnumDevices(ref IntPtr iterator,
			out UInt32 deviceID,
			out FapiUsbDeviceDescriptor usbDeviceDescriptor)
		{
			deviceID = 0;
			FapiUsbDeviceDescriptor tempUsbDeviceDescriptor = new FapiUsbDeviceDescriptor();

			int retVal = FAPIEnumDevices(ref iterator, ref deviceID, tempUsbDeviceDescriptor);

			if (retVal != FapiException.FAPI_OK)
				usbDeviceDescriptor = null;
			else
				usbDeviceDescriptor = tempUsbDeviceDescriptor;

			return retVal;
		}
		#endregion

		#region fapi_online_archive_internal
		/// <summary>
		///		This function creates a fast online archive from capture
		///		devices to compare live captured IRIS data 
		///		with a archived reference in less than 1 sec.
		/// </summary>
		/// <param name="onlineArchive">Returned online archive.</param>
		/// <param name="references">FapiReferences to load into archive.</param>
		/// <returns>Function result code</returns>
		public static int CreateOnlineArchive(out FapiOnlineArchive onlineArchive,
						FapiReference[] references)
		{
			// Create references structure.
			FapiOnlineArchive tempOnlineArchive = new FapiOnlineArchive();
			tempOnlineArchive.Count = references.Length;
			tempOnlineArchive.archive = new FapiOnlineArchiveInternal();

			// Retrieve internal references from parameter objects.
			int refCount = references.Length;

			IntPtr[] refs = new IntPtr[refCount];
			for (int n = 0; n < refCount; n++)
			{
				refs[n] = references[n] == null ? IntPtr.Zero
					: MarshalToPointer(references[n].internalReference);
			}

			// Call backend function.
			int retVal = FAPICreateOnlineArchive(tempOnlineArchive.archive, refs, refCount);

			// Free locally created unmanaged memory.
			for (int n = 0; n < refCount; n++)
				Marshal.FreeHGlobal(refs[n]);

			onlineArchive = retVal != FapiException.FAPI_OK ? null : tempOnlineArchive;
			return retVal;
		}


		/// <summary>
		///		This function compares live captured IRIS data 
		///		versus a archived reference 
		///		which was compiled with the FAPICreateOnlineArchive function.
		/// </summary>
		/// <param name="requestReference">Reference of type BIO_PROCESSED from FAPIGetBioData or FAPIEnrollment3D.</param>
		/// <param name="onlineArchive">The online archive used for matching.</param>
		/// <param name="matchOrderArray">
		///		Order by that the first matching index is returned,
		///		only relevant if several references in onlineArchive are identified.
		///		Can be NULL, if order is irrelevant.
		///		If order is relevant, the matching algorithm stops search, 
		///		if it finds a sufficient matching score at one reference of the highest order class.
		///		Matching algorithm continues search, if result is no match at all.
		/// </param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="result">RESULT_MATCH if the current capture matches with the reference or 
		///		RESULT_NO_MATCH if it didn't match.</param>
		/// <param name="score">Matching score of the biometric reference templates.</param>
		/// <param name="matchIndex">Index(es) of the matched references</param>
		/// <returns>Function result code</returns>
		public static int OnlineArchiveMatch(FapiReference requestReference,
						FapiOnlineArchive onlineArchive,
						int[] matchOrderArray,
						FapiMatcherEngine matcherEngine,
						FapiSecurityLevel securityLevel,
						out FapiResult result,
						out int score,
						out int matchIndex)
		{
			if (requestReference == null)
				throw new ArgumentNullException();

			result = FapiResult.UNKNOWN;
			score = -1;
			matchIndex = -1;

			// Determine match order.
			int matchOrderArraySize = matchOrderArray == null ? 0 : matchOrderArray.Length;
			
			int retVal = FAPIOnlineArchiveMatch(requestReference.internalReference, 
						onlineArchive.archive,
						matchOrderArray, matchOrderArraySize,
						matcherEngine,
						securityLevel,
						ref result,
						ref score,
						ref matchIndex);

			return retVal;
		}


		/// <summary>
		///		This function compares live captured IRIS data versus 
		///		a archived reference which was compiled with the FAPICreateOnlineArchive function.
		/// </summary>
		/// <param name="requestReference">Reference of type BIO_PROCESSED from FAPIGetBioData or FAPIEnrollment3D.</param>
		/// <param name="onlineArchive">The online archive used for matching.</param>
		/// <param name="matchOrderArray">Order by that the first matching index is returned,
		///		only relevant if several references in online_archive are identified.
		///		For onlineArchiveMultiMatch this parameter cannot handle a NULL pointer.
		///		Use other overload in case of independency.
		///		If order is relevant, the matching algorithm stops search, 
		///		if it finds a sufficient matching score at one reference of the highest order class.
		///		Matching algorithm continues search, if result is no match at all.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="results">Array of result item for corresponding reference.
		///		[0] = match result of the first reference.
		///		[1] = match result of the second reference...</param>
		/// <param name="scores">Array of scores for each results item.</param>
		/// <returns>Function result code</returns>
		public static int OnlineArchiveMultiMatch(
			FapiReference requestReference,
			FapiOnlineArchive onlineArchive,
			int[] matchOrderArray,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out FapiResult[] results,
			out int[] scores)
		{
			if (matchOrderArray == null)
				throw new ArgumentNullException("matchOrderArray",
					"Use other overload in case of no priorization.");


			if (requestReference == null)
				throw new ArgumentNullException();

			// Determine match order.
			int matchOrderArraySize = matchOrderArray.Length;

			results = new FapiResult[matchOrderArraySize];
			scores = new Int32[matchOrderArraySize];

			int retVal = FAPIOnlineArchiveMultiMatch(requestReference.internalReference,
				onlineArchive.archive,
				matchOrderArray, matchOrderArraySize,
				matcherEngine,
				securityLevel,
				results,
				scores);

			if (retVal != FapiException.FAPI_OK)
			{
				results = null;
				scores = null;
			}

			return retVal;
		}


		/// <summary>
		///		This function compares live captured FACE data versus 
		///		an archived reference which was compiled with the FAPICreateOnlineArchive
		///		function.
		/// </summary>
		/// <param name="requestReference">Reference of type BIO_PROCESSED from FAPIGetBioData or FAPIEnrollment3D.</param>
		/// <param name="onlineArchive">The online archive used for matching.</param>
		/// <param name="onlineArchiveSize">The size of the online archive used for matching.</param>
		/// <param name="matcherEngine">MATCHER_INTERNAL_SECURE or MATCHER_INTERNAL_SECURE_BIG</param>
		/// <param name="securityLevel">The used security level.</param>
		/// <param name="results">Array of result item for corresponding reference.
		///		[0] = match result of the first reference.
		///		[1] = match result of the second reference...</param>
		/// <param name="scores">Array of scores for each results item.</param>
		/// <returns>Function result code</returns>
		public static int OnlineArchiveMultiMatch(
			FapiReference requestReference,
			FapiOnlineArchive onlineArchive,
			int onlineArchiveSize,
			FapiMatcherEngine matcherEngine,
			FapiSecurityLevel securityLevel,
			out FapiResult[] results,
			out int[] scores)
		{
			if (requestReference == null)
				throw new ArgumentNullException();

			// Determine match order.
			int matchOrderArraySize = onlineArchiveSize;

			results = new FapiResult[matchOrderArraySize];
			scores = new Int32[matchOrderArraySize];

			int retVal = FAPIOnlineArchiveMultiMatch(requestReference.internalReference,
				onlineArchive.archive,
				null, 0,
				matcherEngine,
				securityLevel,
				results,
				scores);

			if (retVal != FapiException.FAPI_OK)
			{
				results = null;
				scores = null;
			}
			return retVal;
		}
		#endregion

		#region Helper functions
		/// <summary>
		///		Marshal objects.
		/// 
		///		Particular types which require customized marshalling:
		///		FAPIPasswordToPtr	(Use this function.)
		///		AFIS_USER_DATA		(Use FAPIGetUserData, FAPIMergeImages functions instead!)
		/// </summary>
		/// <param name="data">Object to be copied to unmanaged memory.</param>
		/// <returns>pointer to unmanaged block of data</returns>
		///
		internal static IntPtr MarshalToPointer(Object data)
		{
			IntPtr ret = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, ret, false);
			return ret;
		}


		/// <summary>
		///		Marshal backwards.
		/// 
		///		Warning: Do not use this function for Image data in FapiRawData you got prior.
		/// </summary>
		/// <param name="buf">Pointer to native structure in SystemMemory.</param>
		/// <param name="t">type of object returned from pointer</param>
		/// <returns>Empty Structure of type t</returns>
		internal static Object MarshalToStruct(IntPtr buf, Type t)
		{
			return Marshal.PtrToStructure(buf, t);
		}


		/// <summary>
		///		Buffers bitmap data.
		/// 
		///		See Helpfile "Pre-buffering bitmap data" for details.
		/// </summary>
		/// <param name="pixelArray">Buffered byte array of source image declared within an width modulo 4 frame.</param>
		/// <param name="width">Width of destination bitmap.</param>
		/// <param name="height">Height of source and destination bitmap.</param>
		/// <param name="rowOffset">Length in byte of zero-padding at each row end.</param>
		/// <param name="bitmap">Destination bitmap object (cannot be modified outside calling context).</param>
		///
		internal static void ByteArrayToBitmap(byte[] pixelArray, int width, int height,
			int rowOffset, ref Bitmap bitmap)
		{
			// Prepare destination bitmap.
			if (bitmap == null || bitmap.Width != width || bitmap.Height != height
				|| bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				// Create bitmap.
				bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);

				// Create new palette for greyscaling.
				ColorPalette palette = bitmap.Palette;
				for (int i = 0; i < palette.Entries.Length; i++)
					palette.Entries[i] = Color.FromArgb(0xFF, i, i, i);

				bitmap.Palette = palette;
			}

			// Determine length of each bitmap row (multiple of 4 bytes).
			int trueWidth = width + rowOffset;

			// Lock destination bitmap.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0,
				bitmap.Width, bitmap.Height),
				ImageLockMode.WriteOnly,
				PixelFormat.Format8bppIndexed);

			// Copy to bitmap.
			Marshal.Copy(pixelArray, 0, data.Scan0, pixelArray.Length);

			// Determine length (width) of two adjoining rows.
			data.Stride = trueWidth;

			// Unlock bitmap.
			bitmap.UnlockBits(data);
		}
		#endregion
		#endregion
	}
}
