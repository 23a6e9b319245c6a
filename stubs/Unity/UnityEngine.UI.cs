// Stand-in for the Unity engine's UI, events, event system and scene manager
// (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement).
// Nothing is drawn: the components keep what the scripts set.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>At the end of the frame the scene's builder replaces every object not kept.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Player.pendingLoad = new AsyncOperation { index = sceneBuildIndex };
            return Player.pendingLoad;
        }

        // Scenes here are known by their build index.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Unity finds the scene by name or path; here the name must be a build index written
            // in digits, or it throws FormatException.
            return LoadSceneAsync(int.Parse(sceneName));
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal int index;
        public bool allowSceneActivation = true;
        public float progress;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.black;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image;
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private ToggleGroup toggleGroup;
        private bool on;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            // Unity's setter leaves the old group and accepts null; here the toggle stays in its
            // old group's list, and null throws.
            set { toggleGroup = value; value.toggles.Add(this); }
        }

        /// <summary>Turning one on in a group turns the others off; each change is raised.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                // Unity's group, unless allowSwitchOff is set, turns its last toggle back on; here
                // it stays off.
                if (on == value) return;
                on = value;
                if (on && toggleGroup != null)
                {
                    foreach (Toggle other in toggleGroup.toggles.Where(t => t != this && t.isOn).ToList()) other.isOn = false;
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn).ToList(); }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth;
        public float preferredHeight;
    }
}
