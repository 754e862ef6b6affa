using System;

/// <summary>
/// Quick way to throw Errors in generic functions
/// </summary>
public static class Error
{
    /// <summary>
    /// Has a return type so it can sit in expressions such as the else branch of a conditional,
    /// though it always throws.
    /// </summary>
    public static T ThrowNotImplementedException<T>()
    {
        throw new NotImplementedException();
    }
    public static T ThrowNotImplementedException<T>(string message)
    {
        throw new NotImplementedException(message);
    }
}
