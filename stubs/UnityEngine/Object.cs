// Stand-in for Unity (UnityEngine): Object, its null rules, destruction, lookup and Instantiate,
// ScriptableObject and the attributes that scripts carry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int _nNextInstanceID = 0;
        private readonly int _nInstanceID = System.Threading.Interlocked.Increment(ref _nNextInstanceID);
        private string _sName = "";
        internal bool _bDestroyed;
        internal bool _bIsFileAsset;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _sName;
        internal virtual void SetName(string sName) { _sName = sName; }

        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._bDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool bA = IsNull(a), bB = IsNull(b);
            if (bA || bB) return bA && bB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object o)
        {
            if (o is Object theOther) return this == theOther;
            if (o == null) return _bDestroyed;
            return false;
        }

        public override int GetHashCode() => _nInstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Destroy takes effect at the end of the frame; in edit mode Unity refuses it.
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (!Application.isPlaying)
            {
                Debug.LogError("Destroy may not be called from edit mode! Use DestroyImmediate instead.\nDestroying an object in edit mode destroys it permanently.");
                return;
            }
            World.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is not passed on, so this overload acts like the one-argument
        /// form; Unity refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => World.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => World.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => World.FindObjects(typeof(T)).Cast<T>().ToArray();

        // The array's runtime type is the requested type, so "as T[]" works as in Unity.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> theFound = World.FindObjects(type).ToList();
            Array theArray = Array.CreateInstance(type, theFound.Count);
            for (int i = 0; i < theFound.Count; i++) theArray.SetValue(theFound[i], i);
            return (Object[])theArray;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject theSource = original as GameObject ?? (original as Component)?.gameObject;
            if (theSource == null) return original.CloneAsset();

            Dictionary<object, object> theMap = new Dictionary<object, object>();
            GameObject theClone = World.CloneTree(theSource, theMap, false, theSource.name + "(Clone)");
            return original is GameObject ? theClone : (Object)theMap[original];
        }

        // Assets other than GameObjects (materials, meshes, clips) are copied field by field.
        internal virtual Object CloneAsset()
        {
            Object theCopy = (Object)MemberwiseClone();
            theCopy.name = name + "(Clone)";
            return theCopy;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject theObject = (ScriptableObject)Activator.CreateInstance(type, true);
            World.SendScriptableMessage(theObject, "Awake");
            World.SendScriptableMessage(theObject, "OnEnable");
            return theObject;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        /// <summary>
        /// The order argument is dropped and no componentOrder is kept, unlike Unity, which exposes
        /// the order.
        /// </summary>
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; }
        public string componentMenu { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
