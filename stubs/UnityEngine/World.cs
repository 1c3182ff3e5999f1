// Stand-in for Unity (UnityEngine): the engine's own bookkeeping. The scene's objects, message
// delivery in script execution order, activation, Start, coroutines, end-of-frame destruction,
// copies of object trees with their serialized fields, and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static bool bEditor = true;
        internal static bool bPlaying;
        internal static bool bLoadingLevel;
        internal static readonly List<GameObject> theObjects = new List<GameObject>();
        internal static readonly Dictionary<Type, int> theExecutionOrder = new Dictionary<Type, int>();
        private static readonly List<(Object theObject, float fWhen)> _theDestroyQueue = new List<(Object, float)>();
        private static readonly List<CoroutineState> _theCoroutines = new List<CoroutineState>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _theMethods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Reset()
        {
            theObjects.Clear();
            _theDestroyQueue.Clear();
            _theCoroutines.Clear();
            bLoadingLevel = false;
        }

        internal static void Register(GameObject theGO)
        {
            if (!theGO._bIsAsset && !theObjects.Contains(theGO)) theObjects.Add(theGO);
        }

        internal static IEnumerable<GameObject> SceneObjects() => theObjects.Where(g => !g._bDestroyed).ToList();

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject theGO in SceneObjects())
            {
                if (!theGO.activeInHierarchy) continue;
                if (type.IsInstanceOfType(theGO)) yield return theGO;
                foreach (Component c in theGO.GetComponents(type)) yield return c;
            }
        }

        internal static int ExecutionOrder(Type t) => theExecutionOrder.TryGetValue(t, out int n) ? n : 0;

        // ------------------------------------------------------------------ messages
        internal static bool Receives(MonoBehaviour mb) => bPlaying || mb.GetType().IsDefined(typeof(ExecuteInEditMode), false);

        internal static MethodInfo FindMethod(Type t, string sName, int nArgs)
        {
            if (_theMethods.TryGetValue((t, sName, nArgs), out MethodInfo theFound)) return theFound;
            for (Type theType = t; theType != null && theType != typeof(MonoBehaviour) && theFound == null; theType = theType.BaseType)
                theFound = theType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == sName && m.GetParameters().Length == nArgs);
            return _theMethods[(t, sName, nArgs)] = theFound;
        }

        // Sends one message; an exception is logged and the engine goes on, as in Unity. The
        // editor draws every script's gizmos, in edit mode too.
        internal static void Send(MonoBehaviour mb, string sMessage, params object[] theArgs)
        {
            if (IsDead(mb) || !Receives(mb) && !(bEditor && sMessage == "OnDrawGizmos")) return;
            MethodInfo theMethod = FindMethod(mb.GetType(), sMessage, theArgs.Length);
            if (theMethod == null) return;
            try
            {
                object theResult = theMethod.Invoke(mb, theArgs);
                if (theResult is IEnumerator theRoutine) StartCoroutine(mb, theRoutine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendScriptableMessage(ScriptableObject theObject, string sMessage)
        {
            MethodInfo theMethod = null;
            for (Type t = theObject.GetType(); t != null && t != typeof(ScriptableObject) && theMethod == null; t = t.BaseType)
                theMethod = t.GetMethod(sMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            try { theMethod?.Invoke(theObject, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void SendToScripts(GameObject theGO, string sMessage, params object[] theArgs)
        {
            foreach (MonoBehaviour mb in theGO.GetComponents<MonoBehaviour>()) Send(mb, sMessage, theArgs);
        }

        private static bool IsDead(Component c) => c == null || c._bDestroyed || c.gameObject == null || c.gameObject._bDestroyed;

        private static IEnumerable<T> Ordered<T>(IEnumerable<T> theComponents) where T : Component =>
            theComponents.Select((c, i) => (c, i)).OrderBy(p => ExecutionOrder(p.c.GetType())).ThenBy(p => p.i).Select(p => p.c).ToList();

        private static List<MonoBehaviour> EnabledScripts() =>
            Ordered(SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(mb => mb._bEnabledState)).ToList();

        // Sends a frame message to every enabled script, in execution order.
        internal static void SendAll(string sMessage, bool bStartedOnly = false)
        {
            foreach (MonoBehaviour mb in EnabledScripts())
                if (mb._bEnabledState && (!bStartedOnly || mb._bStarted)) Send(mb, sMessage);
        }

        // ------------------------------------------------------------------ activation
        internal static Component AddComponent(GameObject theGO, Type t)
        {
            if (theGO == null || theGO._bDestroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid type " + t);
                return null;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type theRequired in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (theRequired != null && theGO.GetComponent(theRequired) == null) AddComponent(theGO, theRequired);

            Component c = (Component)Activator.CreateInstance(t, true);
            c._theGameObject = theGO;
            theGO._theComponents.Add(c);
            if (!theGO._bIsAsset && theGO.activeInHierarchy) Activate(new[] { c });
            return c;
        }

        // Awake (once), then OnEnable for the enabled ones, one component after the other.
        internal static void Activate(IEnumerable<Component> theComponents)
        {
            foreach (Component c in Ordered(theComponents))
            {
                if (IsDead(c) || !c.gameObject.activeInHierarchy) continue;
                if (c is Behaviour b)
                {
                    if (!b._bAwoken)
                    {
                        b._bAwoken = true;
                        if (b is MonoBehaviour mb) Send(mb, "Awake");
                    }
                    if (b.enabled && !b._bEnabledState && !IsDead(b) && b.gameObject.activeInHierarchy) EnableNow(b);
                }
                else c.OnStandInEnable();
            }
        }

        private static void EnableNow(Behaviour b)
        {
            b._bEnabledState = true;
            if (b is MonoBehaviour mb) Send(mb, "OnEnable"); else b.OnStandInEnable();
        }

        private static void DisableNow(Behaviour b)
        {
            b._bEnabledState = false;
            if (b is MonoBehaviour mb)
            {
                // Disabling the script alone stops its coroutines in this stub, because
                // EnabledChanged also ends up here; Unity keeps a disabled script's coroutines
                // running and stops them only when its GameObject is deactivated or the script is
                // destroyed.
                StopCoroutines(mb);
                Send(mb, "OnDisable");
            }
            else b.OnStandInDisable();
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (IsDead(b) || b.gameObject._bIsAsset || !b.gameObject.activeInHierarchy) return;
            if (!b._bAwoken) { Activate(new[] { b }); return; }
            if (b.enabled && !b._bEnabledState) EnableNow(b);
            else if (!b.enabled && b._bEnabledState) DisableNow(b);
        }

        private static List<GameObject> Subtree(GameObject theGO)
        {
            List<GameObject> theList = new List<GameObject> { theGO };
            foreach (Transform t in theGO.transform._theChildren.ToList()) theList.AddRange(Subtree(t.gameObject));
            return theList;
        }

        internal static void SetActive(GameObject theGO, bool bValue)
        {
            bool bWasActive = theGO.activeInHierarchy;
            List<GameObject> theWereActive = Subtree(theGO).Where(g => g.activeInHierarchy).ToList();
            theGO._bActiveSelf = bValue;
            if (theGO._bIsAsset || bWasActive == theGO.activeInHierarchy) return;
            ApplyActivation(bValue ? Subtree(theGO).Where(g => g.activeInHierarchy).ToList() : theWereActive, bValue);
        }

        internal static void HierarchyActivationChanged(GameObject theGO, bool bWasActive)
        {
            if (theGO._bIsAsset || bWasActive == theGO.activeInHierarchy) return;
            List<GameObject> theChanged = Subtree(theGO).Where(g => bWasActive || g.activeInHierarchy).ToList();
            ApplyActivation(theChanged, theGO.activeInHierarchy);
        }

        private static void ApplyActivation(List<GameObject> theGOs, bool bActive)
        {
            List<Component> theComponents = theGOs.SelectMany(g => g._theComponents).ToList();
            if (bActive) { Activate(theComponents); return; }
            foreach (Component c in Ordered(theComponents))
            {
                if (c is Behaviour b) { if (b._bEnabledState) DisableNow(b); }
                else c.OnStandInDisable();
            }
        }

        // Start, once, before a script's first FixedUpdate or Update.
        internal static void RunStarts()
        {
            for (int nPass = 0; nPass < 8; nPass++)
            {
                List<MonoBehaviour> theNew = EnabledScripts().Where(mb => !mb._bStarted && Receives(mb)).ToList();
                if (theNew.Count == 0) return;
                foreach (MonoBehaviour mb in theNew)
                {
                    if (mb._bStarted || !mb._bEnabledState) continue;
                    mb._bStarted = true;
                    Send(mb, "Start");
                }
            }
        }

        // ------------------------------------------------------------------ destruction
        internal static void QueueDestroy(Object theObject, float t) => _theDestroyQueue.Add((theObject, Time.time + t));

        internal static void ProcessDestroyQueue()
        {
            List<(Object theObject, float fWhen)> theDue = _theDestroyQueue.Where(d => d.fWhen <= Time.time).ToList();
            foreach ((Object theObject, float fWhen) d in theDue)
            {
                _theDestroyQueue.Remove(d);
                DestroyNow(d.theObject);
            }
        }

        internal static void DestroyNow(Object theObject)
        {
            if (Object.IsNull(theObject)) return;
            if (theObject is GameObject theGO) DestroyGameObject(theGO);
            else if (theObject is Transform) Debug.LogError("Can't destroy Transform component of '" + theObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (theObject is Component c) DestroyComponent(c);
            else
            {
                if (theObject is ScriptableObject so) { SendScriptableMessage(so, "OnDisable"); SendScriptableMessage(so, "OnDestroy"); }
                theObject._bDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b._bEnabledState) DisableNow(b);
                if (b._bAwoken && b is MonoBehaviour mb) Send(mb, "OnDestroy");
            }
            else c.OnStandInDisable();
            if (c is MonoBehaviour theScript) StopCoroutines(theScript);
            c._bDestroyed = true;
            c.gameObject?._theComponents.Remove(c);
        }

        private static void DestroyGameObject(GameObject theGO)
        {
            List<GameObject> theTree = Subtree(theGO);
            ApplyActivation(theTree.Where(g => g.activeInHierarchy).ToList(), false);
            foreach (GameObject g in theTree)
                foreach (Component c in g._theComponents.ToList())
                {
                    if (c is MonoBehaviour mb && mb._bAwoken) Send(mb, "OnDestroy");
                    if (c is MonoBehaviour theScript) StopCoroutines(theScript);
                    c._bDestroyed = true;
                }
            theGO.transform._theParent?._theChildren.Remove(theGO.transform);
            foreach (GameObject g in theTree)
            {
                g._bDestroyed = true;
                theObjects.Remove(g);
            }
        }

        // ------------------------------------------------------------------ coroutines
        internal class CoroutineState
        {
            internal MonoBehaviour theOwner;
            internal readonly Stack<IEnumerator> theRoutines = new Stack<IEnumerator>();
            internal object theWait;
            internal float fResumeTime;
            internal bool bDone;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour theOwner, IEnumerator theRoutine)
        {
            if (theRoutine == null) return null;
            if (!theOwner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + theOwner.name + "' is inactive!");
                return null;
            }
            CoroutineState theState = new CoroutineState { theOwner = theOwner };
            theState.theRoutines.Push(theRoutine);
            Coroutine theHandle = new Coroutine { _theState = theState };
            _theCoroutines.Add(theState);
            Advance(theState);
            return theHandle;
        }

        internal static void StopCoroutines(MonoBehaviour theOwner)
        {
            foreach (CoroutineState s in _theCoroutines.Where(s => s.theOwner == (object)theOwner).ToList())
            {
                s.bDone = true;
                _theCoroutines.Remove(s);
            }
        }

        // Runs a coroutine up to its next yield and records what it waits for.
        private static void Advance(CoroutineState theState)
        {
            while (!theState.bDone)
            {
                IEnumerator theTop = theState.theRoutines.Peek();
                bool bMore;
                try { bMore = theTop.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    bMore = false;
                    theState.theRoutines.Clear();
                }
                if (!bMore)
                {
                    if (theState.theRoutines.Count > 0) theState.theRoutines.Pop();
                    if (theState.theRoutines.Count == 0) { theState.bDone = true; _theCoroutines.Remove(theState); }
                    continue;
                }
                object theYield = theTop.Current;
                if (theYield is IEnumerator theNested) { theState.theRoutines.Push(theNested); continue; }
                theState.theWait = theYield;
                theState.fResumeTime = theYield is WaitForSeconds w ? Time.time + w.m_Seconds : Time.time;
                return;
            }
        }

        private static bool Ready(CoroutineState s)
        {
            switch (s.theWait)
            {
                case WaitForSeconds _: return Time.time >= s.fResumeTime - 1e-5f;
                case Coroutine c: return c._theState == null || c._theState.bDone;
                case WWW www: return www.isDone;
                // Every other yielded value, such as null, WaitForEndOfFrame, WaitForFixedUpdate
                // or an AsyncOperation, counts as ready at the next RunCoroutines pass in this
                // stub. Unity instead resumes these at the end of the frame, after the next fixed
                // step, or once the operation has finished.
                default: return true;
            }
        }

        internal static void RunCoroutines()
        {
            foreach (CoroutineState s in _theCoroutines.ToList())
            {
                if (s.bDone || IsDead(s.theOwner) || !s.theOwner.gameObject.activeInHierarchy) continue;
                if (Ready(s)) Advance(s);
            }
        }

        // ------------------------------------------------------------------ copies of object trees
        // Clones a tree: objects and components first, then their serialized fields (references
        // into the tree point at the copies), then, for a scene copy, Awake/OnEnable.
        internal static GameObject CloneTree(GameObject theSource, Dictionary<object, object> theMap, bool bAsAsset, string sName = null)
        {
            List<(Component, Component)> thePairs = new List<(Component, Component)>();
            GameObject theClone = CloneObjects(theSource, null, theMap, bAsAsset, thePairs);
            if (sName != null) theClone.name = sName;
            CopyFields(thePairs, theMap);
            if (!bAsAsset) AddToScene(new[] { theClone });
            return theClone;
        }

        internal static GameObject CloneObjects(GameObject theSource, Transform theParent, Dictionary<object, object> theMap, bool bAsAsset, List<(Component, Component)> thePairs)
        {
            GameObject theClone = new GameObject(theSource.name, true, theSource.transform.GetType())
            {
                layer = theSource.layer,
                tag = theSource.tag,
                hideFlags = theSource.hideFlags
            };
            theClone._bActiveSelf = theSource._bActiveSelf;
            theMap[theSource] = theClone;
            theMap[theSource.transform] = theClone.transform;
            thePairs.Add((theSource.transform, theClone.transform));
            foreach (Component c in theSource._theComponents.Where(c => !(c is Transform) && !c._bDestroyed))
            {
                Component theCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                theCopy._theGameObject = theClone;
                theCopy.hideFlags = c.hideFlags;
                theClone._theComponents.Add(theCopy);
                theMap[c] = theCopy;
                thePairs.Add((c, theCopy));
            }
            if (theParent != null)
            {
                theClone.transform._theParent = theParent;
                theParent._theChildren.Add(theClone.transform);
            }
            foreach (Transform theChild in theSource.transform._theChildren.ToList())
                CloneObjects(theChild.gameObject, theClone.transform, theMap, bAsAsset, thePairs);
            return theClone;
        }

        internal static bool bCopySceneAssets;

        internal static void CopyFields(List<(Component, Component)> thePairs, Dictionary<object, object> theMap)
        {
            foreach ((Component theFrom, Component theTo) in thePairs)
            {
                if (theFrom is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
                CopySerialized(theFrom, theTo, theMap, 0);
                if (theTo is ISerializationCallbackReceiver d) d.OnAfterDeserialize();
            }
        }

        // Registers copied trees in the scene and wakes them as a scene load does.
        internal static void AddToScene(IEnumerable<GameObject> theRoots)
        {
            List<GameObject> theAll = theRoots.SelectMany(Subtree).ToList();
            foreach (GameObject g in theAll) { g._bIsAsset = false; Register(g); }
            Activate(theAll.Where(g => g.activeInHierarchy).SelectMany(g => g._theComponents).ToList());
        }

        private static bool IsSerializedField(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        internal static void CopySerialized(object theFrom, object theTo, Dictionary<object, object> theMap, int nDepth)
        {
            for (Type t = theFrom.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f)) f.SetValue(theTo, CopyValue(f.GetValue(theFrom), f.FieldType, theMap, nDepth));
        }

        // A deep copy of the value; references to Unity objects in the copied tree are remapped.
        private static object CopyValue(object theValue, Type t, Dictionary<object, object> theMap, int nDepth)
        {
            // A null field whose type is a serializable plain class stays null in the copy here.
            // Unity's serializer does not keep null for such classes, so the copy would get a
            // fresh default instance instead.
            if (theValue == null) return null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (theMap.TryGetValue(theValue, out object theMapped)) return theMapped;
                // A scene copy takes along the meshes, materials and clips that the scene made
                // itself, as Unity saves them with the scene; file assets stay shared.
                if (!bCopySceneAssets || theValue is GameObject || theValue is Component || ((Object)theValue)._bIsFileAsset || Object.IsNull((Object)theValue)) return theValue;
                Object theAssetCopy = ((Object)theValue).CloneAsset();
                theAssetCopy.name = ((Object)theValue).name;
                return theMap[theValue] = theAssetCopy;
            }
            // A struct is returned as it stands, so a list or array held inside a serializable
            // struct stays shared between the source and the copy in this stub. Unity serializes
            // that struct's fields into separate copies.
            if (t == typeof(string) || t.IsValueType) return theValue;
            if (t.IsArray)
            {
                Array theFrom = (Array)theValue;
                Array theTo = Array.CreateInstance(t.GetElementType(), theFrom.Length);
                for (int i = 0; i < theFrom.Length; i++) theTo.SetValue(CopyValue(theFrom.GetValue(i), t.GetElementType(), theMap, nDepth), i);
                return theTo;
            }
            if (t.IsGenericType)
            {
                IList theTo = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)theValue) theTo.Add(CopyValue(o, t.GetGenericArguments()[0], theMap, nDepth));
                return theTo;
            }
            if (nDepth > 7) return null;
            object theCopy = Activator.CreateInstance(t, true);
            CopySerialized(theValue, theCopy, theMap, nDepth + 1);
            return theCopy;
        }

        // ------------------------------------------------------------------ levels
        internal static readonly List<(string sName, Action theBuild)> theLevels = new List<(string, Action)>();
        internal static int nLoadedLevel;
        private static readonly Queue<int> _thePendingLevels = new Queue<int>();

        internal static string LevelName(int n) => n >= 0 && n < theLevels.Count ? theLevels[n].sName : "";

        internal static void RequestLevel(int nLevel)
        {
            if (nLevel < 0 || nLevel >= theLevels.Count)
            {
                Debug.LogError("Scene with build index: " + nLevel + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            _thePendingLevels.Enqueue(nLevel);
        }

        internal static void RequestLevel(string sName) => RequestLevel(theLevels.FindIndex(l => l.sName == sName));

        // A requested level is loaded at the end of the frame: the old scene's objects go, the
        // host builds the new one, sceneLoaded is raised.
        // Each request of the frame is loaded in turn, as Unity queues them.
        internal static void LoadPendingLevel()
        {
            if (_thePendingLevels.Count == 0) return;
            int nLevel = _thePendingLevels.Dequeue();
            bLoadingLevel = true;
            foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null)) DestroyNow(g);
            nLoadedLevel = nLevel;
            theLevels[nLevel].theBuild?.Invoke();
            bLoadingLevel = false;
            SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
            LoadPendingLevel();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
