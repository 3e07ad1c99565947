/*
 * Shows a rating by switching each child of "StarsContainer" between a filled star and a
 * placeholder sprite. Both sprites are loaded synchronously once and wrapped as reusable
 * backgrounds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

public class RatingElement : VisualElement
{
    private const string Invisible = "invisible";

    private StyleBackground starImage;
    private StyleBackground starPlaceholderImage;

    private List<VisualElement> Stars => this.Q<VisualElement>("StarsContainer").Children().ToList();

    public RatingElement()
    {
        var star = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/UI_Star.png").WaitForCompletion();
        var starPlaceholder = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/UI_Star_Placeholder.png").WaitForCompletion();
        
        starImage = new StyleBackground(star);
        starPlaceholderImage = new StyleBackground(starPlaceholder);
    }

    public void UpdateRating(int rating)
    {
        var i = 0;
        // The first `rating` children get the filled star. With five stars and rating 3, indices 0
        // to 2 are filled and 3 to 4 show placeholders; zero or negative leaves all placeholders,
        // and values above the count fill every star.
        foreach (var star in Stars)
        {
            if (i < rating)
            {
                star.style.backgroundImage = starImage;
            }
            else
            {
                star.style.backgroundImage = starPlaceholderImage;
            }
            i++;
        }
    }

    [Preserve]
    public new class UxmlFactory : UxmlFactory<RatingElement>
    {
    }
}
