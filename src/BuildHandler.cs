/*
 * Connects a UI Toolkit build menu to BuildCreator. Start looks up six buttons by name and
 * registers click callbacks that pass the matching serialized object to BuildCreator, then hides
 * the menu. Hiding the menu by either method calls Cancel with a default context, which clears the
 * selection and the preview.
 */
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using UnityEngine;

public class BuildHandler : MonoBehaviour
{
    [SerializeField] private OutsideObjectBase eraser;
    [SerializeField] private OutsideObjectBase grass;
    [SerializeField] private OutsideObjectBase tree;
    [SerializeField] private OutsideObjectBase bush;
    [SerializeField] private OutsideObjectBase street;
    [SerializeField] private OutsideObjectBase parkinglot;

    private UIDocument document;
    private Button eraseBtn, grassBtn, treeBtn, bushBtn, streetBtn, parkingBtn;
    private BuildCreator buildCreator;

    private void Start()
    {
        document = GetComponent<UIDocument>();

        eraseBtn = document.rootVisualElement.Q<Button>("EraseBtn");
        grassBtn = document.rootVisualElement.Q<Button>("GrassBtn");
        treeBtn = document.rootVisualElement.Q<Button>("TreeBtn");
        bushBtn = document.rootVisualElement.Q<Button>("BushBtn");
        streetBtn = document.rootVisualElement.Q<Button>("StreetBtn");
        parkingBtn = document.rootVisualElement.Q<Button>("ParkingBtn");
        // BuildCreator must sit on this object or a parent, because every callback depends on it.
        buildCreator = gameObject.GetComponentInParent<BuildCreator>();

        eraseBtn.RegisterCallback<ClickEvent>(EraseBtnClicked);
        // The extra argument is passed to BtnClicked as its item, so one handler serves all five
        // item buttons.
        grassBtn.RegisterCallback<ClickEvent, OutsideObjectBase>(BtnClicked, grass);
        treeBtn.RegisterCallback<ClickEvent, OutsideObjectBase>(BtnClicked, tree);
        bushBtn.RegisterCallback<ClickEvent, OutsideObjectBase>(BtnClicked, bush);
        streetBtn.RegisterCallback<ClickEvent, OutsideObjectBase>(BtnClicked, street);
        parkingBtn.RegisterCallback<ClickEvent, OutsideObjectBase>(BtnClicked, parkinglot);
        
        // The menu starts hidden with no selection.
        HideBuildScreen();
    }

    public void ToggleBuildScreen()
    {
        // Cancel runs only when the toggle leaves the menu hidden; opening it selects nothing.
        document.rootVisualElement.ToggleInClassList("hidden");
        if (document.rootVisualElement.ClassListContains("hidden"))
        {
            buildCreator.Cancel(new InputAction.CallbackContext());
        }
    }

    public void HideBuildScreen()
    {
        document.rootVisualElement.AddToClassList("hidden");
        buildCreator.Cancel(new InputAction.CallbackContext());
    }

    private void EraseBtnClicked(ClickEvent evt)
    {
        buildCreator.Erase(eraser);
    }
    
    private void BtnClicked(ClickEvent evt, OutsideObjectBase item)
    {
        buildCreator.ObjectSelected(item);        
    }
}
