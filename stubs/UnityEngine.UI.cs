// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): not Unity, only the members the
// game's scripts call. Nothing is drawn; the host's `show` prints texts and sprites.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI events and graphics; Scrollbar.size here keeps any value, where Unity
    /// clamps it to the 0 to 1 range.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_listAction = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_listAction.Add(call); }
        public void Invoke() { foreach (UnityAction call in m_listAction.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Scrollbar : Behaviour
    {
        public float size;
    }
}
