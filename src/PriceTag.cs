/*
 * Shows a floating price label at the mouse that drifts upward and fades out, then destroys its
 * own GameObject. Awake places the object at the pointer's world position with z fixed at -5.
 * ShowPriceTag then sets the text and colours and starts the two-second animation coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PriceTag : MonoBehaviour
{
    [SerializeField] ColorData positiveColor;
    [SerializeField] ColorData negativeColor;

    TMPro.TextMeshPro textMesh;

    void Awake()
    {
        textMesh = GetComponent<TMPro.TextMeshPro>();
        Vector3 position = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        position.z = -5;
        transform.position = position;
    }

    public void ShowPriceTag(float price)
    {
        // Positive prices use positiveColor, while zero and negative prices use negativeColor.
        Color color = price > 0 ? positiveColor.Color : negativeColor.Color;
        textMesh.outlineColor = color;
        textMesh.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_GlowColor, color);
        textMesh.text = price.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
        StartCoroutine(AnimatePriceTag());
    }

    IEnumerator AnimatePriceTag()
    {
        Color originalColor = textMesh.color;
        Vector3 originalPosition = transform.position;
        Vector3 targetPosition = originalPosition + Vector3.up * 2;

        float elapsedTime = 0;
        float duration = 2;

        while (elapsedTime < duration)
        {
            // Using unscaled time keeps the animation running even when the time scale is zero.
            elapsedTime += Time.unscaledDeltaTime;
            // Lerp clamps t to 1, so the tag ends exactly 2 units up and fully clear. At 1 second
            // it is 1 unit up and half faded.
            float t = elapsedTime / duration;

            transform.position = Vector3.Lerp(originalPosition, targetPosition, t);
            textMesh.color = Color.Lerp(originalColor, Color.clear, t);

            yield return null;
        }

        // Destroying the whole GameObject means each tag shows one price and is then removed.
        Destroy(gameObject);
    }
}
