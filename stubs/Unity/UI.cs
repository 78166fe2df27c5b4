// Stand-in for the Unity engine (not Unity itself): UI, TextMesh Pro, event system and input. Input comes
// from the commands typed to the start (Host.Command).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke()
            {
                foreach (var call in listeners.ToArray()) call();
            }
        }

        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public bool raycastTarget = true;
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth, preferredHeight, minWidth, minHeight;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera and the rectangle's pivot, size and rotation are ignored, and true is
            // always returned; Unity projects the point through the camera and returns false when
            // it misses the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => FindAnyObjectByType<EventSystem>();
        // Указатель над UI только пока доставляется набранный click или drag
        public bool IsPointerOverGameObject() => Host.pointerOverUI;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
        public bool dragging;
        public GameObject pointerDrag;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        readonly Func<bool> pressed;
        internal ButtonControl(Func<bool> pressed) => this.pressed = pressed;
        public bool wasPressedThisFrame => pressed();
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => Host.mousePosition;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl(() => Host.mousePressed);
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public ButtonControl escapeKey { get; } = new ButtonControl(() => Host.escPressed);
    }
}
