/*
 * Shows a cost label that follows the mouse and dims it when the mall's money is below the price.
 * Awake subscribes to money changes and to the MousePosition input action, and OnDestroy removes
 * both subscriptions. ShowPricePreview enables the renderer and component, sets the text and
 * colours by the price's sign, and checks affordability. HidePricePreview disables both again.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PricePreview : MonoBehaviour
{
    [SerializeField] FloatVariable mallMoney;
    [SerializeField] ColorData positiveColor;
    [SerializeField] ColorData negativeColor;

    new Renderer renderer;
    TMPro.TextMeshPro textMesh;
    float currentPrice;
    InputAction mousePosition;

    void Awake()
    {
        renderer = GetComponent<Renderer>();
        textMesh = GetComponent<TMPro.TextMeshPro>();
        mallMoney.valueChanged.AddListener(CheckBuildCosts);

        mousePosition = Camera.main.GetComponentInChildren<PlayerInput>().actions["MousePosition"];
        mousePosition.performed += OnMouseMove;
    }

    void OnDestroy()
    {
        mallMoney.valueChanged.RemoveListener(CheckBuildCosts);
        mousePosition.performed -= OnMouseMove;
    }

    void OnMouseMove(InputAction.CallbackContext ctx)
    {
        // Converts the pointer's screen position to world space, then forces z to a fixed depth of
        // -5 instead of the converted value.
        Vector3 targetPosition = Camera.main.ScreenToWorldPoint(ctx.ReadValue<Vector2>());
        targetPosition.z = -5;
        transform.position = targetPosition;
    }

    public void ShowPricePreview(float price)
    {
        renderer.enabled = true;
        this.enabled = true;
        currentPrice = price;
        textMesh.text = price.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
        // Zero counts as negative here, so a price of 0 gets the negative colour.
        Color color = price > 0 ? positiveColor.Color : negativeColor.Color;
        textMesh.outlineColor = color;
        // The glow is set on fontSharedMaterial, so every text using that material receives this
        // colour.
        textMesh.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_GlowColor, color);
        CheckBuildCosts();
    }

    public void HidePricePreview()
    {
        renderer.enabled = false;
        this.enabled = false;
    }

    private void CheckBuildCosts()
    {
        // A price above the current money lowers alpha to 0.7 while keeping RGB, and an affordable
        // price restores full alpha. This check also runs on every money change.
        if(mallMoney.Value < currentPrice)
        {
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, .7f);
            return;
        }
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f);
    }
}
