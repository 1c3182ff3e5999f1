/*
 * Turns status codes into readable messages through a lazily created singleton. vsSTATUS groups
 * its codes by range: plain statuses below 100, kSUCCESS at 100 with license notices just above
 * it, errors from 600, and a catch-all at 900. ErrorMsg fills one dictionary in its constructor.
 * Instance builds that object on first access and hands back the same one afterwards. GetErrorMsg
 * looks a code up and falls back to a fixed support text for any code without an entry.
 */
using System;
using System.Collections.Generic;

namespace RealSpace3D_StatusCodes
{
	/// <summary>
	/// The values are explicit and have gaps (28 to 50, 52 to 100, 104 to 600), so a code cannot
	/// serve as an array index or be found by position.
	/// </summary>
	public enum vsSTATUS
	{
		kSTATUS_LOGGER_FAILED_TO_OPEN = 25,
		kSTATUS_SOURCE_TAG_EXISTS = 26,
		kSTATUS_SOURCE_TAG_NOT_EXISTS = 27,
		kSTATUS_VIRTUALROOM_TAG_EXISTS = 28,
		kSTATUS_SOURCE_OUT_OF_RANGE = 50,
		kSTATUS_VSREALSPACE3D_IS_RUNNING = 51,
		kSTATUS_VSREALSPACE3D_NOT_RUNNING = 52,
		/// <summary>
		/// Codes 101 to 104 also signal success, but each carries a license notice tied to a number
		/// of days.
		/// </summary>
		kSUCCESS = 100,
		kSUCCESS_NOTIFICATION_LICENSE_15DAYS = 101,
		kSUCCESS_NOTIFICATION_LICENSE_10DAYS = 102,
		kSUCCESS_NOTIFICATION_LICENSE_5DAYS = 103,
		kSUCCESS_NOTIFICATION_LICENSE_1DAYS = 104,
		kERROR_SETUP_INIT_FAIL = 600,
		kERROR_SETUP_INVALID_ENGINE_TYPE = 601,
		kERROR_INTERNAL_FAILURE = 602,
		kERROR_INVALID_PARAMETER = 603,
		kERROR_MALLOC_FAILURE = 604,
		kERROR_EXEC_PLAN_FAILURE = 605,
		kERROR_HRTF_OPEN_FAILURE = 606,
		kERROR_HRTF_READ_FAILURE = 607,
		kERROR_HRTF_HECT_EXCESS = 608,
		kERROR_INIT_REQUIRED = 609,
		kERROR_ILLEGAL_UPDATE = 610,
		kERROR_SRCC_OUT_OF_RANGE = 611,
		kERROR_HASH_UNAVAILABLE = 612,
		kERROR_INVALID_POLYGON = 613,
		kERROR_INVALID_LICENSE = 614,
		kERROR_INVALID_PLATFORM = 615,
		kERROR_INACTIVE_LICENSE = 616,
		kERROR_EXPIRED_LICENSE = 617,
		kERROR_INDIE_LICENSE_LIMIT = 618,
		kERROR_HRTF_IFAILURE = 619,
		kERROR_HRTF_DATA_DAMAGE = 620,
		kERROR_HRTF_FREQ_MISMATCH = 621,
		kERROR_HRTF_FORMAT_UNSUPP = 622,
		kERROR_HRTF_DATA_NONINIT = 623,
		kERROR_HRTF_HASH_NONINIT = 624,
		kERROR_WORK_AREA_NONINIT = 625,
		kERROR_NOT_A_NUMBER = 626,
		kERROR_NULL_ARGUMENT = 627,
		kERROR_HRTF_FCNT_EXCESS = 628,
		kERROR_INVALID_OCCLUDER = 629,
		kERROR_DEGENERATE_OCCLUDER = 630,
		kERROR_NONPLANAR_OCCLUDER = 631,
		kERROR_INVALID_BLOCK_SIZE = 632,
		kERROR_UNUSED_ERRORCODE_B = 633,
		kERROR_UNUSED_ERRORCODE_C = 634,
		kERROR_UNSUITABLE_HASH = 635,
		kERROR_UNUSED_ERRORCODE_D = 636,
		kERROR_AMBI_OK = 637,
		kERROR_AMBI_INVALID_KEY = 638,
		kERROR_AMBI_INVALID_SAMPLE_RATE = 639,
		kERROR_AMBI_INVALID_BLOCK_SIZE = 640,
		kERROR_AMBI_INVALID_SETUP = 641,
		kERROR_AMBI_INVALID_FORMAT = 642,
		kERROR_AMBI_INTERNAL = 643,
		kERROR_FILE_DOESNT_EXIST = 644,
		kERROR_WORK_ALREADY_DONE = 645,
		kERROR_UNDEFINED = 900
	}

	/// <summary>
	/// The constructor is protected, so outside code and non-subclasses reach the messages only
	/// through Instance.
	/// </summary>
	public class ErrorMsg
	{
		// Map of error codes and error messages
		private Dictionary<vsSTATUS, string> errorMsg;

		/// <summary>
		/// Singleton impl
		/// </summary>
		private static ErrorMsg _instance = null;

		/// <summary>
		/// Builds the whole table once. Dictionary.Add throws ArgumentException on a repeated key,
		/// so each code may appear here at most once. Codes left out get the fallback text from
		/// GetErrorMsg; these include kSUCCESS, kSTATUS_SOURCE_TAG_NOT_EXISTS,
		/// kERROR_FILE_DOESNT_EXIST and kERROR_UNDEFINED.
		/// </summary>
		protected ErrorMsg ()
		{
			errorMsg = new Dictionary<vsSTATUS, string> ();
			errorMsg.Add (vsSTATUS.kERROR_SETUP_INIT_FAIL, "Setup Init Failed");
			errorMsg.Add (vsSTATUS.kERROR_INTERNAL_FAILURE, "Internal failure");
			errorMsg.Add (vsSTATUS.kERROR_SETUP_INVALID_ENGINE_TYPE, "Invalid game engine type");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_PARAMETER, "Invalid Parameter");
			errorMsg.Add (vsSTATUS.kERROR_MALLOC_FAILURE, "Malloc Failure");
			errorMsg.Add (vsSTATUS.kERROR_EXEC_PLAN_FAILURE, "Exec Plan Failure");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_OPEN_FAILURE, "HRTF Open Failure");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_READ_FAILURE, "HRTF Read Failure");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_HECT_EXCESS, "HRTF Hect Excess");
			errorMsg.Add (vsSTATUS.kERROR_INIT_REQUIRED, "Init Required");
			errorMsg.Add (vsSTATUS.kERROR_ILLEGAL_UPDATE, "Illegal Update");
			// kERROR_SRCC_OUT_OF_RANGE (611) and kSTATUS_SOURCE_OUT_OF_RANGE (50) are separate
			// codes, each with its own text.
			errorMsg.Add (vsSTATUS.kERROR_SRCC_OUT_OF_RANGE, "Audio Source Out Of Range");
			errorMsg.Add (vsSTATUS.kERROR_HASH_UNAVAILABLE, "Hash Unavailable");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_POLYGON, "Invalid Polygon");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_LICENSE, "Invalid License");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_PLATFORM, "Invalid Platform");
			errorMsg.Add (vsSTATUS.kERROR_INACTIVE_LICENSE, "Inactive License");
			errorMsg.Add (vsSTATUS.kERROR_EXPIRED_LICENSE, "Expired License");
			errorMsg.Add (vsSTATUS.kERROR_INDIE_LICENSE_LIMIT, "Indie License Limit");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_IFAILURE, "HRTF IFailure");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_DATA_DAMAGE, "HRTF Data Damage");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_FREQ_MISMATCH, "HRTF Frequency Mismatch");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_FORMAT_UNSUPP, "HRTF Format Unsupported");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_DATA_NONINIT, "HRTF Data NonInit");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_HASH_NONINIT, "HRTF Hash NonInit");
			errorMsg.Add (vsSTATUS.kERROR_WORK_AREA_NONINIT, "Work Area NonInit");
			errorMsg.Add (vsSTATUS.kERROR_NOT_A_NUMBER, "Not A Number");
			errorMsg.Add (vsSTATUS.kERROR_NULL_ARGUMENT, "Null Argument");
			errorMsg.Add (vsSTATUS.kERROR_HRTF_FCNT_EXCESS, "HRTF FCNT Excess");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_OCCLUDER, "Invalid Occluder");
			errorMsg.Add (vsSTATUS.kERROR_DEGENERATE_OCCLUDER, "Degenerate Occluder");
			errorMsg.Add (vsSTATUS.kERROR_NONPLANAR_OCCLUDER, "Nonplanar Occluder");
			errorMsg.Add (vsSTATUS.kERROR_INVALID_BLOCK_SIZE, "Invalid Block Size");
			errorMsg.Add (vsSTATUS.kERROR_UNUSED_ERRORCODE_B, "Unused error code B");
			errorMsg.Add (vsSTATUS.kERROR_UNUSED_ERRORCODE_C, "Unused error code C");
			errorMsg.Add (vsSTATUS.kERROR_UNSUITABLE_HASH, "Unsuitable hash");
			errorMsg.Add (vsSTATUS.kERROR_UNUSED_ERRORCODE_D, "Unused error code D");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_OK, "Ambisonics Ok");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INVALID_KEY, "Ambisonics invalid key");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INVALID_SAMPLE_RATE, "Ambisonics invalid sample rate");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INVALID_BLOCK_SIZE, "Ambisonics invalid block size");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INVALID_SETUP, "Ambisonics invalid setup");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INVALID_FORMAT, "Ambisonics invalid format");
			errorMsg.Add (vsSTATUS.kERROR_AMBI_INTERNAL, "Ambisonics internal");
			// Three codes below 100 are mapped as well, so some non-error statuses also get their
			// own message.
			errorMsg.Add (vsSTATUS.kSTATUS_SOURCE_TAG_EXISTS, "Source Tag Exists");
			errorMsg.Add (vsSTATUS.kSTATUS_SOURCE_OUT_OF_RANGE, "Audio Source is out of range.");
			errorMsg.Add (vsSTATUS.kSTATUS_VSREALSPACE3D_NOT_RUNNING, "RealSpace3D is not running");
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		/// <value>The instance.</value>
		public static ErrorMsg Instance {
			get {
				// The first read creates the object and stores it in the static field. Later reads
				// return that same object, so the table is built only once per app domain.
				return (_instance == null) ? (_instance = new ErrorMsg ()) : _instance;
			}
		}

		/// <summary>
		/// Returns error message matching the status code.. 
		/// </summary>
		internal string GetErrorMsg (vsSTATUS nCode)
		{
			// The indexer alone would throw KeyNotFoundException on a missing key, hence the
			// ContainsKey check. Any unmapped value returns the fixed fallback text: kSUCCESS
			// (100), for instance, or a number cast to vsSTATUS with no matching member.
			if (errorMsg.ContainsKey (nCode))
				return errorMsg [nCode];
			else
				return "An undefined error has occured. Please contact support@audiosupport.example and report this error";
		}
	}
}
