/*
 * A UI Toolkit element that acts as an on/off filter chip. A click flips Value, and each Value
 * assignment toggles style classes on named child elements and raises ValueChanged with the new
 * state and the stored label text. Child parts are looked up by name on every access, so they must
 * exist in the element's UXML before Value or SetToggle is used.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class FilterToggle : VisualElement
{
    public class UxmlFactory : UnityEngine.UIElements.UxmlFactory<FilterToggle> { }

    private const string Unselected = "unselected";
    private const string Selected = "selected";
    private const string Unchecked = "unchecked";
    
    private bool _value;
    public bool Value
    {
        get => _value;
        set
        {
            _value = value;            
            CategoryCheckmark.EnableInClassList(Selected, _value);
            LabelIconContainer.EnableInClassList(Selected, _value);
            LabelIconContainer.EnableInClassList(Unselected, !_value);
            
            Checkmark.EnableInClassList(Unchecked, !_value);
            // This fires on every assignment, even when the new value equals the old one, so
            // listeners also run when Value is set to its current state.
            ValueChanged.Invoke(_value, text);
        }
    }
    public readonly UnityEvent<bool, string> ValueChanged = new();

    private Label Label => this.Q<Label>("ToggleLabel");
    private VisualElement LabelIconContainer => this.Q<VisualElement>("LabelIconContainer");
    private VisualElement Icon => this.Q<VisualElement>("ToggleIcon");
    
    private VisualElement CategoryCheckmark => this.Q<VisualElement>("ToggleCheckmark");
    private VisualElement Checkmark => this.Q<VisualElement>("Checkmark");
    
    private string text;
    /// <summary>
    /// The click callback is kept in a field so the same delegate can be passed to both
    /// RegisterCallback and UnregisterCallback.
    /// </summary>
    private EventCallback<ClickEvent> toggleClickEvent;
    
    public FilterToggle()
    {
        toggleClickEvent = _ =>
        {
            Value = !Value;
        };

    }

    ~FilterToggle()
    {
        UnregisterCallback(toggleClickEvent);
    }

    public FilterToggle(string text, Texture2D icon) : this()
    {
        SetToggle(text, icon);
    }
    
    /// <summary>
    /// This is where the click callback gets registered, so a toggle built with the parameterless
    /// constructor ignores clicks until SetToggle runs.
    /// </summary>
    public void SetToggle(string text, Texture2D icon)
    {
        this.text = text;
        Icon.style.backgroundImage = new StyleBackground(icon);
        Label.text = text;
        RegisterCallback(toggleClickEvent);
    }

    public string GetText()
    {
        return text;
    }
}
