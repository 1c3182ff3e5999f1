/*
 * Shows a three-button Unity dialog asking what to do with a file that changed on disk during the
 * edit session. The dialog's title is picked by the notice type, and the method returns the index
 * of the button Unity reports.
 */
using RealSpace3DXMLDrone;
using UnityEditor;
using UnityEngine;

namespace RealSpace3DEditor
{
    public class RealSpace3D_GUIs : Editor
    {
        /// <summary>
        /// The values 0 and 1 are the integers callers pass as nNoticeType.
        /// </summary>
        private enum eNOTICETYPE {  eNOTICETYPE_USER_RCS = 0, eNOTICETYPE_USER_PRESETS = 1 };

        /// <summary>
        /// The private constructor stops code outside this class from creating it with new.
        /// </summary>
        private RealSpace3D_GUIs() { }

        //----------------------------------------------
        public int DisplayDialogComplex(int nDialogID, int nNoticeType)
        {
            string sTitle = "Notice: ";
            string sMsg = "What would you like to do to the modified file on disk?";
            string sButton1 = "Overwrite";
            string sButton2 = "Merge";
            string sButton3 = "Keep";

            // Any notice type other than 0 or 1 keeps the generic "Notice: " title.
            if (nNoticeType == (int)eNOTICETYPE.eNOTICETYPE_USER_RCS)
                sTitle = "File Conflict Notice: File hrtf-urc-jjh2-9 (User created VirtualRoom Reflection Coefficients) has been modified/changed externally during this edit session.";

            if (nNoticeType == (int)eNOTICETYPE.eNOTICETYPE_USER_PRESETS)
                sTitle = "File Conflict Notice: File hrtf-up-ahg9 (User created VirtualRoom Presets) has been modified/changed externally during this edit session.";


            // Unity returns 0 for Overwrite, 1 for Merge and 2 for Keep, and closing the dialog
            // with Escape gives the second button's index, 1.
            return EditorUtility.DisplayDialogComplex(sTitle, sMsg, sButton1, sButton2, sButton3);
        }
    }
}
