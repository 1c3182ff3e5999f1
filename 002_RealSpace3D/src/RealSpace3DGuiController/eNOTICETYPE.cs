/*
 * Distinguishes two kinds of user notice, one tied to user RCS data and one to user presets.
 */
using UnityEngine;
using UnityEngine.UI;
using RealSpace3D_DNA_Status_Codes;
using RealSpace3D_StatusCodes;
using RealSpace3DXMLDrone;
using RealSpace3DPlatformSwitcher;
using RealSpace3DLoggerHandler;

namespace RealSpace3DGuiController
{
    internal enum eNOTICETYPE
    {
        eNOTICETYPE_USER_RCS = 0,
        eNOTICETYPE_USER_PRESETS = 1
    }
}
