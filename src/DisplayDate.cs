/*
 * Shows the current month name and day from two shared int variables in labels looked up in the
 * parent UI document. Start fills both once, and UpdateMonth and UpdateDay are public for later
 * refreshes.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DisplayDate : MonoBehaviour
{
    [SerializeField] private IntVariable currentMonth;
    [SerializeField] private IntVariable currentDay;
    VisualElement dateElement;
    Label monthLabel;
    Label dayLabel;

    string[] months = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

    void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        dateElement = document.rootVisualElement.Q<VisualElement>("dateElement");
        monthLabel = document.rootVisualElement.Q<Label>("monthText");
        dayLabel = document.rootVisualElement.Q<Label>("dayText");

        UpdateMonth();
        UpdateDay();
    }

    public void UpdateMonth()
    {
        monthLabel.text = NumberToMonth(currentMonth.Value);
    }

    public void UpdateDay()
    {
        dayLabel.text = currentDay.Value.ToString();
    }

    public void ShowDate()
    {
        dateElement.parent.style.display = DisplayStyle.Flex;
    }

    public void HideDate()
    {
        dateElement.parent.style.display = DisplayStyle.None;
    }

    private string NumberToMonth(int number)
    {
        // Month is 1-based: 1 gives "January" and 12 gives "December"; values outside 1 to 12
        // throw an index exception.
        return months[number - 1];
    }
}
