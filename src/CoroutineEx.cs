using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A coroutine started by StartCoroutineEx. An exception thrown inside it (nested enumerators
/// included) ends it and is kept, so the starter can rethrow it with ThrowIfException.
/// </summary>
public class CoroutineEx
{
    public Coroutine coroutine;

    private Exception exception;

    public IEnumerator InternalRoutine(IEnumerator routine, MonoBehaviour owner)
    {
        var stack = new Stack<IEnumerator>();
        stack.Push(routine);
        while (stack.Count > 0)
        {
            var top = stack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                exception = e;
                yield break;
            }

            if (!moved)
            {
                stack.Pop();
                continue;
            }

            var nested = top.Current as IEnumerator;
            if (nested != null)
            {
                stack.Push(nested);
            }
            else
            {
                yield return top.Current;
            }
        }
    }

    public void ThrowIfException()
    {
        if (exception != null)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
