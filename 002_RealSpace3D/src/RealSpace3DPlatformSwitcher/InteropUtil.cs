/*
 * Holds the native library name for interop; in Unity, "__Internal" resolves functions linked into
 * the player itself.
 */
using RealSpace3D_StatusCodes;
using RealSpace3DLoggerHandler;
using UnityEngine;
using RealSpace3D_DNA_Status_Codes;

namespace RealSpace3DPlatformSwitcher {
	/// <summary>
	/// Interop Helpers
	/// </summary>
	internal struct InteropUtil {
		public const string PLATFORM_DLL = "__Internal";
	}
}
