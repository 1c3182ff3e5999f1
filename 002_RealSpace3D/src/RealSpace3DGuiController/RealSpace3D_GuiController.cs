/*
 * Loads an editor assembly from disk at run time and calls a dialog method on one of its types
 * through reflection, so this code needs no compile-time reference to that assembly. The single
 * instance comes from Instance, and SetupGUIMethods must run before any call: it loads the
 * assembly, caches the reflected method by name in wrapperMethods, creates the object calls are
 * made on and sets the flag that IsItSafe reports. DisplayDialogComplex boxes its arguments and
 * passes them to InvokeMethod_WithReturn. That method looks up the cached method, packs any
 * trailing params arguments into an array and invokes it, turning any exception into a logged
 * warning and -1.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic; 

namespace RealSpace3DGuiController
{
    public class RealSpace3D_GuiController
    {
        /// <summary>
        /// Created lazily by Instance; the constructor is protected, so outside code gets the
        /// object only through Instance or a subclass.
        /// </summary>
        private static RealSpace3D_GuiController _instance = null;
        /// <summary>
        /// Reflected methods keyed by the name that callers pass to the invoke helpers; it stays
        /// null until SetupGUIMethods runs, so an invoke before that throws NullReferenceException
        /// outside the helpers' try blocks.
        /// </summary>
        private Dictionary<string, MethodInfo> wrapperMethods;
        /// <summary>
        /// Set to true only once SetupGUIMethods has created the target object, and nothing here
        /// sets it back to false.
        /// </summary>
        private bool bSafe = false;
        /// <summary>
        /// Target object handed to MethodInfo.Invoke; a null here only works if the wrapped method
        /// is static.
        /// </summary>
        private object objInstance = null;
        private System.Type wrapperHandler = null;

        protected RealSpace3D_GuiController()
        {
        } // end protected

        public static RealSpace3D_GuiController Instance
        {
            get
            {
                if (_instance == null )
                    _instance = new RealSpace3D_GuiController();
                return _instance;
            }
        }

        public bool IsItSafe()
        {
            return bSafe;
        } // end public

        /// <summary>
        /// The arguments are boxed in declaration order to match the (int, int) overload looked up
        /// in SetupGUIMethods, and the result is the wrapped method's int, or -1 if the call fails.
        /// </summary>
        public int DisplayDialogComplex(int nDialogID, int eNoticeType)
        {
            var input = new object[] { nDialogID, eNoticeType }; 
            return InvokeMethod_WithReturn("DisplayDialogComplex", input);
        }
        ///////////////////////////////////////////////////////////////
        public void SetupGUIMethods(string sCustomDataPath) 
        {
            // Get all the methods we need.
            string sPath = sCustomDataPath + "RealSpace3D/Editor/RealSpace3DEditor.dll";
            // The path is built by plain concatenation, so sCustomDataPath must end with a
            // separator; FileInfo.FullName makes it absolute, as Assembly.LoadFile requires an
            // absolute path.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo( sPath );
            Assembly assembly = Assembly.LoadFile( fileInfo.FullName );
            // GetType returns null when the name is not found, and the GetMethod call below then
            // throws.
            wrapperHandler = assembly.GetType("RealSpace3DEditor.RealSpace3D_GUIs");

            wrapperMethods = new Dictionary<string, MethodInfo>();
            // The explicit Type array selects only the (int, int) overload; if no such overload
            // exists GetMethod returns null, and that null is stored.
            wrapperMethods.Add("DisplayDialogComplex"
                                , wrapperHandler.GetMethod(  "DisplayDialogComplex", new System.Type[] {typeof(int), typeof(int) }));
            
            // ScriptableObject.CreateInstance requires the type to derive from ScriptableObject;
            // if it returns null, bSafe stays false and only an error is logged.
            objInstance = ScriptableObject.CreateInstance( assembly.GetType("RealSpace3DEditor.RealSpace3D_GUIs"));
            if ( objInstance != null)
                bSafe = true;
            else
                 Debug.LogError( "RS3D_GuiController::SetupGUIMethods Error on the ctor in wrapper" );
        }

        ///////////////////////////////////////////////////////////////
        private void InvokeMethod(string sMethodName, object[] input)
        {
            // A name that SetupGUIMethods did not add throws KeyNotFoundException here, outside
            // the try block.
            ParameterInfo[] methodParameters = wrapperMethods[sMethodName].GetParameters();

            bool isParamArray = false;
            if (methodParameters.Length > 0)
            {
                // A params parameter is recognised by the ParamArrayAttribute that the compiler
                // places on the last parameter.
                object[] paramArray = methodParameters[methodParameters.Length - 1].GetCustomAttributes(typeof(System.ParamArrayAttribute), false);
                isParamArray = paramArray.Length > 0;
            }

            if (isParamArray)
            {
                // The caller passes params values flat, so they are regrouped: for (int a, params
                // string[] rest) and input {1, "x", "y"}, paramIndex is 1, methodInput[0] is 1 and
                // methodInput[1] becomes string[] {"x", "y"}; input must hold at least paramIndex
                // values.
                int paramIndex = methodParameters.Length - 1;
                object[] methodInput = new object[methodParameters.Length];

                for (int i = 0; i < paramIndex; i++) 
                    methodInput[i] = input[i];

                System.Type paramArrayType = methodParameters[paramIndex].ParameterType.GetElementType();
                System.Array specialParams = System.Array.CreateInstance(paramArrayType, input.Length - paramIndex);
                for (int i = 0; i < specialParams.Length; i++) 
                    specialParams.SetValue(input[i + paramIndex], i);

                methodInput[paramIndex] = specialParams;
                input = methodInput;
            }

            // The callee's own exceptions arrive wrapped in TargetInvocationException and reach
            // the general handler; nothing is rethrown.
            try
            {
                wrapperMethods[sMethodName].Invoke(objInstance, input);
            }
            catch (System.Reflection.TargetParameterCountException e)
            { 
                Debug.LogWarning(sMethodName + " warning: " + e.Message);
            }
            catch (System.Exception e)
            { 
                Debug.LogWarning(sMethodName + " warning: " + e.Message);
            }
        } // end method

        ///////////////////////////////////////////////////////////////
        private int InvokeMethod_WithReturn(string sMethodName, object[] input)
        {
            ParameterInfo[] methodParameters = wrapperMethods[sMethodName].GetParameters();

            bool isParamArray = false;
            if (methodParameters.Length > 0)
            {
                object[] paramArray = methodParameters[methodParameters.Length - 1].GetCustomAttributes(typeof(System.ParamArrayAttribute), false);
                isParamArray = paramArray.Length > 0;
            }

            if (isParamArray)
            {
                int paramIndex = methodParameters.Length - 1;
                object[] methodInput = new object[methodParameters.Length];

                for (int i = 0; i < paramIndex; i++) 
                    methodInput[i] = input[i];

                System.Type paramArrayType = methodParameters[paramIndex].ParameterType.GetElementType();
                System.Array specialParams = System.Array.CreateInstance(paramArrayType, input.Length - paramIndex);
                for (int i = 0; i < specialParams.Length; i++) 
                    specialParams.SetValue(input[i + paramIndex], i);

                methodInput[paramIndex] = specialParams;
                input = methodInput;
            }

            try
            {
                // The unboxing cast needs an exact int return; any other return type, or a null
                // from a void method, throws inside the try and ends at -1.
                return (int)wrapperMethods[sMethodName].Invoke(objInstance, input);
            }
            catch (System.Reflection.TargetParameterCountException e)
            { 
                Debug.LogWarning(sMethodName + " warning: " + e.Message);
            }
            catch (System.Exception e)
            { 
                Debug.LogWarning(sMethodName + " warning: " + e.Message);
            }
            // -1 is the failure result, so a wrapped method that itself returns -1 looks the same
            // to callers.
            return -1;
        }
        ///////////////////////////////////////////////
    }  // end class
} // end namespace
