/// <summary>
/// A value that arrives later, such as a download or a name typed into a popup. Only its Owner
/// can give it the value; the future itself is read-only.
/// </summary>
public class Future<T>
{
    private T value;

    public bool HasValue { get; private set; }

    private Future()
    {
    }

    public T GetValue(T defaultValue)
    {
        return HasValue ? value : defaultValue;
    }

    public static Owner Create()
    {
        return new Owner(new Future<T>());
    }

    /// <summary>
    /// The side that sets the value; hand out Future to those who only wait for it.
    /// </summary>
    public class Owner
    {
        public Future<T> Future { get; private set; }

        public Owner(Future<T> future)
        {
            Future = future;
        }

        public bool HasValue { get { return Future.HasValue; } }

        public void SetValue(T newValue)
        {
            Future.value = newValue;
            Future.HasValue = true;
        }

        public T GetValue(T defaultValue)
        {
            return Future.GetValue(defaultValue);
        }
    }
}
