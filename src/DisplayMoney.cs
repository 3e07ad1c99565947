/*
 * Keeps a label showing the mall's money as a whole-number currency amount. The label is redrawn
 * on each change of the money variable and once in Start, so it is correct before the first
 * change.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays how much money the player has.
/// </summary>
public class DisplayMoney : MonoBehaviour
{
    [SerializeField]
    private FloatVariable mallMoney;

    [SerializeField]
    private GameEvent showMoneyScreen;

    private Label moneyLabel;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();

        moneyLabel = screen.rootVisualElement.Q<Label>("moneyText");
        mallMoney.valueChanged.AddListener(UpdateMoney);

        UpdateMoney();
    }

    private void UpdateMoney()
    {
        moneyLabel.text = mallMoney.Value.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
    }
}
