/*
 * Shows player notifications as pooled UI Toolkit elements inside "NotificationContainer", with
 * each element's NotificationData kept in its userData. ReceivedNotification fills a pooled
 * element, wires a click callback and records the data, while DisposeNotification unwires the
 * callback and returns the element to the pool, where it is hidden but stays in the hierarchy.
 * DayPassed counts down each notification's Duration and disposes the expired ones, and the whole
 * container can be hidden or shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UIElements;

public class NotificationManager : MonoBehaviour
{
    [SerializeField]
    private VisualTreeAsset notificationTemplate;
    [SerializeField]
    private GameEvent slowDownEvent;

    private VisualElement notificationContainer;
    /// <summary>
    /// Pooled elements live permanently as children of the container, and the pool toggles the
    /// "hidden" class rather than adding and removing them.
    /// </summary>
    private ObjectPool<VisualElement> notificationPool;
    private List<NotificationData> currentNotifications;
    /// <summary>
    /// Keeps the exact delegate registered on each element so DisposeNotification can unregister
    /// that same instance; an element that has an entry here is a live notification.
    /// </summary>
    private Dictionary<VisualElement, EventCallback<ClickEvent>> notificationCallbacks;

    private const string Hidden = "hidden";

    private void Awake()
    {
        currentNotifications = new List<NotificationData>();

        UIDocument uiDocument = GetComponent<UIDocument>();
        notificationContainer = uiDocument.rootVisualElement.Q<VisualElement>("NotificationContainer");

        // Passes no double-release check, a default capacity of 5 and at most 10000 pooled
        // elements; elements released beyond that cap go to DeleteNotificationElement and leave
        // the hierarchy.
        notificationPool = new ObjectPool<VisualElement>(CreateNotificationElement, GetNotificationElement, ReleaseNotificationElement, DeleteNotificationElement, false, 5, 10000);
        notificationCallbacks = new Dictionary<VisualElement, EventCallback<ClickEvent>>();
    }

    private VisualElement CreateNotificationElement()
    {
        TemplateContainer element = notificationTemplate.Instantiate();
        element.AddToClassList(Hidden);
        notificationContainer.Add(element);
        return element;
    }

    private void GetNotificationElement(VisualElement element)
    {
        element.RemoveFromClassList(Hidden);        
    }

    private void ReleaseNotificationElement(VisualElement element)
    {
        element.AddToClassList(Hidden);

        NotificationData data = element.userData as NotificationData;

        element.UnregisterCallback<ClickEvent>(evt =>
        {
            data.ClickAction.Invoke();
        });
    }
    private void DeleteNotificationElement(VisualElement element)
    {
        element.RemoveFromHierarchy();
    }

    public void ReceivedNotification(NotificationData data)
    {
        VisualElement element = notificationPool.Get();
        VisualElement notificationIcon = element.Q<VisualElement>("NotificationIcon");
        notificationIcon.style.backgroundImage = new StyleBackground(data.Icon);
        Label notificationText = element.Q<Label>("NotificationText");
        notificationText.text = data.Text;
        element.userData = data;

        // Reads userData at click time instead of capturing data. Only Normal importance closes on
        // click, and other notifications stay until their Duration runs out or they are disposed
        // by data.
        EventCallback<ClickEvent> callback = _ =>
        {
            NotificationData notificationData = element.userData as NotificationData;
            notificationData.ClickAction.Invoke();

            if (notificationData.Importance == NotificationImportance.Normal)
            {
                DisposeNotification(element);
            }
        };

        element.RegisterCallback<ClickEvent>(callback);

        notificationCallbacks.Add(element, callback);

        // Every incoming notification raises the slow-down event.
        slowDownEvent.Raise();

        currentNotifications.Add(data);
    }

    private void DisposeNotification(VisualElement element)
    {
        // Returns early for an element that is already disposed, so a click and an expiry on the
        // same element release it only once.
        if(notificationCallbacks.ContainsKey(element) == false)
        {
            return;
        }

        element.UnregisterCallback<ClickEvent>(notificationCallbacks[element]);
        notificationCallbacks.Remove(element);
        NotificationData data = element.userData as NotificationData;
        currentNotifications.Remove(data);
        notificationPool.Release(element);
    }

    public void DisposeNotification(NotificationData data)
    {
        // Matches by reference, so only an element showing this exact NotificationData instance
        // counts. Hidden pooled elements can still carry old userData, but they have no callback
        // entry, so they are passed over for the live element.
        foreach(VisualElement element in notificationContainer.Children())
        {
            if(element.userData == data && notificationCallbacks.ContainsKey(element))
            {
                DisposeNotification(element);
                break;
            }
        }
    }

    public void DayPassed()
    {
        NotificationData data;
        // Walks backward because disposing removes entries from currentNotifications during the
        // loop. Example: a Duration of 2 drops to 1 on the first day and is disposed on the second
        // day when it reaches 0.
        for (int i = currentNotifications.Count - 1; i >= 0;i--)
        {
            data = currentNotifications[i];
            data.Duration--;
            if(data.Duration < 1)
            {
                DisposeNotification(data);
            }
        }
    }

    public void HideNotifications()
    {
        notificationContainer.style.display = DisplayStyle.None;
    }

    public void ShowNotifications()
    {
        notificationContainer.style.display = DisplayStyle.Flex;
    }
}
