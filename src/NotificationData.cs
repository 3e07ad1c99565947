/*
 * Describes one notification: its text, icon, click action, importance and duration. Text, action
 * and importance are fixed at construction, while icon and duration can be changed later.
 */
using UnityEngine;
using UnityEngine.Events;

public class NotificationData
{
    public string Text { get; }

    public Sprite Icon { get; set; }

    public UnityAction ClickAction { get; }

    public NotificationImportance Importance { get; }

    public int Duration { get; set; }

    /// <summary>
    /// Importance defaults to Normal and Duration (in days) to int.MaxValue.
    /// </summary>
    public NotificationData(string text, Sprite icon, UnityAction clickAction, NotificationImportance importance = NotificationImportance.Normal, int duration = int.MaxValue)
    {
        Text = text;
        Icon = icon;
        ClickAction = clickAction;
        Importance = importance;
        Duration = duration;
    }
}
