// Stand-in for Unity (UnityEngine.UI and UnityEngine.Events): the uGUI components as state and
// events; nothing is drawn. The host "clicks" by invoking the events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added from code are held; Unity's UnityEvent also calls the persistent
        /// listeners set up in the inspector, which this stub has none of.
        /// </summary>
        private readonly List<UnityAction> _theListeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _theListeners.Add(call);
        public void RemoveListener(UnityAction call) => _theListeners.Remove(call);
        public void RemoveAllListeners() => _theListeners.Clear();
        public void Invoke() { foreach (UnityAction a in _theListeners.ToList()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _theListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _theListeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _theListeners.Remove(call);
        public void RemoveAllListeners() => _theListeners.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _theListeners.ToList()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        private string _sText = "";
        public string text
        {
            get => _sText;
            set
            {
                if (_sText == value) return;
                _sText = value ?? "";
                // Writing each change to the host log is the stub's own doing; Unity's Text keeps
                // no such log.
                if (Application.isPlaying && isActiveAndEnabled) UnityHost.Record("UI Text " + name + ": " + _sText);
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        private bool _bIsOn;
        private ToggleGroup _theGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => _theGroup;
            set { _theGroup?.UnregisterToggle(this); _theGroup = value; _theGroup?.RegisterToggle(this); }
        }

        // Switching on turns the others of the group off; each change raises onValueChanged.
        public bool isOn
        {
            get => _bIsOn;
            set
            {
                if (_bIsOn == value) return;
                if (!value && _theGroup != null && !_theGroup.allowSwitchOff && _theGroup.ActiveToggles().All(t => t == this)) return;
                _bIsOn = value;
                if (value) _theGroup?.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        private readonly List<Toggle> _theToggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (_theToggles.Contains(toggle)) return;
            _theToggles.Add(toggle);
            if (toggle.group != this) toggle.group = this;
        }

        public void UnregisterToggle(Toggle toggle) => _theToggles.Remove(toggle);
        public IEnumerable<Toggle> ActiveToggles() => _theToggles.Where(t => t.isOn);

        public void NotifyToggleOn(Toggle toggle)
        {
            bool bAllow = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in _theToggles.Where(t => t != toggle && t.isOn).ToList()) t.isOn = false;
            allowSwitchOff = bAllow;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] private Text m_TextComponent;
        private string _sText = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused { get; set; }

        public Text textComponent
        {
            // With no Text assigned this finds one among the children or adds one to the object,
            // whereas Unity's property just returns null.
            get => m_TextComponent ?? (m_TextComponent = GetComponentInChildren<Text>() ?? gameObject.AddComponent<Text>());
            set => m_TextComponent = value;
        }

        public string text { get => _sText; set => _sText = value ?? ""; }
    }
}
