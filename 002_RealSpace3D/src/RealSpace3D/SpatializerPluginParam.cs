/*
 * Defines the parameter slots of the spatializer plugin and two alias enums that rename those same
 * slots. Each alias is set from a SpatializerPluginParam member, so it shares that member's
 * integer value. For example, RealSpaceProcessParams.Play3DSound and
 * RealSpaceAmbisonicsProcessParams.RealSpaceAmbisonicsIsRunning are both 5.
 */
using UnityEngine;
using RealSpace3D_DNA_Status_Codes;
using RealSpace3D_StatusCodes;
using RealSpace3DLoggerHandler;
using RealSpace3DPlatformSwitcher;

namespace RealSpace3D {
	#region ENUMS
	/// <summary>
	/// The comment beside each member gives the value type and range that slot carries. Renumbering
	/// a member here also changes every alias built from it below.
	/// </summary>
	public enum SpatializerPluginParam
	{									// Kind of parameters
		SOUNDSOURCE_ID              = 0,// (int32)
		SOUNDSOURCE_READY           = 1,// (int32, 0 or 1)
		SOUNDSOURCE_3D              = 2,// (float, 0.0 .. 1.0)
		SOUNDSOURCE_ATTN            = 3,// (float, 0.0 .. 1.0)
		SOUNDSOURCE_TOGGLE_HRTF     = 4,// (bool, 0 or 1)
		SOUNDSOURCE_AMBISONICS_REG_PLAYBACK		= 5,// (bool, 0 or 1)
		SOUNDSOURCE_AMBISONICS_COMBO_PLAYBACK	= 6,// (bool, 0 or 1)
		SOUNDSOURCE_AMBISONICS_COMBO_TYPE		= 7,// (int32, COMBOAMBISONICSTYPE, 0, 1, 2)
		SOUNDSOURCE_OBJECT_COMBO_PLAYBACK		= 8,// (bool, 0 or 1)
	}

	/// <summary>
	/// Aliases for an object source, covering slots 0, 1, 2, 5, 6, 7 and 8. No member maps to
	/// SOUNDSOURCE_ATTN (3) or SOUNDSOURCE_TOGGLE_HRTF (4).
	/// </summary>
	public enum RealSpaceProcessParams
	{
		RealSpaceIndex                   = SpatializerPluginParam.SOUNDSOURCE_ID,
		Bypass                           = SpatializerPluginParam.SOUNDSOURCE_READY,
		RealSpaceIsRunning               = SpatializerPluginParam.SOUNDSOURCE_3D,
		Play3DSound                      = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_REG_PLAYBACK,
		RealSpaceIsAmbisonicComboRunning = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_COMBO_PLAYBACK,
		RealSpaceComboMode               = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_COMBO_TYPE,
		RealSpaceIsComboRunning          = SpatializerPluginParam.SOUNDSOURCE_OBJECT_COMBO_PLAYBACK,
	}

	/// <summary>
	/// Aliases for an ambisonics source over the same slots 0, 1, 2, 5, 6, 7 and 8, but several
	/// slots carry different names than in RealSpaceProcessParams.
	/// </summary>
	public enum RealSpaceAmbisonicsProcessParams
	{
		RealSpaceAmbisonicsIndex         = SpatializerPluginParam.SOUNDSOURCE_ID,
		Bypass                           = SpatializerPluginParam.SOUNDSOURCE_READY,
		RealSpace3DIsRunning             = SpatializerPluginParam.SOUNDSOURCE_3D,
		RealSpaceAmbisonicsIsRunning     = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_REG_PLAYBACK,
		RealSpaceComboIsRunning          = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_COMBO_PLAYBACK,
		RealSpaceAmbisonicsComboMode     = SpatializerPluginParam.SOUNDSOURCE_AMBISONICS_COMBO_TYPE,
		Play3DSound                      = SpatializerPluginParam.SOUNDSOURCE_OBJECT_COMBO_PLAYBACK,
	}
    #endregion ENUMS
}
