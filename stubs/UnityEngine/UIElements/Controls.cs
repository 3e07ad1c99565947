// Stand-in for Unity's API: the UI Toolkit controls the game's scripts and views use (TextElement, Label,
// Button, ScrollView, SliderInt, TemplateContainer) and value-change notification.
using System;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public new class UxmlFactory : UxmlFactory<TextElement> { }

        private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Label : TextElement
    {
        public new class UxmlFactory : UxmlFactory<Label> { }

        public Label() : this("") { }

        public Label(string text) { this.text = text; }
    }

    /// <summary>A Button invokes `clicked` when it receives a ClickEvent, before the ClickEvent callbacks.</summary>
    public class Button : TextElement
    {
        public new class UxmlFactory : UxmlFactory<Button> { }

        public event Action clicked;

        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            if (clickEvent != null) clicked += clickEvent;
        }

        internal override void BeforeCallbacks(EventBase evt)
        {
            if (!(evt is ClickEvent) || clicked == null) return;
            foreach (Action handler in clicked.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }
    }

    /// <summary>A ScrollView holds its content in an inner content container (there is no scrolling).</summary>
    public class ScrollView : VisualElement
    {
        public new class UxmlFactory : UxmlFactory<ScrollView> { }

        private readonly VisualElement m_Content;

        public ScrollView()
        {
            m_Content = new VisualElement { name = "unity-content-container", structural = true };
            HierarchyInsert(0, m_Content);
        }

        public override VisualElement contentContainer => m_Content;
    }

    /// <summary>The element a VisualTreeAsset is instantiated into, and a UXML template instance.</summary>
    public class TemplateContainer : VisualElement
    {
        public new class UxmlFactory : UxmlFactory<TemplateContainer> { }

        public TemplateContainer() { }

        public TemplateContainer(string templateId) { this.templateId = templateId; }

        public string templateId { get; internal set; }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }

        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is CallbackEventHandler handler)) return false;
            handler.RegisterCallback(callback);
            return true;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is CallbackEventHandler handler)) return false;
            handler.UnregisterCallback(callback);
            return true;
        }
    }

    /// <summary>An integer slider: the value is kept within lowValue..highValue; a change sends a ChangeEvent&lt;int&gt;.</summary>
    public class SliderInt : VisualElement, INotifyValueChanged<int>
    {
        public new class UxmlFactory : UxmlFactory<SliderInt> { }

        private int m_Value;
        private int m_Low;
        private int m_High = 10;

        public SliderInt() { }

        public SliderInt(int start, int end)
        {
            m_Low = start;
            m_High = end;
        }

        public int lowValue
        {
            get => m_Low;
            set
            {
                m_Low = value;
                this.value = m_Value;
            }
        }

        public int highValue
        {
            get => m_High;
            set
            {
                m_High = value;
                this.value = m_Value;
            }
        }


        public int value
        {
            get => m_Value;
            set
            {
                int clamped = Clamp(value);
                if (clamped == m_Value) return;
                int previous = m_Value;
                m_Value = clamped;
                // The event is sent even when the slider is in no panel, while Unity's fields then
                // change the value without a ChangeEvent.
                using (var evt = ChangeEvent<int>.GetPooled(previous, clamped)) SendEvent(evt);
            }
        }

        public void SetValueWithoutNotify(int newValue) => m_Value = Clamp(newValue);

        private int Clamp(int v) => Math.Clamp(v, Math.Min(m_Low, m_High), Math.Max(m_Low, m_High));
    }
}
