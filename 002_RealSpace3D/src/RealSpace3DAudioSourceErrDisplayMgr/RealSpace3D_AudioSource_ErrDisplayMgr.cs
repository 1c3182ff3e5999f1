/*
 * Keeps one process-wide count of shown error displays behind a lazily created shared instance.
 * Callers raise it with SetDisplayShownCount and read it with GetDisplayShownCount.
 */
using vsLogger = RealSpace3DLoggerHandler;

namespace RealSpace3DAudioSourceErrDisplayMgr {
   public class RealSpace3D_AudioSource_ErrDisplayMgr {

      protected RealSpace3D_AudioSource_ErrDisplayMgr() {         
      }

      public static RealSpace3D_AudioSource_ErrDisplayMgr Instance {
         get {
            // The instance is built on first access and reused afterwards; the count itself is
            // static, so it does not depend on which instance is used.
            if (_instance == null) _instance = new RealSpace3D_AudioSource_ErrDisplayMgr();
            
            return _instance;
         }
      }

      internal void SetDisplayShownCount() {
         nErrorDisplayCount++;
      }

      /// <summary>
      /// The count starts at -1, so it reads -1 before any SetDisplayShownCount call, 0 after the
      /// first and 2 after the third.
      /// </summary>
      internal int GetDisplayShownCount() {
         return nErrorDisplayCount;
      }
      // *******************************************
      // *************** GLOBAL STORAGE ************
      // *******************************************
      static int             nErrorDisplayCount        = -1;
      static RealSpace3D_AudioSource_ErrDisplayMgr             _instance = null;     
   }
}
