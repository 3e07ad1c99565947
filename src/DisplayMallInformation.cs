/*
 * Shows the mall's rating with a trend indicator, overall customer satisfaction and the number of
 * active shops, plus a rating breakdown popup on hover. Start queries the UI elements, draws the
 * current values once and subscribes to rating, satisfaction and empty-contract changes, so each
 * part redraws itself. Pointer enter and leave on the rating container show or hide the
 * RatingInfoPopup. The showInformation flag lets rating changes refresh that popup while it is
 * open. Display and Hide only toggle the parent container.
 */
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Displays information about the current status of the mall: Rating, satisfaction etc.
/// </summary>
public class DisplayMallInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField]
    private IntVariable mallRating;

    [SerializeField]
    private RatingVariable ratingVariable;

    [SerializeField]
    private LotInformationList lotInformationList;

    [SerializeField]
    private CustomersSatisfaction customersSatisfaction;

    [SerializeField]
    private IntVariable mallRatingTrend;

    [SerializeField]
    private Color trendRisingColor;

    [SerializeField]
    private Color trendFallingColor;

    [SerializeField]
    private Color trendStayingColor;

    private VisualElement mallInfoContainer;

    private RatingElement ratingElement;

    private VisualElement mallRatingTrendIndicator;

    private VisualElement ratingContainer;

    private SatisfactionBar customerSatisfactionBar;

    private SatisfactionBar shopSatisfactionBar;

    private RatingInfoPopup informationPopup;

    private Label activeShopsLabel;

    /// <summary>
    /// True between pointer enter and pointer leave on the rating container.
    /// </summary>
    private bool showInformation;

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();
        mallInfoContainer = screen.rootVisualElement.Q<VisualElement>("MallInfoContainer");

        ratingElement = mallInfoContainer.Q<RatingElement>();
        ratingElement.UpdateRating(mallRating.Value);

        mallRating.valueChanged.AddListener(RatingChanged);

        mallRatingTrendIndicator = mallInfoContainer.Q<VisualElement>("RatingTrendIndicator");

        customerSatisfactionBar = mallInfoContainer.Q<VisualElement>("CustomerSatisfaction").Q<SatisfactionBar>();
        // Satisfaction is scaled to a whole percentage and truncated by the int cast, so 0.756
        // becomes 75.
        customersSatisfaction.OverallCustomerSatisfactionChanged.AddListener(() => customerSatisfactionBar.SetSatisfaction((int)(customersSatisfaction.OverallSatisfaction * 100)));
        customerSatisfactionBar.SetSatisfaction((int)(customersSatisfaction.OverallSatisfaction * 100));

        activeShopsLabel = mallInfoContainer.Q<Label>("ActiveShopsLabel");

        lotInformationList.EmptyContractsChanged.AddListener(EmptyShopsChanged);
        // Called once with the current count so the label is filled before the first change event.
        EmptyShopsChanged(lotInformationList.EmptyContracts);

        // Searched from the parent transform, so the popup component can sit beside this one
        // rather than under it.
        informationPopup = transform.parent.GetComponentInChildren<RatingInfoPopup>();

        ratingContainer = mallInfoContainer.Q<VisualElement>("MallRating");

        ratingContainer.RegisterCallback<PointerEnterEvent>(ShowRatingDescription);
        ratingContainer.RegisterCallback<PointerLeaveEvent>(HideRatingDescription);
    }

    private void OnDestroy()
    {
        mallRating.valueChanged.RemoveListener(RatingChanged);
        lotInformationList.EmptyContractsChanged.RemoveListener(EmptyShopsChanged);
    }

    /// <summary>
    /// Shows the screen.
    /// </summary>
    public void Display()
    {
        mallInfoContainer.parent.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Hides the screen.
    /// </summary>
    public void Hide()
    {
        mallInfoContainer.parent.style.display = DisplayStyle.None;
    }

    private void RatingChanged()
    {
        ratingElement.UpdateRating(mallRating.Value);

        // A positive trend tints the indicator and shows it upright, and a negative trend flips it
        // vertically with a y scale of -1. A zero trend only changes the tint and keeps whatever
        // scale was last set.
        if (mallRatingTrend.Value > 0)
        {
            mallRatingTrendIndicator.style.unityBackgroundImageTintColor = trendRisingColor;
            mallRatingTrendIndicator.style.scale = new Scale(new Vector2(1, 1));
        }
        else if (mallRatingTrend.Value < 0)
        {
            mallRatingTrendIndicator.style.unityBackgroundImageTintColor = trendFallingColor;
            mallRatingTrendIndicator.style.scale = new Scale(new Vector2(1, -1));
        }
        else
        {
            mallRatingTrendIndicator.style.unityBackgroundImageTintColor = trendStayingColor;
        }

        if (showInformation)
        {
            informationPopup.UpdateRatingInfo(ratingVariable);
        }
    }

    private void EmptyShopsChanged(int emptyShops)
    {
        int contractCount = lotInformationList.CountContracts();
        // For example, 8 contracts with 3 empty show "Active shops: 5 / 8".
        activeShopsLabel.text = $"Active shops: {contractCount - emptyShops} / {contractCount}";
    }

    private void ShowRatingDescription(PointerEnterEvent evt)
    {
        // m13 is the vertical translation of the container's world matrix, which is used as the
        // popup's top offset.
        informationPopup.Show(PopupScreens.Rating, ratingContainer.worldTransform.m13);
        informationPopup.UpdateRatingInfo(ratingVariable);
        showInformation = true;
    }

    private void HideRatingDescription(PointerLeaveEvent evt)
    {
        informationPopup.Hide();
        showInformation = false;
    }
}
