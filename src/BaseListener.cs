/*
 * Lets inspector-wired UnityEvent responses react to an event asset, in a typed form that forwards
 * a payload and a parameterless form. Each listener registers with its event in OnEnable and
 * unregisters in OnDisable, so only enabled components receive raises.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseListener<T, TEvent, TResponse> : MonoBehaviour, IEventListener<T>
    where TEvent : BaseEvent<T>
    where TResponse : UnityEvent<T>
{
    [SerializeField]
    private TEvent Event;
    [SerializeField]
    private TResponse Response;

    private void OnEnable()
    {
        // Event must be assigned in the inspector, or enabling throws NullReferenceException.
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(T data)
    {
        Response.Invoke(data);
    }
}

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
