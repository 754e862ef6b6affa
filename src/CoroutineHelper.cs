using System.Collections;
using System.Collections.Generic;

public static class CoroutineHelper
{
    /// <summary>
    /// Runs a coroutine to its end at once, nested enumerators included. Whatever else it yields
    /// (waits, frames) is skipped.
    /// </summary>
    public static void ExecuteCoroutineNow(IEnumerator routine)
    {
        var stack = new Stack<IEnumerator>();
        stack.Push(routine);
        while (stack.Count > 0)
        {
            var top = stack.Peek();
            if (top.MoveNext())
            {
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                }
            }
            else
            {
                stack.Pop();
            }
        }
    }
}
