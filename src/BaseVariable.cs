/*
 * Serialized ScriptableObject value whose Value setter invokes valueChanged on every write, even
 * when the new value equals the old one.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseVariable<T> : ScriptableObject
{
    [SerializeField] protected T _value;
    public UnityEvent valueChanged { get; private set; }

    public T Value
    {
        get => _value;
        set
        {
            _value = value;
            valueChanged.Invoke();
        }
    }
    public void OnEnable()
    {        
        // Recreated on each enable, so listeners added earlier are dropped.
        valueChanged = new UnityEvent();
    }
}
