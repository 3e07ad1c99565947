using UnityEngine;
using UnityEngine.Events;

public abstract class BaseListener<TEvent, TResponse> : MonoBehaviour, IEventListener
    where TEvent : BaseEvent
    where TResponse : UnityEvent
{
    public TEvent Event;
    public TResponse Response;

    private void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised()
    {
        Response.Invoke();
    }
}
