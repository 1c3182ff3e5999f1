using UnityEngine;
using UnityEditor;
 
namespace RealSpace3DEditor
{
 
///
/// CheckActiveBuild is used to configure the correct library to load in a given dir
/// Legacy library: plugins\rs3dlib\x86(_64)\RealSpace3DLib.dll
/// Unity 5.5.1 library: plugins\rs3dlib\RealSpace3DLib.dll
/// <summary>CheckActiveBuild.cs - This Unity Editor class is used to trigger an InitializeOnLoad operation.  It configures the RS3D_ActiveBuild player settings variable</summary>
/// <remarks>
/// The value stored depends on the active build target.
///</remarks>
/// 
 
    [InitializeOnLoad]
    class CheckActiveBuild: Editor
    {
    /// <summary>
    /// Runs on each editor load, so the stored value follows whichever build target is active at
    /// that moment.
    /// </summary>
    static CheckActiveBuild()
	{
        // A version such as "5.5.1f1" gives major 5 and minor 5; only the first two parts are
        // read.
        string[] splitVersions = Application.unityVersion.Split('.');
        int majorVersion = int.Parse(splitVersions[0]);
        int minorVersion = int.Parse(splitVersions[1]);

        // Unity 5.0 through 5.5 store the value through RealSpace3D_XMLDrone; every later version
        // writes PlayerPrefs directly.
        if (majorVersion == 5 && minorVersion <= 5) {
            RealSpace3DXMLDrone.RealSpace3D_XMLDrone rs3d = RealSpace3DXMLDrone.RealSpace3D_XMLDrone.Instance;
            // Android and iOS get BuildLevel.x64; every other target gets BuildLevel.x86.
            if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android ||
			EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS
			)
            {
                rs3d.SetPlayerPrefInt("RS3D_ActiveBuild", (int)BuildLevel.x64);
            }
            else
            {
                rs3d.SetPlayerPrefInt("RS3D_ActiveBuild", (int)BuildLevel.x86);
            }
        }
        else {
            if (EditorUserBuildSettings.activeBuildTarget == BuildTarget.Android ||
			EditorUserBuildSettings.activeBuildTarget == BuildTarget.iOS
			)
            {
                PlayerPrefs.SetInt("RS3D_ActiveBuild", (int)BuildLevel.x64);
            }
            else
            {
                PlayerPrefs.SetInt("RS3D_ActiveBuild", (int)BuildLevel.x86);
            }

            if (PlayerPrefs.HasKey("RS3D_ActiveBuild"))
            {
                PlayerPrefs.Save();
            }
        }
	}
}
}
