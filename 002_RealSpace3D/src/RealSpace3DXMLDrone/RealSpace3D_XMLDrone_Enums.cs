using UnityEngine;
using RealSpace3D_DNA_Status_Codes;
using RealSpace3D_StatusCodes;
using RealSpace3DPlatformSwitcher;
using RealSpace3DLoggerHandler;

namespace RealSpace3DXMLDrone
{
	/// <summary>
	/// Only the first member has an explicit value; the rest count up from 0, so inserting one
	/// renumbers all after it.
	/// </summary>
	internal enum eFILE_ENTRIES
	{
		eRCFile = 0,
		ePresetFile,
		eURCFile,
		eUPresetFile,
		eHRTFFile,
		eExposedHRTFFile,
		ePrevPresetFile
	}

	internal enum eCOPYTYPE
	{
		eTEXT = 0,
		eBYTES
	}
	/// <summary>
	/// Possible actions when writing readme files
	/// </summary>
	internal enum eWRITE_ACTIONS
	{
		eOVERWRITE = 0,
		eMERGE,
		eKEEP
	}

	/// <summary>
	/// Player preferenece error codes
	/// </summary>
	internal enum ePLAYERPREF_ERRORS
	{
		/// <summary>
		/// -1 marks a missing preference key, which cannot be confused with a stored non-negative
		/// value.
		/// </summary>
		eKEY_DOESNT_EXIST = -1
	}

	/// <summary>
	/// The order here is left, right, front, back, unlike eWALL_ID, so the two cannot be cast into
	/// each other.
	/// </summary>
	internal enum eWALLS
	{
		LEFTWALL = 0,
		RIGHTWALL,
		FRONTWALL,
		BACKWALL,
		CEILING,
		FLOOR
	}
}
