using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Beldator.ElraTor
{
	// Miscellaneous declarations
	// --------------------------

	public enum FapiBioDataType
	{
		UNDEF = 0,
		SMALL = 1,
		BIG = 2
	}

	public enum FapiMatcherEngine
	{
		MATCHER_UNDEFINED = -1,
		MINUTIAE_MATCHER = 0,
		CORRELATION_MATCHER = 1
	}

	public enum FapiOpenMode
	{
		READ = 0,
		WRITE = 1,
		APPEND = 2,
		READ_CACHED = 3,
		WRITE_CACHED = 4,
		APPEND_CACHED = 5
	}

	public enum FapiSecurityLevel
	{
		UNDEFINED = -1,
		LOW = 0,
		MID = 1,
		HIGH = 2
	}

	public enum FapiRegistryMode
	{
		FAPI_REG_SET = 0,
		FAPI_REG_CREATE = 1,
		FAPI_REG_UPDATE = 2,
		FAPI_REG_PUBLIC = 3,
		FAPI_REG_DEFAULTPUBLIC = 4,
		FAPI_REG_LATENTPRINT = 5
	}

	// Callback declarations
	// ---------------------

	public enum FapiCallbackReason
	{
		NEW_IMAGE,
		RETRY_IMAGE,
		CAPTURE_RETRY_IMAGE,
		ENROLLMENT_NEW_IMAGE,
		ENROLLMENT_RETRY_IMAGE,
		ENROLLMENT_LAST_IMAGE,
		LIVE_RETRY
	};

	[Flags]
		public enum FapiCallbackParameterBitmask
	{
		RAW_DATA_AVAILABLE = 0x0001,
		IMAGE_QUALITY_PROVIDED = 0x0002,
		MESSAGE_PROVIDED = 0x0004
	};

	public enum FapiCallbackResponse
	{
		CONTINUE,
		CANCEL
	};

	public enum FapiCaptureMode
	{
		SINGLE_MODE,
		TRIGGER_MODE
	};

	public enum FapiCallbackMessage
	{
		NO_MESSAGE = 0,		//!< At this stage, no feedback to the application is available. This value will be contained in all cases except the call back response. @n
		OK = 1,				//!< Capturing was successful. The preview image is returned. @n
		INVALID_PIXEL,		//!< The sensor's pixels are partially defective.@n
		NO_FINGER,			//!< No finger was detected. @n
		CLEAN_SENSOR,		//!< The sensor's surface must be cleaned.@n
		INSUFFICIENT_QUALITY,	//!<  The resulting image does not meet the quality requirements. @n
		SKIN_TOO_WET,		//!< The skin is too wet. This condition cannot be distinguished from CLEAN_SENSOR.@n
		SKIN_TOO_DRY,		//!< The skin is too dry. @n
		INSUFFICIENT_AREA,	//!< The contact area of the finger is too small. Finger possibly is placed too far on the side, or sensors active area is insufficient. Retry.@n
		PRESS_HARDER,		//!< Finger placed too light on the sensor. @n
		LIFT_FINGER,		//!< Finger placed too hard on the sensor. @n
		NEW_IMAGE_1,		//!< Capturing not completed successfully in multiple completion template. At least 1 sample missing. @n
		NEW_IMAGE_2,		//!< Capturing not completed successfully in multiple completion template. At least 2 samples missing. @n
		NEW_IMAGE_3,		//!< Capturing not completed successfully in multiple completion template. At least 3 samples missing.@n
		NEW_IMAGE_4,		//!< Capturing not completed successfully in multiple completion template. At least 4 samples missing.@n
		NEW_IMAGE_5,		//!< Capturing not completed successfully in multiple completion template. At least 5 samples missing.@n
		NEW_IMAGE_6,		//!< Capturing not completed successfully in multiple completion template. At least 6 samples missing.@n

		MATCH_EXACT = 116,	//!< A finger exactly matching the reference finger was detected at the device. @n
		NO_MATCH,			//!< This finger does not match for verification. This value will be provided with OK = 0 by the FapiUniversalCallback callback function when the capture process was successful but verification has failed. @n
		SHIFT_FINGER		//!< The detected finger is only partially identical with the one from the finger template and has been shifted to be at the same spot and has been verified in that new position. @n
	};

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int FapiRequestImageCallback(ref FapiCallbackReason callbackReason,
		[In, Out] FapiRawData rawDataHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int FapiUniversalCallback(FapiCallbackReason callbackReason,
		FapiCallbackParameterBitmask providedParameter,
		ref FapiCallbackResponse callbackResponse,
		[In] FapiRawData rawDataHandle,
		int imageQuality,
		FapiCallbackMessage callbackMessage);

	public enum FapiResult
	{
		KNOWN,
		UNKNOWN,
		MATCH = KNOWN
	};
}
