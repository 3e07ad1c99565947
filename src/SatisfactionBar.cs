/*
 * Displays a satisfaction percentage on the child elements "Bar" and "Smiley". The bar's width
 * follows the percentage, capped at 100, its colour is sampled from a five-key gradient, and the
 * face is picked from five sprites. Sprites and gradient are built once in the constructor, so
 * SetSatisfaction only looks them up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

public class SatisfactionBar : VisualElement
{
    private VisualElement Bar => this.Q<VisualElement>("Bar");
    private VisualElement Smiley => this.Q<VisualElement>("Smiley");

    private readonly List<StyleBackground> smileys = new List<StyleBackground>();
    private readonly Gradient gradient = new Gradient();

    public SatisfactionBar()
    {
        var smileySuperAngry = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/SatisfactionSmileys/Smiley_SuperAngry.png").WaitForCompletion();
        var smileyAngry = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/SatisfactionSmileys/Smiley_Angry.png").WaitForCompletion();
        var smileyAverage = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/SatisfactionSmileys/Smiley_Average.png").WaitForCompletion();
        var smileyHappy = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/SatisfactionSmileys/Smiley_Happy.png").WaitForCompletion();
        var smileySuperHappy = Addressables.LoadAssetAsync<Sprite>("Assets/Sprites/UI/SatisfactionSmileys/Smiley_SuperHappy.png").WaitForCompletion();
        
        // Insertion order is the index order SetSatisfaction relies on, from most angry at 0 to
        // most happy at 4.
        smileys.Add(new StyleBackground(smileySuperAngry));
        smileys.Add(new StyleBackground(smileyAngry));
        smileys.Add(new StyleBackground(smileyAverage));
        smileys.Add(new StyleBackground(smileyHappy));
        smileys.Add(new StyleBackground(smileySuperHappy));
        
        var color1 = new Color(181f / 256f, 78f / 256f, 68f / 256f); //dark red
        var color2 = new Color(243f / 256f, 146f / 256f, 28f / 256f); //orange
        var color3 = new Color(255f / 256f, 200f / 256f, 112f / 256f); //yellow
        var color4 = new Color(142f / 256f, 188f / 256f, 113f / 256f); //green
        var color5 = new Color(36f / 256f, 91f / 256f, 75f / 256f); //dark green

        // All alpha keys are 1, so every sampled colour is fully opaque.
        var gradientAlphaKeys = new GradientAlphaKey[5];
        gradientAlphaKeys[0] = new GradientAlphaKey(1.0f, 0.0f);
        gradientAlphaKeys[1] = new GradientAlphaKey(1.0f, 0.25f);
        gradientAlphaKeys[2] = new GradientAlphaKey(1.0f, 0.5f);
        gradientAlphaKeys[3] = new GradientAlphaKey(1.0f, 0.75f);
        gradientAlphaKeys[4] = new GradientAlphaKey(1.0f, 1.0f);
        
        var gradientColorKeys = new  GradientColorKey[5];
        // Keys sit at quarter steps, so 50 percent evaluates to exactly color3, and values in
        // between blend the two neighbouring keys.
        gradientColorKeys[0] = new GradientColorKey(color1, 0.0f);
        gradientColorKeys[1] = new GradientColorKey(color2, 0.25f);
        gradientColorKeys[2] = new GradientColorKey(color3, 0.50f);
        gradientColorKeys[3] = new GradientColorKey(color4, 0.75f);
        gradientColorKeys[4] = new GradientColorKey(color5, 1.0f);
        
        gradient.SetKeys(gradientColorKeys, gradientAlphaKeys);
    }

    public void SetSatisfaction(int percentage)
    {
        // Integer division truncates, so 0 to 14 give index 0, 15 to 39 give 1, 40 to 64 give 2,
        // 65 to 89 give 3 and 90 to 100 give 4: each face covers the percentages around its
        // gradient key.
        Smiley.style.backgroundImage = smileys[(percentage + 10) / 25]; //shift the percentage to align the breakpoints with the elements in the list
        Bar.style.width = new Length(Mathf.Min(percentage, 100), LengthUnit.Percent);
        Bar.style.backgroundColor = gradient.Evaluate(percentage / 100f);
    }

    [Preserve]
    public new class UxmlFactory : UxmlFactory<SatisfactionBar>
    {
    }
}
