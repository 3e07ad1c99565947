/*
 * Keeps a pool of product rows inside the child ScrollView named "List", built from a UXML
 * template loaded through Addressables. Rows are added to the ScrollView once, when the pool
 * creates them. After that, getting or releasing a row only toggles its display, so AddProduct
 * reveals a hidden row and ClearList hides every row again.
 */
using System.Globalization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using UnityEngine.AddressableAssets;

public class ProductsList : VisualElement
{
    private ObjectPool<VisualElement> productEntryPool;
    private VisualTreeAsset productEntryTemplate;
    private ScrollView List => this.Q<ScrollView>("List");


    public ProductsList()
    {
        productEntryPool = new ObjectPool<VisualElement>(
            CreateProductElement,
            GetProductElement,
            ReleaseProductElement,
            DeleteProductElement,
            false, 
            3, 
            10000);
        
        // WaitForCompletion blocks the constructor until the template is loaded, so the pool's
        // create callback can instantiate it straight away.
        productEntryTemplate = Addressables.LoadAssetAsync<VisualTreeAsset>("Assets/UI/CustomElements/ProductTemplate.uxml").WaitForCompletion();
    }

    public void AddProduct(ProductData product, int price)
    {
        VisualElement element = productEntryPool.Get();
        element.Q<Label>("Name").text = product.name;
        // The "C0" format in the de-AT culture gives a currency string with no decimal places.
        element.Q<Label>("Price").text = price.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
    }

    public void ClearList()
    {
        foreach (var child in List.Children())
        {
            // A hidden row is already back in the pool
            if (child.style.display == DisplayStyle.Flex)
            {
                productEntryPool.Release(child);
            }
        }
    }

    // Entry Functions
    
    [ContractAnnotation("=> new")]
    private VisualElement CreateProductElement()
    {
        var container = productEntryTemplate.Instantiate();
        container.style.display = DisplayStyle.None;
        
        // The "List" ScrollView must already exist in the hierarchy when the first row is
        // requested, because it is looked up by name here.
        List.Add(container);
        return container;
    }
    
    private void GetProductElement(VisualElement element)
    {
        element.style.display = DisplayStyle.Flex;
    }
    
    private void ReleaseProductElement(VisualElement element)
    {
        element.style.display = DisplayStyle.None;
    }
    
    private void DeleteProductElement(VisualElement element)
    {
        element.RemoveFromHierarchy();
    }
    
    [Preserve]
    public new class UxmlFactory : UxmlFactory<ProductsList>
    {
    }
}
