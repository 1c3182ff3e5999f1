/*
 * Sets up RealSpace3D logging once, when the shared instance is first built. If the RS3D_LogOn
 * preference is 1, logging is marked on, a folder under the persistent data path is created, and a
 * session header with plug-in, engine, device and application details is written to rs.log. In
 * play mode each header line is also sent to the Unity console. After that, rs3d_Log sends
 * messages to the console by type and, when asked, appends a timestamped copy to the same file.
 * The class also keeps static flags and an audio-source count that other code sets and reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using vsPlaformSwitcher = RealSpace3DPlatformSwitcher;
using vsRS3D = RealSpace3D;
using RealSpace3DXMLDrone;

namespace RealSpace3DLoggerHandler {
   public class RealSpace3D_LoggerHandler {

      /// <summary>
      /// Supplies the engine version and build date for the session header; the drone supplies the
      /// RS3D_LogOn preference.
      /// </summary>
      vsPlaformSwitcher.RealSpace3D_PlatformSwitcher _theSwitcher = null;
      /// <summary>
      /// Holds the result of the most recent listener scan and is replaced on every count request.
      /// </summary>
      vsRS3D.RealSpace3D_AudioListener[] theAudioListeners        = null;
      RealSpace3D_XMLDrone        _xmlDrone                       = null;      

      protected RealSpace3D_LoggerHandler() {
         _theSwitcher                  = vsPlaformSwitcher.RealSpace3D_PlatformSwitcher.Instance;    
         _xmlDrone                     = RealSpace3D_XMLDrone.Instance;         

         // Both builders and the drone must be assigned before CheckLogging runs, because the
         // header it may write reads the preference and formats each line through formatBuilder.
         builder                       = new StringBuilder();
         formatBuilder                 = new StringBuilder();

         CheckLogging();
      }

      /// <summary>
      /// Built on first access, so that access may create the log folder and rewrite rs.log before
      /// it returns.
      /// </summary>
      public static RealSpace3D_LoggerHandler Instance {
         get {
            if (_instance == null) {
               _instance = new RealSpace3D_LoggerHandler();               
            }
               
            return _instance;
         }
      }      

      internal void DecRS3DAudioSourceCounter() {
         // The count is static and changes only through these calls; nothing here stops it from
         // going below zero.
         nRS3DAudioSource_Count--;
      }

      internal string GetLogFile() {
         return sLogFile;
      }

      internal bool GetLoggingOn() {
         return bLoggingOn;
      }

      // *******************************
      // ***** Audio Listener Count ****
      // *******************************
      internal int GetRS3DAudioListenerCounter() {                
         // Searches the scene on each call instead of using a stored count, so the result follows
         // listeners added or removed since the last call.
         theAudioListeners = GameObject.FindObjectsOfType<vsRS3D.RealSpace3D_AudioListener>();
         return theAudioListeners.Count();
      }

      // ******************************
      // ***** Audio Source Count *****
      // ******************************
      internal int GetRS3DAudioSourceCounter() {
         return nRS3DAudioSource_Count;
      }

      internal bool GetShuttingDown() {
         return bShuttingDown;
      }

      internal void IncRS3DAudioSourceCounter() {
         nRS3DAudioSource_Count++;
      }      
         
      internal void SetLoggingOn(bool bFlag) {
         bLoggingOn = bFlag;
      }

      internal void SetShuttingDown(bool bFlag) {
         bShuttingDown = bFlag;
      }

      // ***** This produces an easier to read multi-part error message *********
      public void rs3d_Log(vsLOGTYPE kType, bool bCombined, params object[] sEntry) {
         // Reuses one builder and joins the pieces with no separator; for example ("Count: ", 3)
         // becomes "Count: 3". The result is then passed to the single-message overload.
         builder.Length = 0;
         for (int i=0;i<sEntry.Length;i++)
            builder.Append(sEntry[i]);
         sMessage = builder.ToString();
         rs3d_Log(sMessage, kType, bCombined);
      }

      /// <summary>
      /// In play mode, log, warning and error messages go to the matching Debug call and may also
      /// be written to the file. Outside play mode only important warnings and errors reach the
      /// console, and nothing is written to the file.
      /// </summary>
      public void rs3d_Log(object sMessage, vsLOGTYPE kType, bool bCombined = false)
      {
         if (Application.isPlaying)
         {
            switch (kType)
            {
               case vsLOGTYPE.kLOGTYPE_LOG:
                  Debug.Log(sMessage);
                  break;
               case vsLOGTYPE.kLOGTYPE_WARNING:
                  Debug.LogWarning(sMessage);
                  break;
               case vsLOGTYPE.kLOGTYPE_ERROR:
                  Debug.LogError(sMessage);
                  break;
               // An internal message writes nothing to the console, but it still reaches the file
               // when bCombined is true. An important warning has no case here, so in play mode it
               // too can reach only the file.
               case vsLOGTYPE.kLOGTYPE_INTERNAL: // ********** Special Call ******use when confirming a part of the solution. ****************
                  break; 
            }// end case...

            // ***** This Combines Unity Debug Messages and RS3D Internal Messages ***********        
            if (bCombined)
            {
               // sLogFile is set only by SetLogFile, which runs only when the preference turned
               // logging on, so combined writes depend on that having happened at construction.
               using (FileStream theLogFileStream = new FileStream(sLogFile, FileMode.Append, FileAccess.Write, FileShare.Write))
               // *Write and Append used.  no need to initialize file
               // *if file doesn't exit, it will create
               {
                  // Disposing the StreamWriter also closes theLogFileStream. theTextWriter keeps
                  // the disposed writer afterwards.
                  using (theTextWriter = new StreamWriter(theLogFileStream))
                  {
                     // Each appended line gets the same timestamp prefix as the header lines, so
                     // file entries can be placed in time order.
                     theTextWriter.WriteLine(FormatIt(sMessage.ToString()));
                     theTextWriter.Flush();
                  }
               }
            }
         }
         else
         {
            // Lets important warnings and errors reach the console even when the game is not
            // running.
            if (kType == vsLOGTYPE.kLOGTYPE_IMPORTANT_WARNING ) Debug.LogWarning(sMessage);
            if (kType == vsLOGTYPE.kLOGTYPE_ERROR             ) Debug.LogError(sMessage);
         }
      }// end RS3D_Log...


      // ************ PRIVATE METHODS **********************
      private void CheckLogging() {
         // Only the exact value 1 turns logging on; any other value leaves it off and skips
         // creating the file.
         if (_xmlDrone.GetPlayerPrefInt("RS3D_LogOn") == 1) {
            SetLoggingOn(true);
            SetLogFile();
            LogIt();
         }
         else SetLoggingOn(false);
      }// end CheckLogging...

      /// <summary>
      /// Prefixes the text with "- " and the local date and time, giving "- MM/dd/yyyy-hh:mm:ss "
      /// followed by the text. hh is a 12-hour clock with no AM/PM marker, so 14:05:09 is shown as
      /// 02:05:09.
      /// </summary>
      string FormatIt(string sText) {
         formatBuilder.Length = 0;
         formatBuilder.Append("- ");
         formatBuilder.Append(System.DateTime.Now.ToString("MM/dd/yyyy"));
         formatBuilder.Append("-");
         formatBuilder.Append(System.DateTime.Now.ToString("hh:mm:ss "));
         formatBuilder.Append(sText);
         sText = formatBuilder.ToString();
         return sText;
      }// end FormatIt

      // ***************** LOG THE INITIAL ENTRIES *****************
      void LogIt() {
                  
         // Opening with this constructor replaces any earlier rs.log, so each session's file
         // begins with this header.
         TextWriter theTextWriteStream = new StreamWriter(sLogFile);

         theTextWriteStream.WriteLine("          ***** RealSpace3D Log Session ****");
         theTextWriteStream.WriteLine("");
         // The console copies use the default bCombined of false, so no second stream tries to
         // append to the file while this writer holds it open. Because construction is usually
         // outside play mode, these console copies appear only when the logger is first used in
         // play mode.
         rs3d_Log("***** RealSpace3D Log Session ****", vsLOGTYPE.kLOGTYPE_LOG); // ***** Log to Console ****         
         
         // ******** RS3D PlugIn ************
         string sVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();         
         // The version comes from the assembly this code runs in, not from the engine switcher.
         theTextWriteStream.WriteLine(FormatIt(" RealSpace3D Version: "
                                                  + sVersion 
                                                  +" for Unity"));
         rs3d_Log ("***** RealSpace3D Version " 
                  + sVersion 
                  + " for Unity ****", vsLOGTYPE.kLOGTYPE_LOG);

         // ********** VS Engine ***************
         int nBuildDate     = _theSwitcher.GetBuildDate();         
         // Major and minor are joined as "major.minor"; for example 3 and 12 give "3.12".
         int nVersionMajor  = _theSwitcher.GetVersionMajor();
         int nVersionMinor  = _theSwitcher.GetVersionMinor();
         theTextWriteStream.WriteLine(FormatIt(" vsEngine Version: "
                                                  + nVersionMajor.ToString() 
                                                  +"."
                                                  +nVersionMinor.ToString()));
         rs3d_Log (" vsEngine Version: " 
                  + nVersionMajor.ToString()
                  +"." 
                  +nVersionMinor.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" vsEngine Build Date: "+nBuildDate.ToString()));
         rs3d_Log(" vsEngie Build Date: "+nBuildDate.ToString(), vsLOGTYPE.kLOGTYPE_LOG);
         theTextWriteStream.WriteLine("");  
                 
         theTextWriteStream.WriteLine(FormatIt(" Device Name: " + SystemInfo.deviceName));
         rs3d_Log (" Device Name: "                   + SystemInfo.deviceName, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Device Model: " + SystemInfo.deviceModel));
         rs3d_Log (" Device Model: "                  + SystemInfo.deviceModel, vsLOGTYPE.kLOGTYPE_LOG);

         // Each separate check writes at most one line, and only one type can match, so at most
         // one device-type line is written.
         if (SystemInfo.deviceType == DeviceType.Unknown) {
            theTextWriteStream.WriteLine(FormatIt(" Device Type: Unknown"));
            rs3d_Log (" Device Type: Unknown", vsLOGTYPE.kLOGTYPE_LOG);
         }
 
         if (SystemInfo.deviceType == DeviceType.Console) {
            theTextWriteStream.WriteLine(FormatIt(" Device Type: Console"));
            rs3d_Log (" Device Type: Console", vsLOGTYPE.kLOGTYPE_LOG);
         }

         if (SystemInfo.deviceType == DeviceType.Desktop) {
            theTextWriteStream.WriteLine(FormatIt(" Device Type: Desktop"));
            rs3d_Log (" Device Type: Desktop", vsLOGTYPE.kLOGTYPE_LOG);
         }

         if (SystemInfo.deviceType == DeviceType.Handheld) {
            theTextWriteStream.WriteLine(FormatIt(" Device Type: Handheld"));
            rs3d_Log (" Device Type: Handheld", vsLOGTYPE.kLOGTYPE_LOG);
         }
         
         theTextWriteStream.WriteLine(FormatIt(" Graphics Device Name: " 
                                                  + SystemInfo.graphicsDeviceName));
         rs3d_Log (" Graphics Device Name: "
                  + SystemInfo.graphicsDeviceName, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Graphics Device Vendor: " 
                                                  + SystemInfo.graphicsDeviceVendor));
         rs3d_Log (" Graphics Device Vendor: "
                  + SystemInfo.graphicsDeviceVendor, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Graphics Device Vendor ID: " 
                                                  + SystemInfo.graphicsDeviceVendorID.ToString()));
         rs3d_Log (" Graphics Device Vendor ID: "
                  + SystemInfo.graphicsDeviceVendorID.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Graphics Device Version: " 
                                                  + SystemInfo.graphicsDeviceVersion));
         rs3d_Log (" Graphics Device Version: " 
                  + SystemInfo.graphicsDeviceVersion, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Graphics Memory Size: " 
                                                  + SystemInfo.graphicsMemorySize.ToString()));
         rs3d_Log (" Graphics Memory Size: " 
                  + SystemInfo.graphicsMemorySize.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" OS: " + SystemInfo.operatingSystem));
         rs3d_Log (" OS: " + SystemInfo.operatingSystem, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Processor Type: " + SystemInfo.processorType));
         rs3d_Log (" Processor Type: " + SystemInfo.processorType, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Processor Count: " 
                                                  + SystemInfo.processorCount.ToString()));
         rs3d_Log (" Processor Count: " 
                  + SystemInfo.processorCount.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" System Memory Size: " 
                                                  + SystemInfo.systemMemorySize.ToString()));
         rs3d_Log (" System Memory Size: "
                  + SystemInfo.systemMemorySize.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine("");
         theTextWriteStream.WriteLine("");  
                  
         theTextWriteStream.WriteLine(FormatIt(" Target Platform: "+Application.platform));         
         rs3d_Log ("Target Platform: "
                  +Application.platform, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Target Data Path: " 
                                                  + Application.dataPath));
         rs3d_Log("Target Data Path: " 
                  +Application.dataPath, vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Target Architecture: " 
                                                  + SystemInfo.operatingSystem.ToString()));
         rs3d_Log("Target Architecture: "
                  + SystemInfo.operatingSystem.ToString(), vsLOGTYPE.kLOGTYPE_LOG);

         theTextWriteStream.WriteLine(FormatIt(" Unity Version: " + Application.unityVersion));
         rs3d_Log("Unity Version: "+Application.unityVersion, vsLOGTYPE.kLOGTYPE_LOG);

         // These checks are independent, so an editor session in play mode writes both the editor
         // line and the play line.
         if (Application.isEditor) {
            theTextWriteStream.WriteLine(FormatIt(" Application is in Unity Editor mode."));
            rs3d_Log("Application is in Unity Editor mode.", vsLOGTYPE.kLOGTYPE_LOG);
         }
         
         if (Application.isPlaying) {
            theTextWriteStream.WriteLine(FormatIt(" Application is in Unity Play mode."));
            rs3d_Log("Application is in Unity Play mode.", vsLOGTYPE.kLOGTYPE_LOG);
         }

         if (Application.isConsolePlatform) {
            theTextWriteStream.WriteLine(FormatIt(" Application is console platform."));
            rs3d_Log ("Application is console platform.", vsLOGTYPE.kLOGTYPE_LOG);
         }

         if (Application.isMobilePlatform) {
            theTextWriteStream.WriteLine(FormatIt(" Application is mobile platform."));  
            rs3d_Log ("Application is mobile platform.", vsLOGTYPE.kLOGTYPE_LOG); 
         }

         // *************** LOG OUTPUT ***************
         theTextWriteStream.WriteLine("");
         theTextWriteStream.WriteLine("");

         // Flushing before closing makes sure the whole header is on disk before any later append
         // opens the file again.
         theTextWriteStream.Flush();
         theTextWriteStream.Close();
         theTextWriteStream.Dispose();   
         
      }// end LogIt

      // **************** ESTABLISH THE LOG FILE TO BE USED ************
      void SetLogFile() {
         // ** Note **
         // ** Android Unity platform requests persistentDataPath for file locations ***
         // *** dataPath is read only ***

        sLogFile    = Application.persistentDataPath    
                     + "/RealSpace3D" 
                     + "/DontTouch";
         // Creating the directory also creates any missing parent folders, so the RealSpace3D
         // level does not need to exist first.
         DirectoryInfo dirFile = new DirectoryInfo(sLogFile);
         if (!dirFile.Exists) {
            dirFile.Create();
         }
         // The file name is added only after the folder exists, so sLogFile ends up holding the
         // full path used by both the header writer and the appends.
         sLogFile    += "/rs.log";                     
      }
     
      // *******************************************
      // *************** GLOBAL STORAGE ************
      // *******************************************
      static bool       bLoggingOn               = false;
      /// <summary>
      /// These flags and the count are static, so their values are kept for the whole process no
      /// matter how often Instance is used.
      /// </summary>
      static bool       bShuttingDown            = false;
      static int        nRS3DAudioSource_Count   = 0;    
      static RealSpace3D_LoggerHandler _instance = null; 

      /// <summary>
      /// Stays null unless logging was turned on at construction.
      /// </summary>
      string            sLogFile;         
      TextWriter        theTextWriter          = null;
      /// <summary>
      /// Passes the joined text from the params overload to the single-message overload; it is
      /// overwritten on each call.
      /// </summary>
      object            sMessage               = null;
      StringBuilder     builder                = null;
      StringBuilder     formatBuilder          = null;
   }
}
