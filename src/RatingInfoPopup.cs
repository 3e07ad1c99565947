using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays information when hovering over the rating of the mall.
/// </summary>
public class RatingInfoPopup : MonoBehaviour
{
    private VisualElement ratingInfoContainer;

    private VisualElement infoContainer;

    private void Start()
    {
        UIDocument displayScreen = GetComponentInParent<UIDocument>();

        infoContainer = displayScreen.rootVisualElement.Q<VisualElement>("InfoContainer");
        ratingInfoContainer = infoContainer.Q<VisualElement>("RatingInfoContainer");
    }

    /// <summary>
    /// Sets the information in the labels of the container.
    /// </summary>
    /// <param name="ratingVariable"></param>
    public void UpdateRatingInfo(RatingVariable ratingVariable)
    {
        ratingInfoContainer.Q<Label>("AverageShopLabel").text = $"Average shop rating: {ratingVariable.AverageShopRating:F}";
        ratingInfoContainer.Q<Label>("EmptyShopsLabel").text = $"Empty shops: {ratingVariable.EmptyShops:P}";
        ratingInfoContainer.Q<Label>("CategoryVarietyLabel").text = $"Category variety: {ratingVariable.UsedCategories} / {ratingVariable.AvailableCategories}";
    }

    /// <summary>
    /// Shows the screen at the given position.
    /// </summary>
    /// <param name="popup"></param>
    /// <param name="top"></param>
    public void Show(PopupScreens popup, StyleLength top)
    {
        infoContainer.style.display = DisplayStyle.Flex;
        infoContainer.style.top = top;
    }

    /// <summary>
    /// Hides the screen.
    /// </summary>
    public void Hide()
    {
        infoContainer.style.display = DisplayStyle.None;
    }
}
