/*
 * Runs a startup screen that picks which HRTF file the audio setup uses, then loads the next
 * scene. Start wires the UI events, builds one button per HRTF listed by the XML drone, and reads
 * the stored settings. If those settings hide the menu, Update counts down five seconds and moves
 * on unless Return reopens it. Three grouped toggles pick a mode: download from a URL, name a file
 * already under StreamingAssets, or pick a listed HRTF. Typed text reaches sURL, sFilename and
 * sDescription only when editing ends, and HandleAcceptButton then validates, writes the choice
 * through the drone and finishes.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using RealSpace3DXMLDrone;
using System.IO;

[AddComponentMenu("")]
public class RealSpace3D_HRTF_Entry : MonoBehaviour
{
    /// <summary>
    /// Result codes of the completion methods. eERROR_HANDLED means ValidateEntries has already
    /// shown its message, and DisplayError has no case for it or for eNO_ERROR.
    /// </summary>
    private enum eERRORS
    {
        eNO_ERROR,
        eERROR_HANDLED,
        eMISSING_URL,
        eMISSING_HRTFFILENAME,
        eMISSING_DESCRIPTION,
        eHRTFNOTFOUND,
        eINVALID_URL,
        eHRTF_FAILED_OPENFILE,
    };

    enum eTOGGLE
    {
        eURLTOGGLE, eFILENAMETOGGLE, eDEFAULTTOGGLE
    }

    enum eEDITENTRIES
    {
        eURLENTRY, eFILENAMEENRTY, eDESCRIPTIONENTRY, eDEFAULTENTRY, eALLENTRYS,
    }

    RealSpace3D_XMLDrone _xmlDrone;
    
    void Awake()
    {

    }

    [SerializeField] Button acceptButton = null;
    [SerializeField] Button cancelButton = null;
    [SerializeField] InputField urlInputField = null;
    [SerializeField] InputField hrtfFilenameInputField = null;
    [SerializeField] InputField hrtfDescInputField = null;
    [SerializeField] ToggleGroup selectionToggleGroup = null;
    [SerializeField] Toggle urlToggle = null;
    [SerializeField] Toggle filenameToggle = null;
    [SerializeField] Toggle defaultToggle = null;
    [SerializeField] Toggle showMenuToggle = null;
    [SerializeField] GameObject messageCanvas = null;
    /// <summary>
    /// Built in SetupHRTFButtons, one per entry of hrtfList and in the same order, so button i
    /// matches hrtfList[i] and sHRTFDescriptions[i].
    /// </summary>
    GameObject[] hrtfButtons = null;
    int nNumHRTFs = 0;
    /// <summary>
    /// Index into hrtfList that CompleteDefaultSelection writes out; it is set by the clicked HRTF
    /// button.
    /// </summary>
    int nHRTFSelected = 0;
    /// <summary>
    /// Countdown in seconds while the menu is hidden. Update calls DoFinish once it drops below
    /// zero, so it stays at 0 while the menu is shown.
    /// </summary>
    float timer = 0f;
    bool bShowMenu = true;

    // Used when using default HRTFs
    List<string> hrtfList = null;

    // used when enteringa user hrtf url
    string sDescription = "";
    string sFilename = "";
    string sURL = "";

    // stores a description string
    string[] sHRTFDescriptions = null;

    //-----------------------------------------------------------
    void Start()
    {
        // Setup order matters. The drone is needed by SetupHRTFButtons and SetupShowMenu.
        // Disabling all entries must come after the HRTF buttons exist, so that they start
        // disabled until a mode toggle is switched on.
        _xmlDrone = RealSpace3D_XMLDrone.Instance;

        SetupAcceptCancelButtons();
        SetupInputFields();
        SetupHRTFButtons();
        SetupToggleSelections();
        EnableEditEntries(eEDITENTRIES.eALLENTRYS, false);

        SetupShowMenu();
    }

    //-----------------------------------------------------------
    void Update()
    {
        if (Input.GetKeyDown("q"))
        {
            Application.Quit();
        }

        // Focusing a field turns its text back to black, undoing the red set by DisplayError.
        if (urlInputField.isFocused)
            urlInputField.textComponent.color = Color.black;
        if (hrtfFilenameInputField.isFocused)
            hrtfFilenameInputField.textComponent.color = Color.black;
        if (hrtfDescInputField.isFocused)
            hrtfDescInputField.textComponent.color = Color.black;


        if (!bShowMenu)
        {
            timer -= Time.deltaTime;
            // The label is looked up by name on every frame. Math.Round shows the remaining whole
            // seconds, starting at 5.
            Text theText = GameObject.Find("ContinueMessage").GetComponent<Text>();
            theText.text = "Continuing in " + Math.Round(timer);

            // hit the return key to access the menu
            if (Input.GetKeyDown(KeyCode.Return))
            {
                // Resetting the timer to 0 keeps the check below from finishing the scene while
                // the menu is open.
                bShowMenu = true;
                timer = 0f;
                transform.Find("InputCanvas").gameObject.SetActive(true);
                transform.Find("ShowMessageCanvas").gameObject.SetActive(false);
            }
        }

        // True only after the hidden-menu countdown has run out.
        if (timer < 0f)
        {
            DoFinish();
        }


    } 

    //------------------------------------------------
    private bool CheckHRTFExists(string sFile)
    {
        // File.Exists returns false for a null, empty or malformed path as well as for a missing
        // file. Each of these cases ends as eHRTFNOTFOUND.
        if (System.IO.File.Exists(sFile))
            return true;

        return false;
    }

    //-------------------------------------------
    private eERRORS CompleteURLSelection()
    {
        // you can grab an HRTF via an URL, but it will copy it to the user's DontTouch directory
        if (!ValidateEntries())
            return eERRORS.eERROR_HANDLED;

        // WWW is polled in a busy loop on the main thread, so the frame waits until the download
        // completes or fails; one that makes no progress for 10 seconds counts as an invalid URL.
        WWW www = new WWW(sURL);
        // fProgress starts at -1 so that the first poll always records a progress time.
        float fProgress = -1f, fProgressTime = 0f;
        while (!www.isDone) // make sure we finish getting the file from the internet
        {
            if (www.progress != fProgress) { fProgress = www.progress; fProgressTime = Time.realtimeSinceStartup; }
            else if (Time.realtimeSinceStartup - fProgressTime > 10f) break;
        }
        if (!www.isDone) { www.Dispose(); return eERRORS.eINVALID_URL; }

        if (!string.IsNullOrEmpty(www.error))
            return eERRORS.eINVALID_URL;

        // this code handles either pulling in a text file or a binary file
        string operationResult = www.text;
        byte[] binaryData = www.bytes;

        // break apart the filename in the URL
        int lastSlash = sURL.LastIndexOf('/');
        if (lastSlash == -1)
            return eERRORS.eINVALID_URL;

        // Everything after the last '/' becomes the saved file's name; for example, a URL ending
        // in "/hrtfs/me.bin" gives "me.bin". This local hides the sFilename field.
        string sFilename = sURL.Substring(lastSlash + 1);

        // now we'll write out the file to our directory structure
        string filePath = Application.streamingAssetsPath + "/RealSpace3D/DontTouch/" + sFilename;
        try
        {
            // FileMode.Create replaces a file of the same name. Any exception while opening or
            // writing is reported as eHRTF_FAILED_OPENFILE.
            using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
            {
                writer.Write(binaryData);
            }
        }
        catch (Exception)
        {
            return eERRORS.eHRTF_FAILED_OPENFILE;
        }

        // Set the selection for them
        _xmlDrone.WriteExposedHRTF(!showMenuToggle.isOn, true, sFilename);

        // Now we have to check to see if there is an entry in the HRTF table so that
        // it can be displayed the next time the player choose a Default HRTF from the table
        // loading the game
        string theText = hrtfList.Find(item => item == sFilename);
        // List.Find returns null when no entry equals the name, so a name and its typed
        // description are stored only if the name is not already listed.
        if (theText == null)
        {
            _xmlDrone.WriteUserHRTF(sFilename, sDescription);
        }

        return eERRORS.eNO_ERROR;
    }

    //-------------------------------------
    private eERRORS CompleteFilenameSelection()
    {
        // The HRTF file already exists in the directory, so we need to validate
        // that it exists and then complete
        if (!ValidateEntries())
            return eERRORS.eERROR_HANDLED;

        // if we reached here the HRTF file exists
        _xmlDrone.WriteExposedHRTF(!showMenuToggle.isOn, true, sFilename);

        // Now we have to check to see if there is an entry in the HRTF table so that
        // it can be displayed the next time the player choose a Default HRTF from the table
        // loading the game
        string theText = hrtfList.Find(item => item == sFilename);
        // Same rule as the URL path: the description is stored only for a file name that is not
        // already in hrtfList.
        if (theText == null)
        {
            _xmlDrone.WriteUserHRTF(sFilename, sDescription);
        }
        return eERRORS.eNO_ERROR;
    }

    //---------------------------------------
    private void CompleteDefaultSelection()
    {
        // there is no error no matter if the HRTF has been changed or not
        _xmlDrone.WriteExposedHRTF(!showMenuToggle.isOn, true, hrtfList[nHRTFSelected]);
        // HandleAcceptButton loads the next scene, because eTheError stays eNO_ERROR on this path.
    }

    //----------------------------------------
    private void DisplayError(eERRORS eTheError)
    {
        // Each error writes its message into the related input field in red. eNO_ERROR and
        // eERROR_HANDLED match no case and change nothing.
        switch (eTheError)
        {
            case eERRORS.eMISSING_URL:
                urlInputField.textComponent.color = Color.red;
                urlInputField.text = "Please enter a URL";

                break;
            case eERRORS.eMISSING_HRTFFILENAME:
                hrtfFilenameInputField.textComponent.color = Color.red;
                hrtfFilenameInputField.text = "Please enter a HRTF filename";
                break;
            case eERRORS.eMISSING_DESCRIPTION:
                hrtfDescInputField.textComponent.color = Color.red;
                hrtfDescInputField.text = "Please enter a description";
                break;
            case eERRORS.eHRTFNOTFOUND:
                hrtfFilenameInputField.textComponent.color = Color.red;
                hrtfFilenameInputField.text = "The HRTF entered could not be found. Please enter a valid HRTF filename";
                break;
            case eERRORS.eINVALID_URL:
                urlInputField.textComponent.color = Color.red;
                urlInputField.text = "The URL is invalid. Please enter a valid URL";
                break;
            // possibly permissions have been denied for this device          
            case eERRORS.eHRTF_FAILED_OPENFILE:
                urlInputField.textComponent.color = Color.red;
                urlInputField.text = "The URL failed to open. Please verify you have permission on your device to read/write files";
                break;
        }
    }

    //----------------------------------
    private void DoFinish()
    {
        // Loads the scene whose build index follows the current one. Accept, cancel and the
        // countdown all end here.
        int nLevel = Application.loadedLevel;
        Application.LoadLevel(nLevel + 1);
    }

    //-------------------------------------------
    private void EnableEditEntries(eEDITENTRIES eEditEntries, bool bFlag)
    {
        // The URL and filename entries also set the accept button, while the description entry
        // does not. eALLENTRYS loops over the nNumHRTFs buttons that have been created.
        switch (eEditEntries)
        {
            case eEDITENTRIES.eURLENTRY:
                urlInputField.GetComponent<InputField>().interactable = bFlag;
                acceptButton.interactable = bFlag;
                break;
            case eEDITENTRIES.eFILENAMEENRTY:
                hrtfFilenameInputField.GetComponent<InputField>().interactable = bFlag;
                acceptButton.interactable = bFlag;
                break;
            case eEDITENTRIES.eDESCRIPTIONENTRY:
                hrtfDescInputField.GetComponent<InputField>().interactable = bFlag;
                break;
            case eEDITENTRIES.eDEFAULTENTRY:
                for (int i = 0; i < nNumHRTFs; i++)
                    hrtfButtons[i].GetComponent<Button>().interactable = bFlag;
                break;
            case eEDITENTRIES.eALLENTRYS:
                urlInputField.GetComponent<InputField>().interactable = bFlag;
                hrtfFilenameInputField.GetComponent<InputField>().interactable = bFlag;
                hrtfDescInputField.GetComponent<InputField>().interactable = bFlag;
                for (int i = 0; i < nNumHRTFs; i++)
                    hrtfButtons[i].GetComponent<Button>().interactable = bFlag;
                acceptButton.interactable = bFlag;
                break;
        }
    }

    //--------------------------------
    private void HandleAcceptButton()
    {
        eERRORS eTheError = eERRORS.eNO_ERROR;

        if (showMenuToggle.isOn)
        {

        }

        // These are separate ifs, but the toggle group normally leaves at most one toggle on. With
        // none on, nothing is written and eTheError stays eNO_ERROR.
        if (urlToggle.isOn)
        {
            eTheError = CompleteURLSelection();
            if (eTheError != eERRORS.eNO_ERROR)
                DisplayError(eTheError);
        }

        // CompleteFilenameSelection returns only eNO_ERROR or eERROR_HANDLED. Its errors are
        // already shown by ValidateEntries, so no DisplayError call is needed here.
        if (filenameToggle.isOn)
            eTheError = CompleteFilenameSelection();

        if (defaultToggle.isOn)
            CompleteDefaultSelection();

        // Any error keeps the player on this screen to correct the entry.
        if (eTheError == eERRORS.eNO_ERROR)
            DoFinish();
    }

    //-------------------------------
    private void HandleCancelButton()
    {
        DoFinish();
    }

    //---------------------------------
    private void HandleHRTFButtonSelect(int nIndex)
    {
        // The buttons are interactable only in default mode, so HandleAcceptButton takes the
        // CompleteDefaultSelection path with this index.
        nHRTFSelected = nIndex;
        HandleAcceptButton();
    }

    //-------------------------
    private void HandleHRTFDescInputField(string sText)
    {
        // Like the URL and filename handlers, this runs on onEndEdit, so the stored value changes
        // only when editing ends, not on each keystroke.
        sDescription = sText;
    }

    //--------------------------
    private void HandleHRTFFilenameInputField(string sText)
    {
        sFilename = sText;
    }

    //-------------------------------
    private void HandleToggles(eTOGGLE eToggle)
    {
        // Everything is disabled first, then only the chosen mode's entries are enabled. When the
        // group switches modes, the toggle turning off also fires; it fails its isOn check and
        // enables nothing.
        EnableEditEntries(eEDITENTRIES.eALLENTRYS, false);
        switch (eToggle)
        {
            case eTOGGLE.eURLTOGGLE:
                if (urlToggle.isOn)
                {
                    EnableEditEntries(eEDITENTRIES.eURLENTRY, true);
                    EnableEditEntries(eEDITENTRIES.eDESCRIPTIONENTRY, true);
                }
                break;
            case eTOGGLE.eFILENAMETOGGLE:
                if (filenameToggle.isOn)
                {
                    EnableEditEntries(eEDITENTRIES.eFILENAMEENRTY, true);
                    EnableEditEntries(eEDITENTRIES.eDESCRIPTIONENTRY, true);
                }
                break;
            case eTOGGLE.eDEFAULTTOGGLE:
                if (defaultToggle.isOn)
                {
                    EnableEditEntries(eEDITENTRIES.eDEFAULTENTRY, true);
                    // Accept stays off in default mode because clicking an HRTF button accepts
                    // directly.
                    acceptButton.interactable = false;
                }
                break;
        }
    }

    //--------------------------
    private void HandleURLInputField(string sText)
    {
        sURL = sText;
    }

    

    //------------------------------
    private void SetupAcceptCancelButtons()
    {
        // RemoveAllListeners clears listeners added from script, so running this setup again does
        // not stack duplicate handlers.
        acceptButton.onClick.RemoveAllListeners();
        acceptButton.onClick.AddListener(() =>
        {
            HandleAcceptButton();
        });

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() =>
        {
            HandleCancelButton();
        });
    }

    //------------------------------
    private void SetupHRTFButtons()
    {
        float XPos = -0f;
        // Buttons are stacked 36 units apart from y = 210 in the Panel; for example, the third
        // button (i = 2) sits at 138.
        float YPos = 210f;
        float ZPos = 0f;

        // get a list of the default hrtfs loaded in the directory (can be added to by the user)
        _xmlDrone.GetHRTF_FilesAndDescriptions(out hrtfList, out sHRTFDescriptions);

        // The drone fills hrtfList and sHRTFDescriptions, and they are read in parallel by index.
        nNumHRTFs = hrtfList.Count;
        hrtfButtons = new GameObject[nNumHRTFs];

        for (int i = 0; i < nNumHRTFs; i++)
        {
            // A copy of i made for each iteration, so each listener keeps its own index instead of
            // sharing the loop variable.
            int nLocal_i = i;
            hrtfButtons[i] = Instantiate(Resources.Load("DontTouch/RS3D_HRTF_Button")) as GameObject;
            hrtfButtons[i].transform.SetParent(GameObject.Find("Panel").transform);
            hrtfButtons[i].GetComponent<RectTransform>().localPosition = new Vector3(XPos, YPos, ZPos);
            hrtfButtons[i].GetComponentInChildren<Text>().text = sHRTFDescriptions[i];
            hrtfButtons[i].GetComponent<Button>().onClick.RemoveAllListeners();
            hrtfButtons[i].GetComponent<Button>().onClick.AddListener(() =>
            {
                HandleHRTFButtonSelect(nLocal_i);
            });
            YPos -= 36.0f;
        }
    }

    //-------------------------
    private void SetupInputFields()
    {
        urlInputField.onEndEdit.RemoveAllListeners();
        urlInputField.onEndEdit.AddListener(HandleURLInputField);

        hrtfFilenameInputField.onEndEdit.RemoveAllListeners();
        hrtfFilenameInputField.onEndEdit.AddListener(HandleHRTFFilenameInputField);

        hrtfDescInputField.onEndEdit.RemoveAllListeners();
        hrtfDescInputField.onEndEdit.AddListener(HandleHRTFDescInputField);
    }

    //------------------------
    private void SetupToggleSelections()
    {
        // Registering the three toggles in one group makes them mutually exclusive.
        selectionToggleGroup.RegisterToggle(urlToggle);
        selectionToggleGroup.RegisterToggle(filenameToggle);
        selectionToggleGroup.RegisterToggle(defaultToggle);

        urlToggle.onValueChanged.RemoveAllListeners();
        // The toggle's new value is ignored; HandleToggles reads isOn itself.
        urlToggle.onValueChanged.AddListener((a) => { HandleToggles(eTOGGLE.eURLTOGGLE); });

        filenameToggle.onValueChanged.RemoveAllListeners();
        filenameToggle.onValueChanged.AddListener((a) => { HandleToggles(eTOGGLE.eFILENAMETOGGLE); });

        defaultToggle.onValueChanged.RemoveAllListeners();
        defaultToggle.onValueChanged.AddListener((a) => { HandleToggles(eTOGGLE.eDEFAULTTOGGLE); });
    }

    //-------------------------------
    private void SetupShowMenu()
    {
        bool bShowMenuBool = true;
        bool bNotExpired = true;
        string sHRTFFilename = "";

        // The call must assign all three out values, so the initial values above are always
        // overwritten.
        _xmlDrone.ReadExposedHRTFs(out bShowMenuBool, out bNotExpired, out sHRTFFilename);
        // The toggle holds the inverse of the stored flag, and the completion methods write
        // !showMenuToggle.isOn back. A ticked toggle therefore means the menu is skipped on the
        // next start.
        showMenuToggle.isOn = !bShowMenuBool;
        
        if (!bShowMenuBool)
        {
            transform.Find("InputCanvas").gameObject.SetActive(false);
            transform.Find("ShowMessageCanvas").gameObject.SetActive(true);
            bShowMenu = false;
            // Starts the countdown. Update shows "Continuing in 5", then loads the next scene
            // unless Return is pressed.
            timer = 5.0f;
        }
    }

    //-----------------------------
    private bool ValidateEntries()
    {
        if (urlToggle.isOn)
        {
            // The placeholder prompt counts as empty. The value checked is whatever onEndEdit last
            // stored.
            if (sURL == "Enter the URL obtained for your personalized HRTF" || sURL == "")
            {
                DisplayError(eERRORS.eMISSING_URL);
                return false;
            }
        }

        if (filenameToggle.isOn)
        {
            if (sFilename == "Enter HRTF Filename (RS3D personalized HRTF)" || sFilename == "")
            {
                DisplayError(eERRORS.eMISSING_HRTFFILENAME);
                return false;
            }
            // The file must already sit in StreamingAssets/RealSpace3D/DontTouch, the same folder
            // the URL path writes to.
            string filePath = Application.streamingAssetsPath + "/RealSpace3D/DontTouch/" + sFilename;
            if (!CheckHRTFExists(filePath))
            {
                DisplayError(eERRORS.eHRTFNOTFOUND);
                return false;
            }

        }

        // A description is required for both URL and filename modes; the default mode never calls
        // this method. Its error message, left in the field, counts as empty too.
        if (sDescription == "Enter a description for the HRTF" || sDescription == "Please enter a description" || sDescription == "")
        {
            DisplayError(eERRORS.eMISSING_DESCRIPTION);
            return false;
        }

        return true;
    }

}
