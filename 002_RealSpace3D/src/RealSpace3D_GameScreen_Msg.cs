/*
 * Draws two immediate-mode GUI notices: a centered window with a header, a text field and an OK
 * button, and a red label near the screen center that shows for a set time. UpgradeNotification
 * opens the window by setting its flag and texts, and OnGUI redraws it on every pass until
 * ShowDialog's OK button clears the flag. SpecialNotification restarts the ShowMessage coroutine,
 * which shows the label for ten seconds and then hides it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
[ExecuteInEditMode]
public class RealSpace3D_GameScreen_Msg : MonoBehaviour
{
    public Rect buttonRect = new Rect(10, 20, 100, 20);
    public Rect dialogRect = new Rect(Screen.width / 2 - 100, Screen.height / 2 - 100, 600, 200);
    bool bShowDialog = false;
    bool bShowErrorMsg = false;
    public Rect centeredButton;
    public Rect centeredDialog;

    string sHeaderText;
    string sDialogText;
    string sMsgText;

    //---------------------------------------
    void OnGUI()
    {
        if (bShowDialog)
        {
            // Centering is recomputed on every GUI pass from the current screen size. The result
            // is kept in centeredDialog because ShowDialog reads its height.
            centeredDialog = centerDialog(dialogRect);
            GUI.Window(0, centeredDialog, ShowDialog, sHeaderText);
        }

        if (bShowErrorMsg)
        {
            GUI.contentColor = Color.red;
            // The label's top-left corner sits 100 pixels left of and above the screen center, in
            // a 200 by 200 box.
            GUI.Label(new Rect((Screen.width / 2)-100,(Screen.height/2)-100,200,200), sMsgText);
        }
    }

    //-----------------------------------------------------------------
    Rect centerDialog(Rect theDialog)
    {
        // Rect is a struct, so this changes a copy. For example, a 600-wide dialog on a 1920-wide
        // screen gets x = 660.
        theDialog.x = (Screen.width - theDialog.width) / 2;
        theDialog.y = (Screen.height - theDialog.height) / 2;
        return theDialog;
    }

    //----------------------------------------------------------------
    Rect centerRect(Rect mainRect, Rect subRect)
    {
        subRect.x = (mainRect.width - subRect.width) / 2;
        subRect.y = (mainRect.height - subRect.height) / 2;
        return subRect;
    }

    //----------------------------------------
    void ShowDialog(int nDialogID)
    {
        GUILayout.BeginVertical();
            
            // Pushes the text down by a quarter of the window height, which is 50 pixels for the
            // default 200-high dialog.
            GUILayout.Space(centeredDialog.height / 4);
            GUILayout.TextField(sDialogText);
            if (GUILayout.Button("OK")) bShowDialog = false;
        GUILayout.EndVertical();
    }

    //-----------------------------------
    IEnumerator ShowMessage(string sMsg, float fDuration)
    {
        bShowErrorMsg = true;
        sMsgText = sMsg;
        // A newer call stops this coroutine first (see SpecialNotification), so only the latest
        // message's duration hides it.
        yield return new WaitForSeconds(fDuration);
        bShowErrorMsg = false;
    }

    //--------------------------------
    internal void SpecialNotification(string sMsg)
    {
        // StopAllCoroutines ends every coroutine started on this component, not only an earlier
        // ShowMessage.
        StopAllCoroutines();
        StartCoroutine(ShowMessage(sMsg, 10f));
    }

    //--------------------------------
    internal void UpgradeNotification(string sHeader, string sMsg)
    {
        // The dialog stays open until its OK button is clicked.
        bShowDialog = true;
        sHeaderText = sHeader;
        sDialogText = sMsg;

    }

}
