// Stand-in for the game engine's UI, event system and events: value holders, selection and submit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public struct ColorBlock
    {
        public Color selectedColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        // The engine's default tint for a selected control.
        public ColorBlock colors = new ColorBlock { selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f) };
        public Image image => GetComponent<Image>();

        public void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped in this stub, while Unity keeps it so handlers can read the
        /// current selection and input module from the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class StandaloneInputModule : MonoBehaviour
    {
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; internal set; }
        [NonSerialized] GameObject selected;

        // Selecting the object already selected does nothing.
        public void SetSelectedGameObject(GameObject selection)
        {
            if (selection == selected) return;
            selected = selection;
            if (selection == null) return;
            // Only the new object's select handlers run in this stub; Unity also sends a deselect
            // event to the object that loses the selection.
            foreach (var handler in selection.components.OfType<ISelectHandler>().ToArray())
                handler.OnSelect(new BaseEventData(this));
        }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        // Submit clicks the selected button when it is interactable and active.
        void Update()
        {
            if (selected == null || !selected.activeInHierarchy) return;
            if (!Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.KeypadEnter) && !Input.GetKeyDown(KeyCode.Space) && !Input.GetKeyDown(KeyCode.Joystick1Button0)) return;
            var button = selected.GetComponent<UI.Button>();
            if (button != null && button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
        }
    }
}
