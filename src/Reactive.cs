using System;
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A value that tells its listeners when it changes. Setting the value it already holds raises
/// nothing. The value is saved; the listeners are not.
/// </summary>
[ProtoContract]
public class Reactive<T>
{
    [ProtoMember(1)]
    private T value;

    public event Action<T> OnValueChanged = delegate { };

    public Reactive()
    {
    }

    public Reactive(T value)
    {
        this.value = value;
    }

    public T Value
    {
        get { return value; }
        set
        {
            if (!EqualityComparer<T>.Default.Equals(this.value, value))
            {
                this.value = value;
                OnValueChanged(value);
            }
        }
    }
}
