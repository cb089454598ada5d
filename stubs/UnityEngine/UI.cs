// Stand-in for the Unity engine, not the engine: UI components (UnityEngine.UI) and UnityEvent (UnityEngine.Events).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        // A listener that throws is printed and the others still run.
        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
                try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        /// <summary>
        /// Empty for every graphic here, Image included; Unity's Image resizes its RectTransform to
        /// the sprite's pixel size.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        Sprite m_Override;
        float m_Fill = 1;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_Override ?? sprite; } set { m_Override = value; } }
        public float fillAmount { get { return m_Fill; } set { m_Fill = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public abstract class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    /// <summary>
    /// These never move or size their children, unlike Unity's layout groups.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class Mask : UIBehaviour { }
}
