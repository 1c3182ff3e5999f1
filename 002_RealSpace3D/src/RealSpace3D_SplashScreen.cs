/*
 * Draws the last text set through SetDisplayText as a white label 30 pixels above the screen's
 * bottom edge; null or empty text draws nothing.
 */
using UnityEngine;

[AddComponentMenu("")]
public class RealSpace3D_SplashScreen : MonoBehaviour
{
    string sDisplayText;

    //---------------------------------------
    void OnGUI()
    {
        if (!string.IsNullOrEmpty(sDisplayText))
        {
            GUI.contentColor = Color.white;
            GUI.Label(new Rect(10, Screen.height - 30, 600, 20), sDisplayText);
        }
    }

    //--------------------------------
    internal void SetDisplayText(string sText)
    {
        sDisplayText = sText;
    }
}
