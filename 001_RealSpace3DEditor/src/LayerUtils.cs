using UnityEngine;
using UnityEditor;
 
 
/// Even if RS3D is deleted, given that this script is under an "init on load editor event", we need to make sure that this script doesn't
/// get a reference to any RS3D DLLs.
[InitializeOnLoad]
public static class LayerUtils
{
    /// <summary>
    /// Runs on every editor script load, so layers that already exist are left untouched.
    /// </summary>
    static LayerUtils()
    {
        CreateLayer();
    }
 
    private static void CreateLayer()
    {
        // Entries line up with createLayerName by index; both arrays must hold as many entries as
        // the loop bound 3.
        bool[] layerExists = new bool[3];
        string[] createLayerName = new string[3] {"RS3D_Audio", "RS3D_Occluders", "RS3D_VirtualRoom" };
        SerializedObject tagManager = new SerializedObject(AssetDatabase.LoadAllAssetsAtPath("ProjectSettings/TagManager.asset")[0]);
        SerializedProperty layersProp = tagManager.FindProperty("layers");
     
 
        // Determine if layer exists in layermask already
        for(int layerIDX = 0; layerIDX < 3; layerIDX++)
        {
            // Slots 0-7 are Unity's built-in layers, so only user layers from index 8 are
            // searched.
            for(int idx = 8; idx < layersProp.arraySize;  ++idx)
            {
                if(layersProp.GetArrayElementAtIndex(idx).stringValue == createLayerName[layerIDX])
                {
                    layerExists[layerIDX] = true;
                    break;
                }
            }
        }
 
        // Create layer in layermask that doesn't exist
        for(int layerIDX = 0; layerIDX < 3; layerIDX++)
        {
	        // start at layer 9th index -> first user layer
	        for (int idx = 8; idx < layersProp.arraySize;  ++idx)
	        {
		        SerializedProperty sp = layersProp.GetArrayElementAtIndex(idx);
		        // The first blank user slot wins; if no blank slot is left, the layer is not
		        // created.
		        if (sp.stringValue == "" && !layerExists[layerIDX])
		        {
			        sp.stringValue = createLayerName[layerIDX];
			        tagManager.ApplyModifiedProperties();
			        break;
		        }
	        }
        }
    }
}
