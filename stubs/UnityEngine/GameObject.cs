// Stand-in for Unity (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and coroutines.
// The message rules (Awake, OnEnable, Start, OnDisable, OnDestroy) live in World.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _theComponents = new List<Component>();
        private readonly Transform _theTransform;
        internal bool _bActiveSelf = true;
        internal bool _bIsAsset;

        /// <summary>
        /// Any int is kept here, whereas Unity refuses layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws for a tag that is not defined in its
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            World.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        // An object made by the stand-in itself (prefab assets, clones): not yet in the scene.
        internal GameObject(string name, bool bIsAsset, Type transformType = null)
        {
            this.name = name;
            _bIsAsset = bIsAsset;
            _theTransform = CreateTransform(transformType ?? typeof(Transform));
        }

        private Transform CreateTransform(Type t)
        {
            Transform theTransform = (Transform)Activator.CreateInstance(t, true);
            theTransform._theGameObject = this;
            _theComponents.Add(theTransform);
            return theTransform;
        }

        public Transform transform => _theTransform;
        public GameObject gameObject => this;
        public bool activeSelf => _bActiveSelf;
        public bool activeInHierarchy => _bActiveSelf && (_theTransform.parent == null || _theTransform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => World.SetActive(this, value);
        public bool CompareTag(string sTag) => tag == sTag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);

        public Component GetComponent(Type type) => _theComponents.FirstOrDefault(c => !c._bDestroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => _theComponents.Where(c => !c._bDestroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => _theComponents.Where(c => !c._bDestroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => (Component)GetComponentsInChildren(type, false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> theFound = new List<Component>();
            Collect(this, type, includeInactive, theFound);
            return theFound.ToArray();
        }

        private static void Collect(GameObject theGO, Type type, bool includeInactive, List<Component> theFound)
        {
            if (!includeInactive && !theGO.activeInHierarchy) return;
            theFound.AddRange(theGO.GetComponents(type));
            foreach (Transform theChild in theGO.transform._theChildren.ToList()) Collect(theChild.gameObject, type, includeInactive, theFound);
        }

        /// <summary>
        /// There is no active check here, so the nearest match on any object up the chain is
        /// returned, whereas Unity skips components on inactive objects unless asked to include
        /// them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T theFound = t.gameObject.GetComponent<T>();
                if (theFound != null && !(theFound is Object o && IsNull(o))) return theFound;
            }
            return default(T);
        }

        // Finds an active object by name, or by path from a root ("a/b").
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string sPath = name.TrimStart('/');
                int nSlash = sPath.IndexOf('/');
                foreach (GameObject theRoot in World.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == sPath.Substring(0, nSlash)))
                {
                    Transform theFound = theRoot.transform.Find(sPath.Substring(nSlash + 1));
                    if (theFound != null && theFound.gameObject.activeInHierarchy) return theFound.gameObject;
                }
                return null;
            }
            return World.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

    }

    public class Component : Object
    {
        internal GameObject _theGameObject;

        public GameObject gameObject => _theGameObject;
        public Transform transform => _theGameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        internal override string GetName() => _theGameObject != null ? _theGameObject.name : base.GetName();
        internal override void SetName(string sName) { if (_theGameObject != null) _theGameObject.name = sName; else base.SetName(sName); }

        public bool CompareTag(string sTag) => gameObject.tag == sTag;
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        // The stand-in's own components (audio, physics) follow their enabled state through these.
        internal virtual void OnStandInEnable() { }
        internal virtual void OnStandInDisable() { }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        internal bool _bAwoken;
        internal bool _bEnabledState;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                World.EnabledChanged(this);
            }
        }

        // False until OnEnable has been sent, as in Unity (so false during Awake).
        public bool isActiveAndEnabled => _bEnabledState && !_bDestroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _bStarted;
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
        public void StopAllCoroutines() => World.StopCoroutines(this);

    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal World.CoroutineState _theState;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

}
