using UnityEngine;
using RealSpace3D_DNA_Status_Codes;
using RealSpace3D_StatusCodes;
using RealSpace3DLoggerHandler;
using RealSpace3DPlatformSwitcher;


namespace RealSpace3D  {
	#region ENUMS
	public enum eTRIGGERSTATE
	{
		eNONE=0,
		eEXIT=1,
		eENTER=2
	}
	/// <summary>
	/// The explicit values let the mode be stored as an integer and read back unchanged.
	/// </summary>
	public enum AUDIO_PLAYBACK {
		OBJECT_SPATIALIZATION 			= 0,
		OBJECT_SPATIALIZATION_COMBO 	= 1,
		AMBISONICS						= 2,
		CONVOLVER						= 3
	};
	public enum BUILD_TARGETS { 
		_NOT_SET_YET = 0,	// Not set yet
		_ANDROID	 = 1,
		_IOS		 = 2,
		/// <summary>
		/// Desktop covers both PC and MAC.
		/// </summary>
		_DESKTOP	 = 3		// PC and MAC will use desktop settings
	};
	public enum eWALL_ID{
		/// <summary>
		/// eREGULAR is -1 so it stays outside the 0 to 5 range of room walls.
		/// </summary>
		eREGULAR = -1,
		eBACK = 0,
		eFRONT =1,
		eLEFT =2,
		eRIGHT =3,
		eCEILING =4,
		eFLOOR =5
	};
	//FX Reverb States
	public enum FXReverbState{
		RESET = 0,	//stop and go back to beginning
		PLAYORIGINALCLIP = 1, //play the clip on the Unity audio peer
		PLAYFXCLIP = 2 //play the hacked clip using the DSP unit
	};
	#endregion ENUMS
}
